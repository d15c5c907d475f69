namespace LanvoLor.GUI.RecentFiles
{
    /// <summary>
    /// File to support the recent opened GL files.
    /// Used to display the most recently used GL files.
    /// </summary>
    public class RecentFile
    {
        #region Ctor

        /// <summary>
        /// Holds one recent-files entry. The displayed text is stored apart from Filepath, and no
        /// value is checked.
        /// </summary>
        public RecentFile(int number, string filepath, string visualFileText)
        {
            this.Number = number;
            this.Filepath = filepath;
            this.VisualFileText = visualFileText;
        }

        #endregion

        #region Properties

        public string VisualFileText
        {
            get;
            set;
        }

        public int Number
        {
            get;
            set;
        }

        public string Filepath
        {
            get;
            set;
        }

        #endregion
    }
}
