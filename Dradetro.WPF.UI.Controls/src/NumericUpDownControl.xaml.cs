/*
 * Numeric up/down editor built from a label, a NumericTextBox and up and down buttons. The text
 * box holds the value as text with a dot as the decimal point, and Value parses that text into a
 * double. The buttons and the Up and Down arrow keys all call IncrementValue, which changes the
 * last decimal digit, or the integer when there is no point. It works on the digits as strings and
 * writes the result straight back into the text box. MinValue clamps some steps downward, and
 * _maxLenght resets overlong results to "0".
 */
namespace Dradetro.WPF.UI.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    public partial class NumericUpDownControl : UserControl
    {
        /// <summary>
        /// Lower bound used by IncrementValue, and the comparison target of the validator on Value.
        /// </summary>
        private double _minValue = 0;
        /// <summary>
        /// Length limit checked after stepping; the text box's own MaxLength is only changed when
        /// MaxLenght is set.
        /// </summary>
        private int _maxLenght = 9;

        public NumericUpDownControl()
        {
            InitializeComponent();

            // The text starts as "0", so Value is 0 rather than null before anything is typed.
            this.txtValue.Text = "0";
        }

        public double MinValue
        {
            get { return _minValue; }
            set
            {
                this._minValue = value;
                // Setting MinValue also overwrites the displayed value with that minimum.
                this.Value = value;
            }
        }

        public int MaxLenght
        {
            set
            {
                this.txtValue.MaxLength = value;
                // Both limits are updated together, so typed input and stepped results use the
                // same length.
                _maxLenght = value;
            }
        }

        public Brush LabelForeground
        {
            set
            {
                this.lblField.Foreground = value;
            }
        }

        public string LabelText
        {
            get
            {
                return this.lblField.Content.ToString();
            }
            set
            {
                this.lblField.Content = value;
            }
        }

        public double LabelWidth
        {
            get
            {
                // The width is estimated at 7 units per character of the label text, not read from
                // the label; for example, a 6-character label gives 42.
                return this.lblField.Content.ToString().Length * 7;
            }
            set
            {
                this.lblField.Width = value;
            }
        }

        /// <summary>
        /// The Enterprise Library validator compares Value with MinValue using
        /// greater-than-or-equal when validation is run on this object.
        /// </summary>
        [PropertyComparisonValidator("MinValue", ComparisonOperator.GreaterThanEqual, MessageTemplate = "0$Domain_Options_MinValueError")]
        public double? Value
        {
            // Empty text reads as null. Other text is parsed with a dot or comma as the decimal point.
            get
            {
                if (!string.IsNullOrEmpty(this.txtValue.Text))
                    return Convert.ToDouble(this.txtValue.Text.Replace(",", "."), CultureInfo.InvariantCulture);
                else
                    return null;
            }
            set
            {
                // A null value gives an empty text, which the getter reads back as null; the
                // conversion uses the current culture, which the getter tolerates by accepting a
                // comma.
                this.txtValue.Text = value.ToString();
            }
        }

        public NumericTextBox TextValue
        {
            get { return this.txtValue; }
        }

        public bool IsDecimal
        {
            set
            {
                this.txtValue.IsDecimal = value;
            }
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            this.IncrementValue(1);
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            this.IncrementValue(-1);
        }

        /// <summary>
        /// The step value is +1 or -1. It is added to the last digit of the decimal part, or to the
        /// whole number when there is no point.
        /// </summary>
        private void IncrementValue(int value)
        {
            double actualValue;

            string txt = this.txtValue.Text;

            // An empty box steps as if it held 0.
            if (txt == string.Empty)
                txt = "0";

            if (txt.Contains("E"))
            {
                // Everything from the exponent on is dropped, so for example "1.5E+20" is stepped
                // as "1.5".
                txt = txt.Substring(0, txt.IndexOf("E"));
            }

            if (txt.Contains(".")) // Se for decimal
            {
                int indexVirgula = txt.IndexOf(".");

                // A trailing point, as in "12.", is dropped and the integer is stepped, giving
                // "13"; this return also skips the length check at the end.
                if (indexVirgula == txt.Length - 1) // Esse caso ocorre após a exclusão de todos os algarismos da parte decimal
                {
                    txt = txt.Substring(0, txt.Length - 1);
                    actualValue = Convert.ToDouble(txt);
                    actualValue = actualValue + value;
                    this.txtValue.Text = actualValue.ToString().Replace(",", ".");

                    return;
                }

                int parteInteira = Convert.ToInt32(txt.Substring(0, indexVirgula));
                string parteDecimal = txt.Substring(indexVirgula + 1);

                // Keeping at most nine decimal digits keeps the Convert.ToInt32 below within Int32
                // range, since 999999999 fits.
                if (parteDecimal.Length > 9)
                    parteDecimal = parteDecimal.Substring(0, 9);

                int parteDecimalInt = Convert.ToInt32(parteDecimal);
                
                // The body runs only for the first digit that is not 9 and always returns, so this
                // loop acts as a test for any digit other than 9.
                foreach (char c in parteDecimal) // Verifica se há algarismo 9 na parte decimal
                {
                    if (c == '9')
                        continue;

                    // Em caso de não haver nenhum 9, a execução continua...
                    
                    string newValue;

                    if (parteDecimalInt == 0) // Esse trecho detecta se o trecho decimal é composto apenas por 0
                    {
                        if (value > 0) // Caso esteja incrementando a parte decimal
                        {
                            string inicioThen = string.Empty;
                            for (int i = 0; i < parteDecimal.Length - 1; i++) // Adiciona os 0s do início
                            {
                                inicioThen = inicioThen + "0";
                            }
                            // For example, "3.00" stepped up gives "3.01": one zero less than the
                            // width, then a 1.
                            inicioThen = inicioThen + "1";

                            newValue = string.Format("{0},{1}", parteInteira, inicioThen);
                        }
                        else // Caso esteja decrementando a parte decimal
                        {
                            string inicioElse = string.Empty;
                            for (int i = 0; i < parteDecimal.Length; i++) // Adiciona os 9s no início
                            {
                                inicioElse = inicioElse + "9";
                            }
                            parteInteira = parteInteira - 1;
                            // For example, "3.00" stepped down gives "2.99", borrowing one from
                            // the integer part.
                            newValue = string.Format("{0},{1}", parteInteira, inicioElse);

                            if (parteInteira < this._minValue)
                            {
                                // If the borrow goes below the minimum, as with "0.00" and minimum
                                // 0, the result is the minimum with zero decimals, "0.00".
                                newValue = string.Format("{0},{1}", this._minValue, parteDecimalInt.ToString("D" + parteDecimal.Length));
                            }
                        }
                    }
                    else // Caso a parte decimal seja composta por outros algarismos além do 0
                    {
                        parteDecimalInt = parteDecimalInt + value;
                        // Formatting with D and the original width keeps leading zeros, so "3.10"
                        // stepped down gives "3.09".
                        newValue = string.Format("{0},{1}", parteInteira, parteDecimalInt.ToString("D" + parteDecimal.Length));
                    }

                    this.txtValue.Text = newValue.Replace(",", ".");

                    return;
                }

                // O trecho abaixo é executado quando todos os algarismos são 9

                if (value > 0) // Caso esteja incrementando o algarismo
                {
                    // Descobre o número de algarimos
                    string parteDecimalWithAllAlgarismos = parteDecimalInt.ToString();
                    string zeros = string.Empty;

                    for (int i = 0; i < parteDecimalWithAllAlgarismos.Length; i++) // Insere a parte decimal com todos algarismos igual a 0
                    {
                        zeros = zeros + "0";
                    }

                    // All nines carry into the integer part, so "3.99" stepped up gives "4.00".
                    this.txtValue.Text = string.Format("{0},{1}", ++parteInteira, zeros).Replace(",", ".");
                }
                else // Caso esteja decrementando o algarismo
                {
                    parteDecimalInt = parteDecimalInt + value;
                    // Decrementing all nines cannot borrow, so "3.99" stepped down simply gives
                    // "3.98".
                    this.txtValue.Text = string.Format("{0},{1}", parteInteira, parteDecimalInt.ToString("D" + parteDecimal.Length)).Replace(",", ".");
                }
            }
            else // Se for inteira
            {
                actualValue = Convert.ToDouble(txt);
                actualValue = actualValue + value;

                // Whole numbers are clamped to the minimum, so "0" stepped down with minimum 0
                // stays "0".
                if (actualValue < this._minValue)
                    actualValue = this._minValue;

                this.txtValue.Text = actualValue.ToString().Replace(",", ".");
            }

            // Only the integer branch and the all-nines branch reach this check, because the other
            // decimal cases return earlier.
            if (this.txtValue.Text.Length > _maxLenght)
                this.txtValue.Text = "0";
        }

        private void NumericTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled is not set, so after stepping, the arrow key also reaches the text box.
            switch (e.Key)
            {
                case Key.Down:
                    this.IncrementValue(-1);
                    break;
                case Key.Up:
                    this.IncrementValue(1);
                    break;
                case Key.Right:
                    break;
            }
        }
    }
}
