using System.Collections.Generic;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// A selected work block of a duty row, with the ids of the other duties it belongs to.
    /// Missing from the shipped sources; members are the ones the callers use.
    /// </summary>
    public class SelectedWorkBlock
    {
        public int DutyId { get; set; }
        public int WorkBlockId { get; set; }
        public bool IsActive { get; set; }
        public bool IsInOtherDuty { get; set; }
        public IEnumerable<int> OtherDutiesIds { get; set; }
    }
}
