/*
 * A TextBox that holds a time as "hh:mm". OnPreviewTextInput filters typed characters through
 * AreAllValidHourChars and blocks input at five characters unless text is selected. OnTextInput
 * then overwrites selected characters itself, turns '.' into ':' and inserts the separator after
 * two hour digits. OnTextChanged compares each edit with the _lastValue snapshot and undoes
 * deletions that are not at the end. OnLostFocus pads a short entry out to five characters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dradetro.WPF.UI.Controls
{
    public partial class TimeTextBox : TextBox
    {
        public TimeTextBox()
        {
            // Records the starting text so the first OnTextChanged has a snapshot to compare
            // against.
            _lastValue = Text;
        }

        private string _hourFormat;
        public string HourFormat { get { return _hourFormat; } set { _hourFormat = value; } }
        /// <summary>
        /// Last accepted text. OnTextChanged restores it when an edit is refused.
        /// </summary>
        private string _lastValue;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Only partial entries of one to four characters are padded. Empty text and five or
            // more characters are left as they are.
            if (Text.Length < 5 && Text.Length > 0)
            {
                // Pads a one-digit hour first, so that Substring(0, 2) below yields the hour. For
                // example, "7:3" becomes "07:3", then "07:03". "7" becomes "07:00", and "12:"
                // becomes "12:00".
                if (Text.Length > 1 && Text[1] == ':')
                {
                    Text = "0" + Text;
                }
                string h = string.Empty;
                string m = string.Empty;
                if (Text.Length == 1)
                {
                    h = "0" + Text;
                }
                if (Text.Length > 1)
                {
                    h = Text.Substring(0, 2);
                }
                if (Text.Length > 3)
                {
                    m = Text.Substring(3);
                }
                if (m.Length == 1)
                {
                    Text = h + ":0" + m;
                }
                if (m.Length == 0)
                {
                    Text = h + ":00";
                }
            }
            base.OnLostFocus(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Only "hh:mm" is handled; an unset HourFormat is treated as "hh:mm". Any other
            // HourFormat makes every typed character throw.
            if (_hourFormat == null || _hourFormat == "hh:mm")
            {
                // With five or more characters, input is allowed only as an overwrite of selected
                // text.
                if (((TimeTextBox)e.OriginalSource).Text.Length > 4)
                {
                    if (((TimeTextBox)e.OriginalSource).SelectionLength == 1 && ((TimeTextBox)e.OriginalSource).SelectedText != ":")
                    {
                        // The caret position is saved so the caret can be put back after a
                        // one-character overwrite that is not the separator.
                        int position = ((TimeTextBox)e.OriginalSource).SelectionStart;
                        e.Handled = !AreAllValidHourChars(e.Text);
                        base.OnPreviewTextInput(e);
                        ((TimeTextBox)e.OriginalSource).SelectionStart = position;
                    }
                    else if (((TimeTextBox)e.OriginalSource).SelectionLength == 5)
                    {
                        e.Handled = !AreAllValidHourChars(e.Text);
                        base.OnPreviewTextInput(e);
                        ((TimeTextBox)e.OriginalSource).SelectionStart = e.Text.Length;
                    }
                    else
                    {
                        // Typing with no selection, or with a selection of another length, is
                        // refused at full length.
                        e.Handled = true;
                    }
                    return;
                }
                else
                {
                    // Below full length, digits are accepted, and one separator is accepted only
                    // while the text has none. The caret is then set to index 4.
                    e.Handled = !AreAllValidHourChars(e.Text);
                    base.OnPreviewTextInput(e);
                    ((TimeTextBox)e.OriginalSource).SelectionStart = 4;
                    return;
                }
            }
            else
            {
                throw new Exception();
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Only the first change in the event is examined.
            IList changes = (IList)e.Changes;
            // Removing the whole snapshot, such as a select-all replace, is accepted as the new
            // snapshot.
            if (((TextChange)changes[0]).RemovedLength == _lastValue.Length)
            {
                _lastValue = Text;
            }
            // Only removals at the last character are kept. For snapshot "12:34", a backspace at
            // offset 4 is allowed, but deleting '3' at offset 3 restores "12:34".
            if (((TextChange)changes[0]).RemovedLength != 0 && ((TextChange)changes[0]).Offset != _lastValue.Length - 1)
            {
                Text = _lastValue;
            }
            else
            {
                _lastValue = Text;
            }
            base.OnTextChanged(e);
        }
        
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // At full length, the override rewrites Text itself and skips base, so the framework
            // never inserts the character.
            if (((TimeTextBox)e.OriginalSource).Text.Length > 4)
            {
                // With four characters selected, the typed character replaces the whole text.
                if (((TimeTextBox)e.OriginalSource).SelectedText.Length == 4 && e.Text.Length == 1)
                {
                    Text = e.Text;
                    SelectionStart = 1;
                }
                else if (((TimeTextBox)e.OriginalSource).SelectedText.Length > 0 && e.Text.Length == 1)
                {
                    // Overwrites the single character at the caret. For example, with "12:34",
                    // position 1 and "5" typed, the result is "1" + "5" + ":34", which is "15:34",
                    // and the caret moves to 2. At position 4 the right part stays empty.
                    int position = ((TimeTextBox)e.OriginalSource).SelectionStart;
                    string leftPart = Text.Substring(0, position);
                    string rightPart = string.Empty;
                    if (position < 4)
                    {
                        rightPart = Text.Substring(position + 1);
                    }
                    Text = leftPart + e.Text + rightPart;
                    SelectionStart = position + 1;
                }
                return;
            }

            base.OnTextInput(e);

            // A typed '.' becomes ':' with the hour padded: "." gives "00:" and "7." gives "07:".
            // The caret moves to the end.
            if (Text.Contains("."))
            {
                Text = Text.Replace(".", ":");
                if (Text.Length == 1)
                {
                    Text = "00" + Text;
                }
                if (Text.Length == 2)
                {
                    Text = "0" + Text;
                }
                SelectionStart = Text.Length;
                return;
            }

            // Inserts the separator after two hour digits, e.g. "123" becomes "12:3", with the
            // caret at the end. A one-digit hour is padded: "7:3" becomes "07:3".
            if (((TimeTextBox)e.OriginalSource).Text.Length == 3)
            {
                string h = ((TimeTextBox)e.OriginalSource).Text.Substring(0, 2);
                string m = ((TimeTextBox)e.OriginalSource).Text.Substring(2);
                if (h[1] == ':')
                {
                    ((TimeTextBox)e.OriginalSource).Text = "0" + ((TimeTextBox)e.OriginalSource).Text;
                    ((TimeTextBox)e.OriginalSource).SelectionStart = 4;
                }
                else if (!m.Equals(":"))
                {
                    ((TimeTextBox)e.OriginalSource).Text = h + ":" + m;
                    ((TimeTextBox)e.OriginalSource).SelectionStart = 4;
                }
            }
        }

        /// <summary>
        /// Digits always pass. ':' and '.' pass only while Text has no ':', and any other character
        /// fails. An empty string passes.
        /// </summary>
        private bool AreAllValidHourChars(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                Char c = str[i];
                if (c.Equals(':') || c.Equals('.'))
                {
                    if (this.Text.Contains(':'))
                    {
                        return false;
                    }
                }
                else if (!Char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
