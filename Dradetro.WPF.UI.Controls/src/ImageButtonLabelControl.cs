using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Controls
{
    /// <summary>
    /// Button showing an image followed by a label. Missing from the shipped sources; written from
    /// its callers (the schedule controls' add-level button and the duty and map windows), with
    /// only the members they use.
    /// </summary>
    public class ImageButtonLabelControl : Button
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButtonLabelControl));

        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(object), typeof(ImageButtonLabelControl));

        private const double MinSize = 22;

        private bool _isMinSet;

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public object LabelContent
        {
            get { return GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// When set (the default) the button keeps a minimum width and height; when cleared it
        /// sizes to its content only.
        /// </summary>
        public bool IsMinSet
        {
            get { return _isMinSet; }
            set
            {
                _isMinSet = value;
                MinWidth = value ? MinSize : 0;
                MinHeight = value ? MinSize : 0;
            }
        }

        public ImageButtonLabelControl()
        {
            var image = new Image { Stretch = Stretch.Uniform, Margin = new Thickness(0, 0, 3, 0) };
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource") { Source = this });

            var label = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
            label.SetBinding(ContentPresenter.ContentProperty, new Binding("LabelContent") { Source = this });

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(image);
            panel.Children.Add(label);
            Content = panel;

            IsMinSet = true;
        }
    }
}
