namespace Dradetro.TorveLin.Shapes.Common
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Dradetro.TorveLin.Drawing.Styles;
    using Dradetro.TorveLin.Projections;

    /// <summary>
    /// Represents a common state polygon.
    /// </summary>
    public class State : LabeledPolygon
    {
	    /// <summary>
	    /// Initializes a new instance of the <see cref="State"/> class.
	    /// </summary>
	    public State(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.StateText, Dradetro.TorveLin.Drawing.Styles.Styles.State, Percent.Zero, positions)
	    {
	    }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="State"/> class.
	    /// </summary>
	    public State(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.StateText, Dradetro.TorveLin.Drawing.Styles.Styles.State, Percent.Zero, positions)
	    {
	    }


	    /// <summary>
	    /// Initializes a new instance of the <see cref="State"/> class.
	    /// </summary>
	    public State(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.StateText, Dradetro.TorveLin.Drawing.Styles.Styles.State, Percent.Zero, positions)
	    {
	    }
	    
	    /// <summary>
	    /// Initializes a new instance of the <see cref="State"/> class.
	    /// </summary>
        public State(Projection projection, XmlReader reader)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.StateText, Dradetro.TorveLin.Drawing.Styles.Styles.State, Percent.Zero, reader)
        {
        }

	    /// <summary>
	    /// Gets the Z-Order (or drawing priority) of the object.
	    /// </summary>
	    public override int ZOrder
	    {
		    // Drawn at the same priority as Province (200), below Lake (400). The fill is passed
		    // Percent.Zero, whereas Lake passes SeventyPercent.
		    get { return 200; }
	    }			
    }
}
