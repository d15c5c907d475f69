/*
 * Code-behind for a test user control that offsets one element on its canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Dradetro.GraphicElements.Controls
{
    public partial class UserControlTest : UserControl
    {
        public UserControlTest()
        {
            // Required to initialize variables
            InitializeComponent();

            // Must follow InitializeComponent, which creates tb1.
            tb1.SetValue(Canvas.TopProperty, 20.0);
        }
    }
}
