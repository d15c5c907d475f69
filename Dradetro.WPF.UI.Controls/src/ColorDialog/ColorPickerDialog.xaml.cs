/*
 * A modal window around a ColorPicker. SelectedColor reads and writes the picker's IsCurrentColor
 * property, and the OK and Cancel buttons set DialogResult to true or false before closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Controls.ColorDialog
{
    /// <summary>
    /// Interaction logic for ColorPickerDialog.xaml
    /// </summary>
    public partial class ColorPickerDialog : Window
    {
        public ColorPickerDialog()
        {
            InitializeComponent();
        }
        public Color SelectedColor
        {
            get { return colorPicker.IsCurrentColor; }
            set { colorPicker.SetValue(ColorPicker.IsCurrentColorProperty, value); }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns this DialogResult value, so callers read SelectedColor only when
            // it is true.
            DialogResult = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
