/*
 * Provides two shared node image styles for the geo map, Default and NodeStatus, each built over
 * the same node_32 image resource.
 */
using Dradetro.TorveLin.Drawing.Styles;
using LanvoLor.GUI.Properties;

namespace LanvoLor.GUI.Forms.GeoMap.Style
{
    public class NodeStyle : ImageStyle
    {
        internal NodeStyle() : base(Resources.node_32) { }
        internal NodeStyle(bool S) : base(Resources.node_32) { }

        public static NodeStyle Default = new NodeStyle();
        public static NodeStyle NodeStatus = new NodeStyle(true);
    }
}
