/*
 * Keeps hidden recovery copies of open documents in a hidden Temporary Files folder beside the
 * executable. GetOrCreateTemporaryFileFolderPath must run first, because it sets the static folder
 * path that the other methods share. SaveRecover then writes the document there and appends the
 * original file path and the process id as tagged lines. GetOriginalFilePath and GetFileProcessId
 * read those tags back, and the clear and delete methods remove copies.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.GUI.IO;

#endregion Using Directives

namespace LanvoLor.BusinessLogic.IO
{
    public class AutoRecover
    {
        /// <summary>
        /// Set only by GetOrCreateTemporaryFileFolderPath; SaveRecover throws while it is null or
        /// empty.
        /// </summary>
        private static string _temporaryFilesFolderPath;

        /// <summary>
        /// temporaryFilePath works both ways: the previous copy's path comes in and the new copy's
        /// path goes out, so the next call can replace that copy. Save failures are reported and
        /// swallowed, and the outgoing path is still updated.
        /// </summary>
        public static void SaveRecover(GlDocumentInfo glDocInfo, string currentFilePath, ref string temporaryFilePath, ResourceDictionary resources)
        {
            if (string.IsNullOrEmpty(_temporaryFilesFolderPath))
            {
                throw new Exception(@"Temporary Files Folder Path not defined.");
            }

            string glxFileName;
            string glxFileNameTemp;

            if (string.IsNullOrEmpty(currentFilePath))
            {
                // An unsaved document gets a new random name on every save, so the previous copy
                // is deleted here; otherwise it would remain in the folder.
                if (temporaryFilePath != string.Empty)
                {
                    try
                    {
                        if (File.Exists(temporaryFilePath))
                        {
                            File.Delete(temporaryFilePath);
                        }
                    }
                    catch (Exception exception)
                    {
                        GistErrors.GenericError(null, exception);
                    }
                }

                var since1970 = DateTime.Now - new DateTime(1970, 1, 1);

                // Whole minutes since 1970 in local time; 10 minutes past the epoch produces a
                // name ending "10.glx". Two unsaved documents saved in the same minute share the
                // name, so the temporary copy carries a unique prefix.
                glxFileName = resources["MainWindow_EmptyDocumentFileName"].ToString() + ((int)since1970.TotalMinutes) + ".glx";
                glxFileNameTemp = "~" + Guid.NewGuid().ToString("N") + "_" + glxFileName;

                temporaryFilePath = _temporaryFilesFolderPath + "\\" + glxFileNameTemp;

                // This default location in the user's documents folder is only written into the
                // recovery file. currentFilePath is a value parameter, so the caller's copy stays
                // empty.
                currentFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + glxFileName;

                try
                {
                    FilesPersisting.SaveFile(glDocInfo, temporaryFilePath);

                    // Appends the original file path and the process id to the temporary file

                    var sw = File.AppendText(temporaryFilePath);
                    sw.WriteLine("\n<OriginalFile>{0}</OriginalFile>", currentFilePath);
                    sw.WriteLine("\n<PID>{0}</PID>", Process.GetCurrentProcess().Id);
                    sw.Close();

                    File.SetAttributes(temporaryFilePath, FileAttributes.Hidden);
                }
                catch (Exception exception)
                {
                    GistErrors.GenericError(null, exception);
                }
            }
            else
            {
                // Named after the real file plus a hash of its full path, so documents with the
                // same name in different folders get separate temporary copies.
                glxFileName = Path.GetFileName(currentFilePath);
                glxFileNameTemp = "~" + currentFilePath.ToLowerInvariant().GetHashCode().ToString("X8") + "_" + glxFileName;

                temporaryFilePath = _temporaryFilesFolderPath + "\\" + glxFileNameTemp;

                try
                {
                    // A saved document gets the same name on every save, so the old copy is
                    // removed before the new one is written.
                    if (File.Exists(temporaryFilePath))
                    {
                        File.Delete(temporaryFilePath);
                    }

                    FilesPersisting.SaveFile(glDocInfo, temporaryFilePath);

                    // Appends the original file path and the process id to the end of the temporary file

                    var sw = File.AppendText(temporaryFilePath);
                    sw.WriteLine("\n<OriginalFile>{0}</OriginalFile>", currentFilePath);
                    sw.WriteLine("\n<PID>{0}</PID>", Process.GetCurrentProcess().Id);
                    sw.Close();

                    File.SetAttributes(temporaryFilePath, FileAttributes.Hidden);
                }
                catch (Exception exception)
                {
                    GistErrors.GenericError(null, exception);
                }
            }
        }

        public static void GetOrCreateTemporaryFileFolderPath(string codeBase)
        {
            // Drops the first six characters, which remain from a file: code base. For example,
            // file:\C:\App becomes C:\App.
            var directoryExePath = Path.GetDirectoryName(codeBase);

            directoryExePath = directoryExePath.Substring(6);

            _temporaryFilesFolderPath = directoryExePath + "\\Temporary Files";

            // The folder is created hidden only when missing; an existing folder keeps its
            // attributes.
            if(!Directory.Exists(_temporaryFilesFolderPath))
            {
                var directoryInfo = Directory.CreateDirectory(_temporaryFilesFolderPath);
                directoryInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }
        }

        /// <summary>
        /// Sets the folder path from the code base, then empties the folder.
        /// </summary>
        public static void ClearAllTemporaryFiles(string codeBase)
        {
            GetOrCreateTemporaryFileFolderPath(codeBase);
            ClearAllTemporaryFiles();
        }

        /// <summary>
        /// Needs the folder path to be set already. It deletes only the files directly inside, and
        /// a failing delete stops the loop and propagates.
        /// </summary>
        public static void ClearAllTemporaryFiles()
        {
            var files = Directory.GetFiles(_temporaryFilesFolderPath);
            
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Ignores null or empty paths and swallows any delete failure, so callers can use it
        /// during cleanup without further checks.
        /// </summary>
        public static void DeleteTemporaryFile(string temporaryFilePath)
        {
            if (!string.IsNullOrEmpty(temporaryFilePath))
            {
                try
                {
                    if (File.Exists(temporaryFilePath))
                    {
                        File.Delete(temporaryFilePath);
                    }
                }
                catch (Exception)
                {
                    // Do Nothing
                }
            }
        }

        /// <summary>
        /// Returns the text between the first &lt;OriginalFile&gt; and &lt;/OriginalFile&gt; tags,
        /// skipping the 14-character opening tag. For a file ending
        /// &lt;OriginalFile&gt;C:\a.glx&lt;/OriginalFile&gt; the result is C:\a.glx. A missing file
        /// or tag gives an empty string.
        /// </summary>
        public static string GetOriginalFilePath(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (var sr = new StreamReader(filePath))
                {
                    var original = sr.ReadToEnd();
                    var index = original.IndexOf("<OriginalFile>");
                    var lastIndex = original.IndexOf("</OriginalFile>");

                    if ((index == -1) || (lastIndex == -1))
                    {
                        sr.Close();
                        return string.Empty;
                    }

                    return original.Substring(index + 14, lastIndex - index - 14);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Scans the same way for &lt;PID&gt;, skipping its 5-character opening tag, so
        /// &lt;PID&gt;42&lt;/PID&gt; gives 42. It returns null when the file or a tag is missing,
        /// or when the text between the tags is not an integer.
        /// </summary>
        public static int? GetFileProcessId(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (var sr = new StreamReader(filePath))
                {
                    var originalFile = sr.ReadToEnd();
                    var index = originalFile.IndexOf("<PID>");
                    var lastIndex = originalFile.IndexOf("</PID>");

                    if ((index == -1) || (lastIndex == -1))
                    {
                        sr.Close();
                        return null;
                    }

                    var id = originalFile.Substring(index + 5, lastIndex - index - 5);

                    int processId;

                    if (int.TryParse(id, out processId))
                    {
                        return processId;
                    }
                }
            }

            return null;
        }
    }
}
