/*
 * Code-behind for a colored rectangle that shows a text label, an optional lock icon and a color
 * popup. FillColor paints the background, and when text is set the label's foreground is bound to
 * that same brush through BrightnessConverter. The lock icon is built once the control loads, from
 * IsLocked and LockedText. Color picks from the popup are passed on through FillColorChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;

namespace Dradetro.GraphicElements.Controls.Duties.Levels.Rectangle
{
    /// <summary>
    /// Interaction logic for DutyRectangle.xaml
    /// </summary>
    public partial class DutyRectangle : UserControl
    {
        #region Public properties

        public Style BorderStyle
        {
            set { rectColor.Style = value; }
        }

        public ColorPopup ColorPopup
        {
            get { return colorPopup; }
        }

        public SolidColorBrush FillColor
        {
            get { return _fillColor; }
            set 
            { 
                _fillColor = value;
                rectColor.Background = value;
            }
        }

        public bool IsClicked
        {
            get { return colorPopup.IsClicked; }
            set { colorPopup.IsClicked = value; }
        }

        public bool IsColorPopupOpen
        {
            get { return colorPopup.IsOpen; }
            set { colorPopup.IsOpen = value; }
        }

        public bool IsLocked { get; set; }

        public TextBlock LabelContent
        {
            get { return lblContent; }
        }

        public string LockedText { get; set; }

        /// <summary>
        /// Rebinds the foreground to whatever brush _fillColor holds at this moment, so FillColor
        /// must be set first, as SetContent does; a later FillColor change leaves the text color
        /// tied to the old brush until TextContent is set again.
        /// </summary>
        public string TextContent
        {
            get { return lblContent.Text; }
            set 
            { 
                lblContent.Text = value;
                lblContent.SetBinding(Control.ForegroundProperty, GetBrushBinding());
                lblContent.ToolTip = value;
            }
        }

        /// <summary>
        /// Has no effect before the control has loaded or when it is not locked, because _imgLock
        /// exists only after RectangleSquare_OnLoaded creates it.
        /// </summary>
        public double ImgLockHeight
        {
            set
            {
                if (_imgLock != null)
                    _imgLock.Height = value;
            }
        }

        #endregion

        #region Local variables

        private SolidColorBrush _fillColor;
        internal Image _imgLock;

        #endregion

        #region Constructor

        public DutyRectangle()
        {
            InitializeComponent();            
        }

        #endregion

        #region Events

        public event FillColorChangedDelegate FillColorChanged;
        public delegate void FillColorChangedDelegate(SolidColorBrush newColor);

        #endregion

        #region Public methods

        public void SetContent(SolidColorBrush fillColor, string content)
        {
            FillColor = fillColor;
            TextContent = content;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Only relays the popup's color to FillColorChanged subscribers; FillColor itself is not
        /// changed here, and the null check skips raising the event when nobody listens.
        /// </summary>
        private void ColorButton_FillColorChanged(SolidColorBrush newColor)
        {
            if (FillColorChanged != null)
                FillColorChanged(newColor);
        }

        #endregion

        #region Private methods

        private Binding GetBrushBinding()
        {
            Binding b = new Binding(".")
            {
                Source = _fillColor,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new BrightnessConverter()
            };
            return b;
        }

        /// <summary>
        /// IsLocked and LockedText are read only here, so they must be set before the control
        /// loads; MaxHeight keeps the icon at 16 even if ImgLockHeight asks for more.
        /// </summary>
        private void RectangleSquare_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsLocked)
            {
                _imgLock = new Image
                {
                    Source = (ImageSource)Resources["ImgSrcLock16"],
                    ToolTip = LockedText,
                    Margin = new Thickness(8, 2, 0, 2),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    MaxHeight = 16
                };
                _imgLock.SetValue(Grid.ColumnProperty, 0);
                gridLock.Children.Add(_imgLock);
            }
        }

        /// <summary>
        /// Caps the label's width, while the full text stays available in the tooltip that
        /// TextContent sets.
        /// </summary>
        public void ClipLabel(double width)
        {
            lblContent.MaxWidth = width;
        }

        #endregion
    }
}
