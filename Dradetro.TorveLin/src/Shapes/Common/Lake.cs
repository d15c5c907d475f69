namespace Dradetro.TorveLin.Shapes.Common
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Dradetro.TorveLin.Drawing.Styles;
    using Dradetro.TorveLin.Shapes;
    using Projections;

    /// <summary>
    /// Represents a lake.
    /// </summary>
    public class Lake : LabeledPolygon
    {
	    /// <summary>
	    /// Initializes a new instance of the <see cref="Lake"/> class.
	    /// </summary>
	    public Lake(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.LakeText, Dradetro.TorveLin.Drawing.Styles.Styles.Lake, Percent.SeventyPercent, positions)
	    {
	    }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="Lake"/> class.
	    /// </summary>
	    public Lake(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.LakeText, Dradetro.TorveLin.Drawing.Styles.Styles.Lake, Percent.SeventyPercent, positions)
	    {
	    }


	    /// <summary>
	    /// Initializes a new instance of the <see cref="Lake"/> class.
	    /// </summary>
	    public Lake(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.LakeText, Dradetro.TorveLin.Drawing.Styles.Styles.Lake, Percent.SeventyPercent, positions)
	    {
	    }
	    
	    /// <summary>
	    /// Initializes a new instance of the <see cref="Lake"/> class.
	    /// </summary>
        public Lake(Projection projection, XmlReader reader)
            : base(projection, String.Empty, Dradetro.TorveLin.Drawing.Styles.Styles.LakeText, Dradetro.TorveLin.Drawing.Styles.Styles.Lake, Percent.SeventyPercent, reader)
	    {
	    }
	    
	    /// <summary>
	    /// Gets the Z-Order (or drawing priority) of the object.
	    /// </summary>
	    /// <value>The Z-Order value.</value>
	    public override int ZOrder
	    {
		    // Priority 400, so lakes are ordered differently from states and provinces, which use
		    // 200.
		    get { return 400; }
	    }		
    }
}
