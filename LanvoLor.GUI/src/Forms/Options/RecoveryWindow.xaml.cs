using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using LanvoLor.BusinessLogic.IO;
using LanvoLor.GUI.Forms.Options;
using Dradetro.WPF.UI.Controls;
using System.Windows.Controls;

namespace LanvoLor.GUI.Forms.Options
{
	/// <summary>
	/// Interaction logic for RecoveryWindow.xaml
	/// </summary>
	public partial class RecoveryWindow : Window
	{
		private string[] _files;
		private List<string> _recoverableFiles = new List<string>();

		/// <summary> 
		/// Window to alert and allow the opening of temporary gst files
		/// </summary>
		/// <param name="files">Files to be opened</param>
		public RecoveryWindow(string[] files)
		{
			InitializeComponent();
			_files = files;

			//Get the processes that share the name of the current process
			var currentProcesses = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

			//Goes through all the files and gets the processID
			foreach (string file in _files)
			{
				var processId = AutoRecover.GetFileProcessId(file);
				// When any file has no readable process id, the whole dialog is suppressed, even
				// if other files were already added.
				if (processId is null)
				{
					DoNotShow = true;
					this.Close();
					return;
				}

				var foundProcessId = false;
				foreach (var process in currentProcesses)
				{
					//If a given files parent process id matches the currently iterated 
					// process, the parent process still exists. This means we dont want
					// to try and open that temp file, so we dont add it to the window
					if (process.Id == processId)
					{
						foundProcessId = true;
						break;
					}
				}
				//If the parent process is dead, we want to try and open the file.
				// So add it to the window
				if (!foundProcessId)
				{
					FileInfo fileInfo = new(file);
					_recoverableFiles.Add(file);
					fileRecoverySelector.Items.Add($"{Path.GetFileName(file)} ({fileInfo.CreationTime})");
				}
			}

			//If the length of item in the file selector is 0, then the user
			// has no file that can be recovered. This close the window and ends
			// the process
			if (fileRecoverySelector.Items.Count == 0)
			{
				// The caller is expected to check DoNotShow rather than show a window that is
				// already closed.
				DoNotShow = true;
				this.Close();
			}
			//Else select the first item
			else
			{
				fileRecoverySelector.SelectedIndex = 0;
			}
		}

		public bool DoNotShow { get; set; }

		/// <summary>
		/// Cancel button, closes this window
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Cancel deletes every temporary file found from the application location, not just
			// the files listed here.
			AutoRecover.ClearAllTemporaryFiles(Assembly.GetAssembly(typeof(MainWindow)).CodeBase);
			Close();
		}

		/// <summary>
		/// Recover File button, recovers the chosen file
		/// </summary>
		private void btnRecoverFile_Click(object sender, RoutedEventArgs e)
		{
            if (fileRecoverySelector.SelectedIndex != -1)
            {
                for (int i = 0; i < _recoverableFiles.Count; i++)
                {
                    // Files left unselected are deleted before any selected file is opened.
                    if (!selectedIndexes.Contains(i))
                    {
                        File.Delete(_recoverableFiles[i]);
                    }
                }
                for (int i = 0; i < selectedIndexes.Count; i++)
                {
                    // The first selected file opens in this instance, and each further file starts
                    // a new process.
                    if (i == 0)
                    {
                        ((MainWindow)Owner).SelectedFilePath = _recoverableFiles[selectedIndexes[i]];
                        ((MainWindow)Owner).CurrentFilePath = _recoverableFiles[selectedIndexes[i]];
                        ((MainWindow)Owner).ShowRecoveryWindow = false;
                        ((MainWindow)Owner).OpenFile(false);
                        Close();
                    }
                    else
                    {
                        Process newProcess = new()
                        {
                            StartInfo = {
                                FileName = Application.ResourceAssembly.Location,
                                Arguments = $"\"{_recoverableFiles[selectedIndexes[i]]}|{false}\""
                            }
                        };
                        newProcess.Start();
                    }
                }
            }
            else
            {
                Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["recovery_SelectOneFile"].ToString());
            }
		}

		/// <summary>
		/// Indexes are kept in the order they were selected, so the first file selected opens in
		/// this instance.
		/// </summary>
		private List<int> selectedIndexes = new();
        private void fileRecoverySelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			foreach (var addedItem in e.AddedItems)
			{
				selectedIndexes.Add(fileRecoverySelector.Items.IndexOf(addedItem));
			}
			foreach (var removedItem in e.RemovedItems)
			{
				selectedIndexes.Remove(fileRecoverySelector.Items.IndexOf(removedItem));
			}
        }
    }
}
