using System;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.ValidationRules
{
    /// <summary>
    /// An implemention of the ValidationRule abstract class that tests a numeric double.
    /// </summary>
    public class DoubleValidationRule : ValidationRule
    {
        private double _min;
        private double _max;
        private string _errorMessage;

        /// <summary>
        /// Property that specifies the minimum value the nummber can have.
        /// </summary>
        public double Min { get { return this._min; } set { this._min = value; } }

        /// <summary>
        /// Property that specifies the maximum value the nummber can have.
        /// </summary>
        public double Max { get { return this._max; } set { this._max = value; } }

        /// <summary>
        /// Sets the error message you want to receive to a customized one. 
        /// </summary>
        public string ErrorMessage { get { return this._errorMessage; } set { this._errorMessage = value; } }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the DoubleValidationRule class.
        /// Will not do a validation because of the unset numeric values.
        /// </summary>
        public DoubleValidationRule()
        {
            // With the full double range, every finite value that parses passes; empty input still
            // fails.
            this._min = double.MinValue;
            this._max = double.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the DoubleValidationRule class.
        /// Accepts the filled in doubles as parameters.
        /// </summary>
        /// <param name="min">Minimum value the double can have.</param>
        /// <param name="max">Maximum value the double can have.</param>
        public DoubleValidationRule(double min, double max)
        {
            this._min = min;
            this._max = max;
        }

        #endregion Construction

        #region ValidationRule Members

        /// <summary>
        /// Test if a certain double is valid.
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

                // A boxed nullable double is never a string, so an empty string always fails with
                // the ValueSet message.
                if ((string)value == String.Empty && value.GetType() != typeof(double?))
                    throw new Exception(Resource.ValueSet);

                // The invariant culture fixes '.' as the decimal separator, so "1,5" gives 15
                // rather than 1.5.
                double testValue = double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);

                if (testValue < this._min)
                    throw new Exception(String.Format(Resource.ValueBigger, this._min));

                if (testValue > this._max)
                    throw new Exception(String.Format(Resource.ValueSmaller, this._max));
            }
            catch (Exception ex)
            {
                // A custom ErrorMessage hides the specific reason, which is the same behaviour as
                // the int and decimal rules.
                return this._errorMessage == null ? new ValidationResult(false, ex.Message) : new ValidationResult(false, this._errorMessage);
            }

            return new ValidationResult(true, null);
        }

        #endregion
    }
}
