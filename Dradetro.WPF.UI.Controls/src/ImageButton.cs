/*
 * A Button subclass that exposes three image states (down, normal and over), each as both a string
 * and an ImageSource dependency property. The static constructor registers all six properties
 * without metadata, so each one reads null until it is set. It also points DefaultStyleKey at
 * ImageButton, so WPF looks for a theme style keyed by this type instead of Button's. The class
 * has no logic of its own; the values do nothing unless a style or template reads them.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.Controls
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageDownProperty;
        public static readonly DependencyProperty ImageNormalProperty;
        public static readonly DependencyProperty ImageOverProperty;

        public static readonly DependencyProperty ImageDownSrcProperty;
        public static readonly DependencyProperty ImageNormalSrcProperty;
        public static readonly DependencyProperty ImageOverSrcProperty;

        static ImageButton()
        {
            ImageDownProperty = DependencyProperty.Register("ImageDown", typeof(string), typeof(ImageButton));
            ImageNormalProperty = DependencyProperty.Register("ImageNormal", typeof(string), typeof(ImageButton));
            ImageOverProperty = DependencyProperty.Register("ImageOver", typeof(string), typeof(ImageButton));
            ImageDownSrcProperty = DependencyProperty.Register("ImageDownSrc", typeof(ImageSource), typeof(ImageButton));
            ImageNormalSrcProperty = DependencyProperty.Register("ImageNormalSrc", typeof(ImageSource), typeof(ImageButton));
            ImageOverSrcProperty = DependencyProperty.Register("ImageOverSrc", typeof(ImageSource), typeof(ImageButton));

            // Without this override the control would take Button's default style and ignore the
            // image properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// The string and ImageSource versions of each state are independent, so setting one never
        /// updates the other.
        /// </summary>
        public string ImageDown
        {
            // Bindings and styles call GetValue and SetValue directly and bypass these wrappers,
            // so any logic added here would be skipped.
            get { return (string)GetValue(ImageDownProperty); }
            set { SetValue(ImageDownProperty, value); }
        }

        public string ImageNormal
        {
            get { return (string)GetValue(ImageNormalProperty); }
            set { SetValue(ImageNormalProperty, value); }
        }

        public string ImageOver
        {
            get { return (string)GetValue(ImageOverProperty); }
            set { SetValue(ImageOverProperty, value); }
        }

        public ImageSource ImageDownSrc
        {
            get { return (ImageSource)GetValue(ImageDownSrcProperty); }
            set { SetValue(ImageDownSrcProperty, value); }
        }

        public ImageSource ImageNormalSrc
        {
            get { return (ImageSource)GetValue(ImageNormalSrcProperty); }
            set { SetValue(ImageNormalSrcProperty, value); }
        }

        public ImageSource ImageOverSrc
        {
            get { return (ImageSource)GetValue(ImageOverSrcProperty); }
            set { SetValue(ImageOverSrcProperty, value); }
        }
    }
}
