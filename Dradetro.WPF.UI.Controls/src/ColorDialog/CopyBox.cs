/*
 * Shows a value in a dark, rounded, black-bordered box through an inner read-only TextBox with no
 * visible chrome, so the text can be selected and copied but not edited. The write-only Text
 * property is the only way to change what it shows.
 */
namespace Dradetro.WPF.UI.Controls.ColorDialog
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal class CopyBox : Border
    {
        private TextBox txt_value;

        public CopyBox()
        {
            this.Background = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            this.CornerRadius = new CornerRadius(3);
            this.BorderBrush = Brushes.Black;
            this.BorderThickness = new Thickness(1);

            // The inner TextBox is created once and kept in the field, because the Text setter
            // writes into it later.
            txt_value = new TextBox();

            txt_value.Background = Brushes.Transparent;
            txt_value.BorderBrush = Brushes.Transparent;
            txt_value.Margin = new Thickness(3, 1, 3, 1);
            txt_value.HorizontalAlignment = HorizontalAlignment.Stretch;
            txt_value.VerticalAlignment = VerticalAlignment.Center;
            txt_value.Foreground = Brushes.White;
            // Read-only still lets the user select and copy the text, which is why a TextBox is
            // used rather than a label.
            txt_value.IsReadOnly = true;

            this.Child = txt_value;
        }

        /// <summary>
        /// There is no getter, so the shown value can't be read back through this class.
        /// </summary>
        public string Text 
        {
            set
            {
                txt_value.Text = value;
            }
        }
    }
}
