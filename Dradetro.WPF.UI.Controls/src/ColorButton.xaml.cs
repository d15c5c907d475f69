/*
 * A user control that pairs a text label with a color popup. A left click on the label raises
 * Click, and the popup's mouse-up handler opens the popup and focuses it. Fill color changes are
 * passed on to FillColorChanged subscribers. OtherColorList reads and writes the popup's list of
 * used colors directly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Controls
{
    public partial class ColorButton : UserControl
    {
        public delegate void FillColorChangedDelegate(SolidColorBrush newColor);
        
        public ColorButton()
        {
            InitializeComponent();

            // This is subscribed after InitializeComponent because colorPopup is only assigned
            // there.
            this.colorPopup.PopupOpened += new ColorPopup.PopupOpenedDelegate(colorPopup_PopupOpened);
        }

        public string Label
        {
            get
            {
                return this.lblContent.Text;
            }
            set
            {
                this.lblContent.Text = value;
            }
        }

        public List<Color> OtherColorList
        {
            get
            {
                return this.colorPopup.OtherUsedColors;
            }
            set
            {
                this.colorPopup.OtherUsedColors = value;
            }
        }

        void colorPopup_FillColorChanged(SolidColorBrush newColor)
        {

            // The null check skips raising the event when nothing is subscribed.
            if (FillColorChanged != null)
                FillColorChanged(newColor);

        }
        public event RoutedEventHandler Click;

        public event FillColorChangedDelegate FillColorChanged;


        private void lblContent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The label and the original mouse arguments are forwarded as the sender and
            // arguments, not this control.
            if (Click != null)
                Click(sender, e);
        }

        private void colorPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            colorPopup.StaysOpen = false;
            colorPopup.IsOpen = true;
            colorPopup.Focus();
        }

        private void colorPopup_PopupOpened()
        {
            // Once the popup reports that it has opened, StaysOpen is set back to true and focus
            // is given to the popup again.
            colorPopup.StaysOpen = true;
            colorPopup.Focus();
        }
    }
}
