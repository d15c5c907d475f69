/*
 * Dialog window around a selector control named selector: its four properties pass straight
 * through to that control, and the OK and Cancel buttons set DialogResult before closing. A caller
 * sets the properties, calls ShowDialog, and on true reads CurrentElements back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Lógica de interacción para FVHorizontalSelectorWindow.xaml
    /// </summary>
    public partial class FVHorizontalSelectorWindow: Window
    {

        public FVHorizontalSelectorWindow()
        {
            InitializeComponent();
        }

        public EntityType EntityType
        {
            get { return selector.EntityType; }
            set { selector.EntityType = value; }
        }

        public bool IsList
        {
            get { return selector.IsList; }
            set { selector.IsList = value; }
        }

        /// <summary>
        /// Reads go to the selector, so after the dialog closes these return whatever the selector
        /// reports, not the value originally assigned.
        /// </summary>
        public IEnumerable AvailableElements
        {
            get { return selector.AvailableElements; }
            set { selector.AvailableElements = value; }
        }

        public IEnumerable CurrentElements
        {
            get { return selector.CurrentElements; }
            set { selector.CurrentElements = value; }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult becomes the return value of ShowDialog; in WPF setting it is only
            // allowed on a window shown with ShowDialog.
            this.DialogResult = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

    }
}
