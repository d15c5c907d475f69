/*
 * A drop-down palette of 64 colour buttons hosted in a Popup. btnPopup_PreviewMouseDown toggles
 * the popup, and each time it builds new content through CreateChild and CreateGridWithColors. The
 * colours in that content avoid those in OtherUsedColors and each other. Pressing a swatch closes
 * the popup and raises FillColorChanged with that swatch's brush. The Popup's own Opened and
 * Closed events are passed on as PopupOpened and PopupClosed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Dradetro.WPF.UI.Controls
{
    public partial class ColorPopup : UserControl
    {
        public delegate void PopupOpenedDelegate();
        public delegate void PopupClosedDelegate();
        public delegate void FillColorChangedDelegate(SolidColorBrush newColor);
        public event PopupOpenedDelegate PopupOpened;
        public event PopupClosedDelegate PopupClosed;
        /// <summary>
        /// Raised with the pressed swatch's brush after the popup has been closed.
        /// </summary>
        public event FillColorChangedDelegate FillColorChanged;

        /// <summary>
        /// Colours the generated palette must avoid. The list is copied before use, so building a
        /// palette never adds to it.
        /// </summary>
        private List<Color> _otherUsedColors;
        public List<Color> OtherUsedColors { get { return _otherUsedColors; } set { _otherUsedColors = value; } }
        public ColorPopup()
        {
            InitializeComponent();
            _otherUsedColors = new List<Color>();
        }
        
        /// <summary>
        /// True after a press that opened the popup, and false after a press that closed it.
        /// </summary>
        public bool IsClicked { get; set; }
        public bool IsOpen
        {
            get
            {
                return popup.IsOpen; 
            }
            set
            {
                popup.IsOpen = value;
            }
        }
        public bool StaysOpen
        {
            get
            {
                return popup.StaysOpen;
            }
            set
            {
                popup.StaysOpen = value;
            }
        }

        /// <summary>
        /// Builds an 8-by-8 palette. Colours come one at a time from Utils.GetNewColor, which is
        /// given every colour already used.
        /// </summary>
        private Grid CreateGridWithColors()
        {
            Grid grid = new Grid();
            grid.MinHeight = 100;
            grid.MinWidth = 100;
            
            // Each pass adds a 16-pixel cell track and a 2-pixel gap track, giving 16 columns and
            // 16 rows.
            for (int i = 0; i < 8; i++)
            {
                grid.ColumnDefinitions.Add(GetColumn(16));
                grid.ColumnDefinitions.Add(GetColumn(2));
                grid.RowDefinitions.Add(GetRow(16));
                grid.RowDefinitions.Add(GetRow(2));
            }

            // A working copy, so OtherUsedColors keeps only the caller's colours.
            List<Color> usedColors = new List<Color>(_otherUsedColors); ;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    Color color = Utils.GetNewColor(usedColors);
                    // Adding each new colour lets the next GetNewColor call see it, so one palette
                    // holds no repeats from these calls.
                    usedColors.Add(color);
                    SolidColorBrush brush = new SolidColorBrush(color); 
                    Button btn = new Button() {Background = brush};
                    // This is overwritten on every pass, so afterwards it holds the brush of the
                    // last button created.
                    this.Resources["ButtonBrush"] = btn.Background;
                    btn.PreviewMouseDown += btn_PreviewMouseDown;
                    btn.MouseEnter += btn_MouseEnter;
                    // Doubling skips the gap tracks. For example, j = 3, i = 5 places the button
                    // in column 6, row 10.
                    btn.SetValue(Grid.ColumnProperty, j * 2);
                    btn.SetValue(Grid.RowProperty, i * 2);
                    grid.Children.Add(btn);
                }
            }
            return grid;
        }

        void btn_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private RowDefinition GetRow(int minHeight)
        {
            RowDefinition row = new RowDefinition();
            row.MinHeight = minHeight;
            return row;
        }

        private ColumnDefinition GetColumn(int minWidth)
        {
            ColumnDefinition column = new ColumnDefinition();
            column.MinWidth = minWidth;
            return column;
        }

        /// <summary>
        /// Wraps the palette in a 3-by-3 grid whose outer tracks are fixed at 5 pixels and whose
        /// centre tracks size to content. This leaves a 5-pixel margin of the title-bar brush
        /// around the swatches.
        /// </summary>
        private Grid CreateChild()
        {
            Grid child = new Grid();
            child.Background = (Brush)Application.Current.Resources["TitleBarBackgroundBrush"];

            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition column = GetColumn(5);
                RowDefinition row = GetRow(5);
                if (i == 0 || i == 2)
                {
                    column.Width = new GridLength(5);
                    row.Height = new GridLength(5);
                }
                else
                {
                    column.Width = new GridLength(1, GridUnitType.Auto);
                    row.Height = new GridLength(1, GridUnitType.Auto);
                }
                child.ColumnDefinitions.Add(column);
                child.RowDefinitions.Add(row);
            }

            Grid grid = CreateGridWithColors();
            // Cell (1,1) is the Auto-sized centre cell.
            grid.SetValue(Grid.ColumnProperty, 1);
            grid.SetValue(Grid.RowProperty, 1);
            child.Children.Add(grid);
            return child;
        }

        internal void SetFocus()
        {
            popup.Focus();
        }

        /// <summary>
        /// Shared by all 64 swatches.
        /// </summary>
        private void btn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = false;
            // Every swatch is created with a SolidColorBrush background, so this cast matches how
            // the buttons are built.
            SolidColorBrush brush = (SolidColorBrush)((Button)sender).Background; 
            if (FillColorChanged != null) FillColorChanged(brush);

            this.Focus();
        }
        

        /// <summary>
        /// Toggle handler. The border and a fresh palette are built on every call, even when the
        /// call only closes the popup.
        /// </summary>
        internal void btnPopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Border border = new Border();
            border.BorderBrush = new SolidColorBrush(Colors.Gray);
            border.BorderThickness = new Thickness(2);
            border.Child = CreateChild();
            IsClicked = false;
            // Closing needs all three conditions. With no PopupOpened subscriber, every press
            // takes the else branch and reopens the popup with new content.
            if (popup.Child != null && PopupOpened != null && popup.IsOpen)
            {
                // Clearing the child drops the old palette, and the next open gets a newly
                // generated one.
                popup.Child = null;
                popup.StaysOpen = false;
                popup.IsOpen = false;
            }
            else
            {
                IsClicked = true;
                popup.Child = border;
                popup.IsOpen = true;
                popup.Focus();
            }
        }

        /// <summary>
        /// Relays the Popup's Opened event, so subscribers hear about opens from any source,
        /// including the IsOpen setter.
        /// </summary>
        private void popup_Opened(object sender, System.EventArgs e)
        {
            if (PopupOpened != null) PopupOpened();
        }

        private void popup_Closed(object sender, System.EventArgs e)
        {
            if (PopupClosed != null) PopupClosed();
        }
    }
}
