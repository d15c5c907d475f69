/*
 * Dialog that writes a numbered name, built as prefix, number and suffix, into one field of every
 * record passed in. The two number boxes filter typed text through the digit and sign checks, and
 * OK parses both boxes before touching any record. The number advances by the increment per record
 * and can be zero-padded.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Interaction logic for FVRenameAllWindows.xaml
    /// </summary>
    public partial class FVRenameAllWindows
    {
        /// <summary>
        /// Records to rename, each cast to IFieldValues when OK runs.
        /// </summary>
        readonly IEnumerable _elements;
        readonly string _fieldName;
        /// <summary>
        /// Only its digit count is used, as the pad width for leading zeros.
        /// </summary>
        readonly int _numberElements;

        public FVRenameAllWindows(IEnumerable elements, string fieldName, int numberElements)
        {
            _elements = elements;
            _fieldName = fieldName;
            _numberElements = numberElements;

            InitializeComponent();

            txtInitialValue.PreviewTextInput += IntTextBoxPreviewTextInput;
            txtIncrement.PreviewTextInput += IntTextBoxPreviewTextInput;
        }

        /// <summary>
        /// Returns true for an empty string, since no character fails the check.
        /// </summary>
        bool AreAllCharsDigits(string str)
        {
            var value = true;

            for (int i = 0, iMax = str.Length; i < iMax; i++)
            {
                var ch = str[i];
                value &= Char.IsDigit(ch);
            }

            return value;
        }

        bool AreAllValidIntChars(string str)
        {
            // A lone sign is accepted so one can be typed before digits, but it can land anywhere,
            // so only the parse on OK checks the final text.
            if (str == NumberFormatInfo.CurrentInfo.NegativeSign || str == NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                return true;
            }

            return AreAllCharsDigits(str);
        }

        void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void BtnOkClick(object sender, RoutedEventArgs e)
        {
            string prefix = txtPrefix.Text;
            string sufix = txtSufix.Text;
            int initialValue;
            int increment;
            // If either box does not parse as an int, the dialog stays open with no records
            // changed and no message shown.
            if (!int.TryParse(txtInitialValue.Text, out initialValue) || !int.TryParse(txtIncrement.Text, out increment))
            {
                return;
            }
            bool useLeadingZeros = cbPaddingLeadingZeros.IsChecked == true;
            // Pad width, e.g. 120 elements give 3 digits, so value 5 becomes "005".
            int numberDigits = _numberElements.ToString().Length;

            foreach (IFieldValues elm in _elements)
            {
                string newName;
                if (useLeadingZeros)
                {
                    // The value starts at initialValue and then rises by increment per record,
                    // e.g. initial 5 and increment 1 give 5, 6, 7.
                    newName = prefix + String.Format("{0:D" + numberDigits + "}", initialValue) + sufix;
                }
                else
                {
                    newName = prefix + initialValue + sufix;
                }

                elm.Set(_fieldName, newName);
                initialValue += increment;
            }

            DialogResult = true;
            Close();
        }

        void IntTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidIntChars(e.Text);
        }
    }
}
