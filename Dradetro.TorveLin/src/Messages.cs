/*
 * Shows an error message as a modal window over the given owner, passing the title, text, style
 * and icon through a shared helper that waits for the window to close.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Web;

namespace Dradetro.TorveLin
{
    public static class Messages {
        public static ImageSource Icon;
        public static Style Style;

        public static void ShowError(Window owner, string title, string message, Style style, ImageSource icon)
        {
            CreateMessageWindow(MessageType.Error, owner, title, message, style, icon);
        }
        
        static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, Style style, ImageSource icon)
        {
            MessageWindow window = new MessageWindow() { Title = title, Type = type, Message = message, Owner = owner, Style = style, Icon = icon };
            // ShowDialog blocks until the window closes, so Result is read only after the user has
            // dismissed it.
            window.ShowDialog();
            return window.Result;
        }
    }
}
