using System;
using System.Collections.Generic;

namespace LanvoLor.Domain.Reports
{
    /// <summary>
    /// The selected duty.
    /// </summary>
    public class SelectedDuty
    {
        /// <summary>
        /// The Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The RelatedDutiesName.
        /// </summary>
        public string RelatedDutiesName { get; set; }

        /// <summary>
        /// The RelatedDutiesIds.
        /// </summary>
        public List<Int32> RelatedDutiesIds { get; set; }

        /// <summary>
        /// The IsSelected.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
