/*
 * Defines node label text: black Arial at size 0.1 with high-precision alignment.
 */
using System.Drawing;
using Dradetro.TorveLin.Drawing.Styles;

namespace LanvoLor.GUI.Forms.GeoMap.Style
{
    public class NodeTextStyle : TextStyle
    {
        #region Ctors
        internal NodeTextStyle(LabelAlignment labelAligment)
            : base(new Font("Arial", 0.1f), new SolidBrush(Color.Black), labelAligment, LabelAlignmentPrecision.High)
        {

        }
        #endregion

        #region Public Static Propertyes
        /// <summary>
        /// Shared middle-centred instance; other alignments need the internal constructor.
        /// </summary>
        public static TextStyle Default = new NodeTextStyle( LabelAlignment.MiddleCenter );
        #endregion
    }
}
