/*
 * Lets the user pick an ARGB colour with four sliders, each ranging from 0 to 255, and shows that
 * colour as a swatch and as text. Moving a slider builds a new colour into IsCurrentColor. The
 * property's change callback then sends the colour back through ShowColor to every slider, the
 * swatch and the CopyBox, so code that sets the property and the sliders themselves take the same
 * path.
 */
namespace Dradetro.WPF.UI.Controls.ColorDialog
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Colour chooser shown by ColorPickerDialog: one slider for each of alpha, red, green and
    /// blue, a swatch of the current colour and its value in a CopyBox. IsCurrentColor holds the
    /// chosen colour; setting it moves the sliders.
    /// </summary>
    public class ColorPicker : StackPanel
    {
        public static readonly DependencyProperty IsCurrentColorProperty =
            DependencyProperty.Register("IsCurrentColor", typeof(Color), typeof(ColorPicker),
                new FrameworkPropertyMetadata(Colors.Black, OnIsCurrentColorChanged));

        private Slider _alpha;
        private Slider _red;
        private Slider _green;
        private Slider _blue;
        private Border _swatch;
        private CopyBox _value;
        private bool _updating;

        public ColorPicker()
        {
            this.Margin = new Thickness(5);

            _swatch = new Border();
            _swatch.Height = 40;
            _swatch.BorderBrush = Brushes.Black;
            _swatch.BorderThickness = new Thickness(1);
            _swatch.Margin = new Thickness(0, 0, 0, 5);
            this.Children.Add(_swatch);

            _alpha = AddSlider("A");
            _red = AddSlider("R");
            _green = AddSlider("G");
            _blue = AddSlider("B");

            _value = new CopyBox();
            _value.Margin = new Thickness(0, 5, 0, 0);
            this.Children.Add(_value);

            // Black is the registered default, so no change callback fires for it; the constructor
            // draws the first state itself, after every control ShowColor touches has been
            // created.
            ShowColor(IsCurrentColor);
        }

        public Color IsCurrentColor
        {
            get { return (Color)GetValue(IsCurrentColorProperty); }
            set { SetValue(IsCurrentColorProperty, value); }
        }

        private Slider AddSlider(string label)
        {
            DockPanel row = new DockPanel();
            TextBlock text = new TextBlock();
            text.Text = label;
            text.Width = 20;
            text.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(text, Dock.Left);
            row.Children.Add(text);

            Slider slider = new Slider();
            slider.Minimum = 0;
            slider.Maximum = 255;
            slider.Width = 255;
            // Snapping to whole ticks keeps each value an integer, so the byte casts in
            // Slider_ValueChanged drop nothing.
            slider.IsSnapToTickEnabled = true;
            slider.TickFrequency = 1;
            slider.ValueChanged += Slider_ValueChanged;
            row.Children.Add(slider);

            this.Children.Add(row);
            return slider;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ShowColor sets the sliders one at a time, and each set raises this event; without
            // this guard the first set would store a colour mixing the new alpha with the old red,
            // green and blue.
            if (_updating)
                return;

            IsCurrentColor = Color.FromArgb((byte)_alpha.Value, (byte)_red.Value, (byte)_green.Value, (byte)_blue.Value);
        }

        private static void OnIsCurrentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).ShowColor((Color)e.NewValue);
        }

        private void ShowColor(Color color)
        {
            _updating = true;
            _alpha.Value = color.A;
            _red.Value = color.R;
            _green.Value = color.G;
            _blue.Value = color.B;
            _updating = false;

            _swatch.Background = new SolidColorBrush(color);
            // Color.ToString gives #AARRGGBB; for example A 255, R 0, G 128, B 0 shows #FF008000.
            _value.Text = color.ToString();
        }
    }
}
