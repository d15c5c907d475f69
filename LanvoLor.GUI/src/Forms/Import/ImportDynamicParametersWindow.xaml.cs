/*
 * Lets the user pick an exported XML file and merges its dynamic parameters into the open document
 * in four passes: parameter definitions by name, then their dimension links, then global parameter
 * values, then driver duty types with their own values. Existing entries are matched by name, or
 * by parameter and index for values; the overwrite checkbox decides whether matched entries take
 * the file's values. Changes are confirmed on the document's world only when every pass succeeds.
 * After any import attempt the window closes with DialogResult true, and closing resets the
 * process working directory.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Export.DynamicParameters;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.Import
{
    /// <summary>
    /// Interaction logic for ImportDynamicParametersWindow.xaml
    /// </summary>
    public partial class ImportDynamicParametersWindow
    {
        /// <summary>
        /// Set only by the browse dialog; the import button refuses to run while this is null or
        /// empty.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Document that receives the imported items; the parameterless constructor leaves it null.
        /// </summary>
        private readonly GlDocument _glDocument;

        public ImportDynamicParametersWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;
            InitializeComponent();
        }

        public ImportDynamicParametersWindow() : this(null)
        {
        }

        private void BtnBrowseFileClick(object sender, RoutedEventArgs e)
        {
            const string defaultExt = ".xml";
            const string filter = "Extensible Markup Language (.xml)|*.xml";

            var dlg = new OpenFileDialog { DefaultExt = defaultExt, Filter = filter };

            // ShowDialog returns a nullable bool, and a null result is treated like Cancel.
            if (dlg.ShowDialog() ?? false)
            {
                _fileName = dlg.FileName;
                // The caret is moved to the end after the text is set, so the end of a long path,
                // including the file name, is what stays visible.
                txtFileName.Focus();
                txtFileName.Text = _fileName;
                txtFileName.CaretIndex = _fileName.Length;
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel reports false, unlike import, which always reports true.
            DialogResult = false;
            Close();
        }

        private void ImportDynamicParameter()
        {
            try
            {
                // An indeterminate checkbox (null) counts as overwrite off.
                var overwrite = chkOverwriteDynamicParameters.IsChecked ?? false;

                var exportParameters = ObjectXMLSerializer<ExportParameters>.Load(_fileName);
                var glDocumentParameters = _glDocument.Config.Parameters;
                foreach (var fileParameter in exportParameters.Parameters)
                {
                    var fileParameterName = fileParameter.Name;
                    var glDocumentParameter = glDocumentParameters.FirstOrDefault(parameter => parameter.Name == fileParameterName);
                    // When a name matches and overwrite is off, the existing parameter is kept
                    // as it is and no new parameter is created.
                    if (glDocumentParameter != null)
                    {
                        if (overwrite)
                        {
                            ClReflection.CopiarPropriedades(fileParameter, glDocumentParameter);
                        }
                    }
                    else
                    {
                        // The parameter is created on the document config first and then filled by
                        // copying properties from the file object.
                        var newGlDocumentParameter = _glDocument.Config.CreateParameter();
                        ClReflection.CopiarPropriedades(fileParameter, newGlDocumentParameter);
                    }
                }

                // A second pass is needed because a dimension parameter may be listed after the
                // parameter that uses it. For example, if the file has A with dimension B and B
                // comes later, the first pass creates both A and B, and only then can A be pointed
                // at the document's own B. This pass runs whatever the overwrite setting is.
                foreach (var fileParameter in exportParameters.Parameters)
                {
                    var fileParameterName = fileParameter.Name;
                    var glDocumentParameter = glDocumentParameters.FirstOrDefault(parameter => parameter.Name == fileParameterName);
                    if (fileParameter.DimensionParameter == null)
                    {
                        glDocumentParameter.DimensionParameter = null;
                    }
                    else
                    {
                        var fileParameterDimensionName = fileParameter.DimensionParameter.Name;
                        // If the document has no parameter with the dimension's name, the link
                        // becomes null.
                        glDocumentParameter.DimensionParameter = glDocumentParameters.FirstOrDefault(parameter => parameter.Name == fileParameterDimensionName);
                    }
                }

                // Global values are identified by parameter plus Index. For example, a file value
                // (P, 2) updates an existing (P, 2) when overwrite is on, and adds a new (P, 2)
                // next to an existing (P, 1).
                var glDocumentGlobalParameters = _glDocument.Schedule.ParametersValues;
                foreach (var fileGlobalParameter in exportParameters.GlobalParameters)
                {
                    var fileParameterValueParameterName = fileGlobalParameter.Parameter.Name;
                    // Values whose parameter name matches nothing in the document are skipped
                    // silently.
                    var parameter = glDocumentParameters.FirstOrDefault(parameter2 => parameter2.Name == fileParameterValueParameterName);

                    if (parameter != null)
                    {
                        var alreadyExists = false;
                        foreach (var glDocumentGlobalParameter in glDocumentGlobalParameters)
                        {
                            if (glDocumentGlobalParameter.Parameter == parameter
                                && glDocumentGlobalParameter.Index == fileGlobalParameter.Index)
                            {
                                if (overwrite)
                                {
                                    glDocumentGlobalParameter.Value = fileGlobalParameter.Value;
                                }

                                // Setting the flag even when overwrite is off stops a duplicate
                                // (parameter, index) value from being created.
                                alreadyExists = true;
                                break;
                            }
                        }

                        if (!alreadyExists)
                        {
                            // CreateParameterValue is called first, and the new value is filled in
                            // afterward.
                            var parameterValue = _glDocument.Schedule.CreateParameterValue();
                            parameterValue.Parameter = parameter;
                            parameterValue.Index = fileGlobalParameter.Index;
                            parameterValue.Value = fileGlobalParameter.Value;
                        }
                    }
                }

                var glDocumentDriverDutyTypes = _glDocument.Schedule.DriverDutyTypes;
                foreach (var fileDriverDutyType in exportParameters.DriverDutyTypes)
                {
                    var fileDriverDutyTypeName = fileDriverDutyType.Name;
                    var glDocumentDriverDutyType = glDocumentDriverDutyTypes.FirstOrDefault(driverDutyType => driverDutyType.Name == fileDriverDutyTypeName);
                    if (glDocumentDriverDutyType != null)
                    {
                        // A matched duty type has its properties copied from the file whatever the
                        // overwrite setting; only its parameter values follow the overwrite rule.
                        ClReflection.CopiarPropriedades(fileDriverDutyType, glDocumentDriverDutyType);
                        foreach (var fileParameterValue in fileDriverDutyType.ParametersValues)
                        {
                            var fileParameterValueParameterName = fileParameterValue.Parameter.Name;
                            var parameter = glDocumentParameters.FirstOrDefault(parameter2 => parameter2.Name == fileParameterValueParameterName);

                            if (parameter != null)
                            {
                                var alreadyExists = false;
                                foreach (var glDocumentParameterValue in glDocumentDriverDutyType.ParametersValues)
                                {
                                    if (glDocumentParameterValue.Parameter == parameter
                                        && glDocumentParameterValue.Index == fileParameterValue.Index)
                                    {
                                        if (overwrite)
                                        {
                                            glDocumentParameterValue.Value = fileParameterValue.Value;
                                        }

                                        alreadyExists = true;
                                        break;
                                    }
                                }

                                if (!alreadyExists)
                                {
                                    var parameterValue = glDocumentDriverDutyType.CreateParameterValue();
                                    parameterValue.Parameter = parameter;
                                    parameterValue.Index = fileParameterValue.Index;
                                    parameterValue.Value = fileParameterValue.Value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unmatched duty type is created new, and every one of its file values
                        // is added without a duplicate check.
                        var newDriverDutyType = _glDocument.Schedule.CreateDriverDutyType();
                        ClReflection.CopiarPropriedades(fileDriverDutyType, newDriverDutyType);
                        foreach (var fileParameterValue in fileDriverDutyType.ParametersValues)
                        {
                            var parameterValue = newDriverDutyType.CreateParameterValue();
                            parameterValue.Index = fileParameterValue.Index;
                            parameterValue.Value = fileParameterValue.Value;

                            var fileParameterValueParameterName = fileParameterValue.Parameter.Name;
                            // Unlike the other value passes, a value whose parameter name is not
                            // found is still created, with a null Parameter.
                            parameterValue.Parameter = glDocumentParameters.FirstOrDefault(parameter => parameter.Name == fileParameterValueParameterName);
                        }
                    }
                }

                // This runs only if no earlier step throws; any exception jumps to the error
                // message instead.
                _glDocument.World.ConfirmChanges();

                Messages.ShowSucess(this, Application.Current.Resources["ImportDynamicParametersWindow_WindowTitle"].ToString(), Application.Current.Resources["ImportWindow_Success"].ToString());
            }
            catch (Exception)
            {
                Messages.ShowError(this, Application.Current.Resources["ImportDynamicParametersWindow_WindowTitle"].ToString(), Application.Current.Resources["ImportWindow_Error"].ToString());
            }
            finally
            {
                // Runs after both success and error, so callers cannot tell from DialogResult
                // whether the import worked.
                DialogResult = true;
                Close();
            }
        }

        private void BtnImportClick(object sender, RoutedEventArgs e)
        {
            // Covers both a file that was never browsed and a dialog that was cancelled before any
            // file was chosen.
            if (string.IsNullOrEmpty(_fileName))
            {
                Messages.ShowError(this, Application.Current.Resources["ImportDynamicParametersWindow_WindowTitle"].ToString(), Application.Current.Resources["ImportWindow_FileNameEmpty"].ToString());
                return;
            }

            ImportDynamicParameter();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Location is the assembly's file path, and GetDirectoryName strips the file name.
            // This puts the working directory back to the application folder after the file dialog
            // may have changed it.
            var directory = Assembly.GetAssembly(typeof(MainWindow)).Location;
            var currentDirectory = System.IO.Path.GetDirectoryName(directory);
            Environment.CurrentDirectory = currentDirectory;
        }
    }
}
