/*
 * Filters typed characters so the box accepts only digits and, when IsDecimal is set, one decimal
 * point and a single sign. OnPreviewTextInput asks AreAllValidNumericChars whether each input
 * string may be inserted, and refuses it by marking the event handled. After the text is inserted,
 * OnTextInput turns any comma into a dot, so the text always uses a dot as its decimal point.
 */
namespace Dradetro.WPF.UI.Controls
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    /*****************************************************************************/
    /// <summary>
    /// TextBox especial, somente leitura de números
    /// </summary>
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Set to true by the constructor; when false, only digits pass the check.
        /// </summary>
        public bool IsDecimal { get; set; }

        /***************************************************************************/
        /// <summary>
        /// Construtor padrão sem parâmetro
        /// </summary>
        public NumericTextBox()
        {
            IsDecimal = true;

            this.LostFocus += new RoutedEventHandler(NumericTextBox_LostFocus);
        }

        /***************************************************************************/
        private void NumericTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only writes the current text to the trace listeners; the value is not changed on
            // focus loss.
            Trace.WriteLine("NumericTextBox_LostFocus: " + Text);
        }

        /***************************************************************************/
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Marking the preview event handled stops the input from being inserted at all.
            e.Handled = !AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        /***************************************************************************/
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);

            // A typed comma passes validation as a dot and is replaced here; the caret is then
            // moved to the end, wherever the comma was typed.
            if (Text.Contains(","))
            {
                Text = Text.Replace(",", ".");
                SelectionStart = Text.Length;
            }
        }

        /***************************************************************************/
        private bool AreAllValidNumericChars(string str)
        {
            bool ret = true;

            // Mapping a comma to a dot makes both keys act as the decimal point in the checks
            // below.
            if (str == ",")
            {
                str = ".";
            }

            // Since | binds tighter than &&, this reads as IsDecimal and any one of the culture's
            // sign, infinity or separator strings.
            if (IsDecimal
                && str == NumberFormatInfo.CurrentInfo.NegativeSign 
                | str == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol 
                | str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator 
                | str == NumberFormatInfo.CurrentInfo.NumberGroupSeparator 
                | str == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol 
                | str == NumberFormatInfo.CurrentInfo.PositiveSign)
            {
                // A second decimal point is refused, and so is a second sign of either kind; the
                // caret position is not checked.
                if (str == "." && this.Text.Contains("."))
                    return false;

                if (str == "-")
                {
                    if (this.Text.Contains("-") || this.Text.Contains("+"))
                        return false;
                }

                if (str == "+")
                {
                    if (this.Text.Contains("+") || this.Text.Contains("-"))
                        return false;
                }

                return true;
            }

            // Multi-character input such as a paste passes only if every character is a digit; an
            // empty string leaves ret true.
            for (int i = str.Length, n = 0; n < i; n++)
            {
                char cAux = str[n];

                ret &= Char.IsDigit(cAux);
            }

            return ret;
        }
    }
}
