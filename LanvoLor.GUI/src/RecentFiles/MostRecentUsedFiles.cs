namespace LanvoLor.GUI.RecentFiles
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The list of the GL files opened last, newest first, kept in a text file (one path a line)
    /// in the user's local application data folder, so it lasts from one run to the next.
    /// </summary>
    public class MostRecentUsedFiles
    {
        /// <summary>
        /// How many files the list keeps; older ones drop off the end.
        /// </summary>
        private const int MaxFiles = 10;

        private readonly string _listFilePath;

        public MostRecentUsedFiles()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanvoLor");
            _listFilePath = Path.Combine(folder, "RecentFiles.txt");
        }

        /// <summary>
        /// The paths of the files in the list, newest first.
        /// </summary>
        public List<string> RecentFilesNames
        {
            get
            {
                if (!File.Exists(_listFilePath))
                    return new List<string>();
                return File.ReadAllLines(_listFilePath).Where(line => line.Length > 0).ToList();
            }
        }

        /// <summary>
        /// Puts the file at the top of the list (moving it there when it was already listed).
        /// </summary>
        public void InsertFile(string filePath)
        {
            List<string> files = RecentFilesNames;
            files.RemoveAll(file => string.Equals(file, filePath, StringComparison.OrdinalIgnoreCase));
            files.Insert(0, filePath);
            Save(files.Take(MaxFiles));
        }

        /// <summary>
        /// Takes the file out of the list.
        /// </summary>
        public void RemoveFile(string filePath)
        {
            List<string> files = RecentFilesNames;
            files.RemoveAll(file => string.Equals(file, filePath, StringComparison.OrdinalIgnoreCase));
            Save(files);
        }

        /// <summary>
        /// The list as gallery entries, numbered from 1, each showing its file name.
        /// </summary>
        public List<RecentFile> GetRecentFiles()
        {
            List<string> files = RecentFilesNames;
            var recentFiles = new List<RecentFile>();
            for (int i = 0; i < files.Count; i++)
            {
                recentFiles.Add(new RecentFile(i + 1, files[i], (i + 1) + " " + Path.GetFileName(files[i])));
            }
            return recentFiles;
        }

        private void Save(IEnumerable<string> files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_listFilePath));
            File.WriteAllLines(_listFilePath, files.ToArray());
        }
    }
}
