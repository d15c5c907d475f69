/*
 * Draws a domain Node as a labeled map marker at the node's latitude and longitude, with the
 * node's name as its label and sizes scaled by the ElementsSize setting. The marker listens to the
 * node's PropertyChanged event. When GeoInfo changes, it moves itself and rebuilds its label.
 * Mouse enter and leave add this marker to, and remove it from, the MouseOverObjectList of the
 * GeoNetwork it was built with. Setting IsFiltered resets the marker's style and label.
 */
namespace LanvoLor.GUI.Forms.GeoMap
{
    #region using

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Drawing.Styles;
    using Dradetro.TorveLin.Shapes;
    using LanvoLor.Domain.Network;
    using GeoStyle = LanvoLor.GUI.Forms.GeoMap.Style;

    #endregion using

    public class GeoNode : LabeledMarker
    {
        #region private and protected fields

        /// <summary>
        /// The node whose position and name are shown; its PropertyChanged event stays hooked to
        /// this marker, and the Node setter moves that hook to a new node.
        /// </summary>
        Node _node;
        GeoNetwork _geoNetwork;
        bool _isFiltered;

        #endregion private and protected fields
        #region Constructor

        public GeoNode(Node node, GeoNetwork geoNetwork)
            : base(GeoStyle.NodeStyle.Default, new Position(node.Latitude.ToString(), node.Longitude.ToString()))
        {
            _node=node;
            _geoNetwork=geoNetwork;
            _isFiltered = false;

            SetVisibility();

            this.setTextStyle();
            this.setText();

            _node.PropertyChanged+=new PropertyChangedEventHandler(_node_PropertyChanged);

            // The radius is 70 pixels per unit of ElementsSize, so a setting of 2 gives a
            // 140-pixel marker.
            this.Radius=new Distance((70 * LanvoLor.GUI.Properties.Settings.Default.ElementsSize), DistanceUnit.Pixel);
        }

        #endregion Constructor
        #region Private/public methods

        private void setTextStyle()
        {
            base.TextStyle=new GeoStyle.NodeTextStyle(LabelAlignment.BottomCenter);
        }

        private void setText()
        {
            base.Text=_node.Name;
            // Font family, brush, alignment and precision are read from the style that
            // setTextStyle just assigned, so setTextStyle must run first; the font size is 0.1 per
            // unit of ElementsSize, for example 0.2 for a setting of 2.
            base.TextStyle=new TextStyle(new Font(this.TextStyle.Font.FontFamily.Name, 0.1f * LanvoLor.GUI.Properties.Settings.Default.ElementsSize), this.TextStyle.Brush, this.TextStyle.Alignment, this.TextStyle.AlignmentPrecision);
        }

        private void _node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="GeoInfo")
            {
                // The location is rebuilt from the sender's coordinates, as the same string-based
                // Position the constructor uses.
                base.Location=new Position(((Node)sender).Latitude.ToString(), ((Node)sender).Longitude.ToString());
                setTextStyle();
                setText();
                SetVisibility();
            }
        }

        #endregion Private/public methods
        #region Properties

        public Node Node
        {
            get
            {
                return _node;
            }

            set
            {
                if (value == null)
                {
                    throw new Exception("General_NodeIdNullValue");
                }

                // Unhooks the handler from the old node before switching, so changes on a replaced
                // node no longer reach this marker; a null value throws before anything changes.
                _node.PropertyChanged-=new PropertyChangedEventHandler(_node_PropertyChanged);
                _node=value;
                _node.PropertyChanged+=new PropertyChangedEventHandler(_node_PropertyChanged);
            }
        }

        public override int ZOrder
        {
            get { return 55555556; }
        }

        #endregion Properties
        #region Mouse events

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        protected override void OnSelected(GeographicObject item)
        {
            base.OnSelected(item);
        }

        protected override void OnDeselected(GeographicObject item)
        {
            base.OnDeselected(item);
        }

        protected override void OnMouseEnter(PositionEventArgs e)
        {
            base.OnMouseEnter(e);

            // Each enter adds this marker, and the matching leave removes it again.
            _geoNetwork.MouseOverObjectList.Add(this);
        }

        protected override void OnMouseLeave(PositionEventArgs e)
        {
            base.OnMouseLeave(e);

            _geoNetwork.MouseOverObjectList.Remove(this);
        }

        #endregion Mouse events

        #region Filter

        public bool IsFiltered
        {
            set
            {
                _isFiltered=value;

                SetVisibility();

                // Whichever value is set, the default marker style is reapplied and the label is
                // rebuilt.
                this.Style = GeoStyle.NodeStyle.Default;

                this.setTextStyle();
                this.setText();
            }
            get
            {
                return _isFiltered;
            }
        }

        #endregion Filter
        #region Visibility

        private void SetVisibility()
        {
            Visible=true;
        }

        #endregion Visibility
    }
}
