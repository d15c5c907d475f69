/*
 * Plain description of one report parameter: its name, title, distance and time flags, and whether
 * it is selected.
 */
using System;

namespace LanvoLor.Domain.Reports
{
    public class SelectedParameter
    {
        #region Properties
        public String Name { get; set; }
        public String Title { get; set; }
        public Boolean IsDistance { get; set; }
        public Boolean IsTime { get; set; }
        public Boolean IsSelected { get; set; }
        #endregion
    }

}
