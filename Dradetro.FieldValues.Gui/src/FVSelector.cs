/*
 * Declares the handler signature for FVSelector routed events.
 */
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace Dradetro.FieldValues.Gui
{
    public delegate void FVSelectorRoutedEvent(object sender, FVSelectorRoutedEventArgs e);
}
