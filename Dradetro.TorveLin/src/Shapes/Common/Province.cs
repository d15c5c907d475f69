namespace Dradetro.TorveLin.Shapes.Common
{
	using System;
	using System.Collections.Generic;

	using Dradetro.TorveLin.Drawing.Styles;
	using Dradetro.TorveLin.Shapes;

	/// <summary>
	/// Defines a common province.
	/// </summary>
	public sealed class Province : LabeledPolygon
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Province"/> class.
		/// </summary>
		public Province(List<Position> positions)
			: base( String.Empty, Drawing.Styles.Styles.StateText, Drawing.Styles.Styles.State, Percent.Zero, positions)
		{		
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Province"/> class.
        /// </summary>
        public Province(params Position[] positions)
            : base(String.Empty, Drawing.Styles.Styles.StateText, Drawing.Styles.Styles.State, Percent.Zero, positions)
        {
        }
        
		/// <summary>
		/// Gets the Z-Order (or drawing priority) of the object.
		/// </summary>
		public override int ZOrder
		{
			// Same priority as State. It takes no projection, unlike State and Lake, and uses the
			// State styles.
			get	{ return 200; }
		}
	}
}
