/*
 * A user control that keeps a summary Text for its items, recomputed by SetText whenever
 * ItemsSource or DefaultText changes or a checkbox is clicked. For a sequence of
 * ComboWithCheckboxItem, the titles of the selected items are joined with commas. Any other
 * non-null source shows its ToString, and an empty result falls back to DefaultText. Checkbox
 * clicks also raise OnSelectionChanged once the text has been refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.Controls
{
    public partial class ComboWithCheckboxes : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ComboWithCheckboxes), new UIPropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboWithCheckboxes)d).SetText();
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty, OnItemsSourceChanged));

        public delegate void SelectionChangedDelegate(object sender, RoutedEventArgs e);

        /// <summary>
        /// Assignments through this wrapper, a binding or a direct SetValue all refresh Text.
        /// </summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set 
            {
                SetValue(ItemsSourceProperty, value);
                // WPF skips the change callback when the same value is set again, so this call
                // still refreshes Text when the same collection is reassigned after its items
                // changed.
                this.SetText();
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }


        public ComboWithCheckboxes()
        {
            this.InitializeComponent();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Text is refreshed before the event is raised, so handlers read the updated summary.
            this.SetText();
            if (this.OnSelectionChanged != null)
                this.OnSelectionChanged(sender, e);
        }

        public event SelectionChangedDelegate OnSelectionChanged;

        private void SetText()
        {
            if (this.ItemsSource == null)
            {
                this.Text = this.DefaultText;
            }
            else if (this.ItemsSource is IEnumerable<ComboWithCheckboxItem>)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var d in (IEnumerable<ComboWithCheckboxItem>)this.ItemsSource)
                {
                    if (d.IsSelected)
                    {
                        sb.Append(d.Title); sb.Append(',');
                    }
                }

                // For example, selected items titled Red and Blue build "Red,Blue,", which trims
                // to "Red,Blue"; every trailing comma is removed.
                this.Text = sb.ToString().TrimEnd(new char[] { ',' });
            }
            else
                this.Text = this.ItemsSource.ToString();

            // This also covers a list with nothing selected and a ToString that returns an empty
            // string.
            if (string.IsNullOrEmpty(this.Text))
                this.Text = this.DefaultText;
        }
    }
}
