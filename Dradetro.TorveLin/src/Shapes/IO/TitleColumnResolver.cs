namespace Dradetro.TorveLin.Shapes.IO {
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Represents a helper class that provides a method of determining which of
    /// many columns is likely to be the title column name by a set of rules.
    /// </summary>
    public static class TitleColumnResolver {
        // Private fields --------------------------------------------------------
        //
        // Stores the titles which are common to title column names.
        private static List<String> _CommonTitles = new List<String>(new String[] {
            "Title",
            "Name",
            "Label"
        });

        // Methods ---------------------------------------------------------------

        /// <summary>
        /// Adds a common title column name to the list of common title column names.
        /// </summary>
        /// <param name="commonTitleName">A common title column name.</param>
        public static void Add(String commonTitleName) {
            // Null is rejected because Resolve calls Equals on every stored name.
            if (commonTitleName == null) {
                throw new ArgumentNullException("title", "The common title column name cannot be null.");
            }
            // Duplicates are skipped with a case-sensitive check, while Resolve matches names
            // ignoring case under the current culture.
            if (!_CommonTitles.Contains(commonTitleName))
                _CommonTitles.Add(commonTitleName);
        }


        /// <summary>
        /// Attempts to determine the column where titles are stored.
        /// </summary>
        /// <param name="table">The table to resolve to.</param>
        /// <returns>The column containing the title of each row in the table; or, null.</returns>
        public static DataColumn Resolve(DataTable table) {
            // This stays null when the table has no String column, and null is then returned.
            DataColumn candidate = null;

            //If there's only one column, that's probably the title column
            if (table.Columns.Count == 1)
                return table.Columns[0];

            //Run through all columns
            foreach (DataColumn column in table.Columns) {
                //We're not interested in non-string columns
                if (column.DataType.Equals(typeof(String))) {

                    // The first String column becomes the candidate without its name being
                    // checked. Each later String column is checked against the common titles first
                    // and returned on the first match. Otherwise it replaces the candidate only
                    // when strictly wider, so ties keep the earlier column. For example, a column
                    // with MaxLength 50 beats one with -1, the DataColumn default meaning no
                    // limit.
                    if (candidate == null) {
                        //This is the first string column, thus the only candidate
                        candidate = column;

                    } else {
                        //Loop through all common titles
                        foreach (String title in _CommonTitles)
                            if (column.ColumnName.Equals(title, StringComparison.CurrentCultureIgnoreCase))
                                return column;

                        //If the column is not of a common title, then try grab the widest column
                        if (column.MaxLength > candidate.MaxLength)
                            candidate = column;
                    }
                }
            }
            // With no common-title match this is the widest String column, or the first one if no
            // later column is wider.
            return candidate;
        }



        // Properties  -----------------------------------------------------------
        //
        /// <summary>
        /// Gets a list of common titles names that are used to determine which column is the title
        /// column in the resolve method.
        /// </summary>
        public static List<String> CommonTitles { get { return _CommonTitles; } }
    }
}
