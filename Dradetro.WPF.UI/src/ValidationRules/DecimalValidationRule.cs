using System;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.ValidationRules
{
    /// <summary>
    /// An implemention of the ValidationRule abstract class that tests a numeric decimal.
    /// </summary>
    public class DecimalValidationRule : ValidationRule
    {
        private decimal _min;
        private decimal _max;
        private string _errorMessage;

        /// <summary>
        /// Property that specifies the minimum value the nummber can have.
        /// </summary>
        public decimal Min { get { return this._min; } set { this._min = value; } }

        /// <summary>
        /// Property that specifies the maximum value the nummber can have.
        /// </summary>
        public decimal Max { get { return this._max; } set { this._max = value; } }

        /// <summary>
        /// Sets the error message you want to receive to a customized one. 
        /// </summary>
        public string ErrorMessage { get { return this._errorMessage; } set { this._errorMessage = value; } }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the DecimalValidationRule class.
        /// Will not do a validation because of the unset numeric values.
        /// </summary>
        public DecimalValidationRule()
        {
            // With the full decimal range, any value that parses passes; empty, null or badly
            // formatted input still fails.
            this._min = decimal.MinValue;
            this._max = decimal.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the DecimalValidationRule class.
        /// Accepts the filled in decimals as parameters.
        /// </summary>
        /// <param name="min">Minimum value the decimal can have.</param>
        /// <param name="max">Maximum value the decimal can have.</param>
        public DecimalValidationRule(decimal min, decimal max)
        {
            this._min = min;
            this._max = max;
        }

        #endregion Construction

        #region ValidationRule Members

        /// <summary>
        /// Test if a certain decimal is valid.
        /// </summary>
        /// <param name="value">The value to test against.</param>
        /// <param name="cultureInfo">Culture-specific information.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                if (value == null)
                    throw new NullReferenceException();

                // A boxed nullable decimal is never a string, so the type check is always true
                // here. An empty string therefore always fails with the ValueSet message.
                if ((string)value == String.Empty && value.GetType() != typeof(decimal?))
                    throw new Exception(Resource.ValueSet);

                // Parsing always uses the invariant culture, so the decimal separator is always
                // '.', whatever the culture argument is. "1,5" is read with ',' as a group
                // separator and gives 15.
                decimal testValue = decimal.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);

                if (testValue < this._min)
                    throw new Exception(String.Format(Resource.ValueBigger, this._min));

                if (testValue > this._max)
                    throw new Exception(String.Format(Resource.ValueSmaller, this._max));
            }
            catch (Exception ex)
            {
                // A custom ErrorMessage takes priority over every failure reason.
                return new ValidationResult(false, this._errorMessage != null ? this._errorMessage : ex.Message);
            }

            return new ValidationResult(true, null);
        }

        #endregion
    }
}
