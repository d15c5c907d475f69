using System.Collections.Generic;
using System.Windows.Media;
using Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight;

namespace Dradetro.GraphicElements.Controls.Duties.Model
{
    /// <summary>
    /// Represents a duty.
    /// </summary>
    public class Duty
    {
        /// <summary>
        /// Gets or sets the color of the duty.
        /// </summary>
        /// <value>
        /// The color of the duty.
        /// </value>
        public SolidColorBrush Color { get; set; }

        /// <summary>
        /// Gets or sets the id of the duty.
        /// </summary>
        /// <value>
        /// The id of the duty.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the duty.
        /// </summary>
        /// <value>
        /// The name of the duty.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the duty.
        /// </summary>
        /// <value>
        /// The type of the duty.
        /// </value>
        public string DutyType { get; set; }

        /// <summary>
        /// Gets or sets the state of the duty.
        /// </summary>
        /// <value>
        /// The state of the duty.
        /// </value>
        public TrafficLight.States State { get; set; }

        /// <summary>
        /// Gets or sets the string content of the state of the duty
        /// </summary>
        /// <value>
        /// The string content.
        /// </value>
        public string StateContent { get; set; }

        /// <summary>
        /// Backing field for WorkBlocks; it stays null until the getter first runs or a list is
        /// assigned.
        /// </summary>
        private List<WorkBlock> _workBlocks;

        /// <summary>
        /// Gets or sets the work block.
        /// </summary>
        public List<WorkBlock> WorkBlocks
        {
            get
            {
                // Lazy creation means WorkBlocks never returns null, so callers can add blocks
                // without checking first.
                if (_workBlocks == null)
                    _workBlocks = new List<WorkBlock>();

                return _workBlocks;
            }
            // The assigned list is stored as is, not copied, so later changes to it show through
            // this property. Assigning null is allowed, and the next get replaces it with a new
            // empty list.
            set { _workBlocks = value; }
        }

        /// <summary>
        /// Gets or sets the index of the grid row (zero-based).
        /// </summary>
        public int GridRowIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Duty"/> is locked or not.
        /// </summary>
        public bool IsLocked { set; get; }

        /// <summary>
        /// Gets or sets the TextLocked value, which is visible on the lock icon
        /// </summary>
        public string LockedText { get; set; }
    }
}
