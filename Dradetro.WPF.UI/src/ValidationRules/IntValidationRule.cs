using System;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.ValidationRules
{
    /// <summary>
    /// An implemention of the ValidationRule abstract class that tests a numeric int.
    /// </summary>
    public class IntValidationRule : ValidationRule
    {
        private int _min;
        private int _max;
        private string _errorMessage;

        /// <summary>
        /// Property that specifies the minimum value the nummber can have.
        /// </summary>
        public int Min { get { return this._min; } set { this._min = value; } }

        /// <summary>
        /// Property that specifies the maximum value the nummber can have.
        /// </summary>
        public int Max { get { return this._max; } set { this._max = value; } }

        /// <summary>
        /// Sets the error message you want to receive to a customized one. 
        /// </summary>
        public string ErrorMessage { get { return this._errorMessage; } set { this._errorMessage = value; } }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the IntValidationRule class.
        /// Will not do a validation because of the unset numeric values.
        /// </summary>
        public IntValidationRule()
        {
            // The full int range accepts any number that parses, but an empty string still fails.
            this._min = int.MinValue;
            this._max = int.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the IntValidationRule class.
        /// Accepts the filled in int as parameters.
        /// </summary>
        /// <param name="min">Minimum value the int can have.</param>
        /// <param name="max">Maximum value the int can have.</param>
        public IntValidationRule(int min, int max)
        {
            this._min = min;
            this._max = max;
        }

        #endregion Construction

        #region ValidationRule Members

        /// <summary>
        /// Test if a certain int is valid.
        /// </summary>
        /// <param name="value">The value to test against.</param>
        /// <param name="cultureInfo">Culture-specific information.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                // Null is turned into an exception so that it is reported through the shared catch
                // below. In that case the message is the runtime's default text for that
                // exception, not a resource string.
                if (value == null)
                    throw new NullReferenceException();

                // The value is cast to string, so a boxed int or any other non-string type fails
                // with an invalid-cast message.
                if ((string)value == String.Empty)
                    throw new Exception(Resource.ValueSet);

                // Parsing uses the current thread culture rather than the culture argument.
                // Overflow and format errors land in the catch, and their runtime messages are
                // shown.
                int testValue = int.Parse((string)value);

                if (testValue < this._min)
                    throw new Exception(String.Format(Resource.ValueBigger, this._min));

                if (testValue > this._max)
                    throw new Exception(String.Format(Resource.ValueSmaller, this._max));
            }
            catch (Exception ex)
            {
                // A custom ErrorMessage replaces every failure text, including parse errors and
                // empty input.
                return new ValidationResult(false, this._errorMessage != null? this._errorMessage : ex.Message);
            }

            return new ValidationResult(true, null);
        }

        #endregion
    }
}
