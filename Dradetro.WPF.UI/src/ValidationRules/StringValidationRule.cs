using System;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.ValidationRules
{
    /// <summary>
    /// An implemention of the ValidationRule abstract class that tests the length of a string.
    /// </summary>
    public class StringValidationRule : ValidationRule
    {
        /// <summary>
        /// The -1 initial values are always replaced by both constructors.
        /// </summary>
        private int _minimumLength = -1;
        private int _maximumLength = -1;
        private string _errorMessage;

        /// <summary>
        /// Property that specifies the minimum length a string can have.
        /// </summary>
        public int MinimumLength { get { return this._minimumLength; } set { this._minimumLength = value; } }

        /// <summary>
        /// Property that specifies the maximum length a string can have.
        /// </summary>
        public int MaximumLength { get { return this._maximumLength; } set { this._maximumLength = value; } }

        /// <summary>
        /// Sets the error message you want to receive to a customized one. 
        /// </summary>
        public string ErrorMessage { get { return this._errorMessage; } set { this._errorMessage = value; } }

        #region Construction

        /// <summary>
        /// Initializes a new instance of the StringValidationRule class.
        /// Will not do a validation because of the unset lengths.
        /// </summary>
        public StringValidationRule()
        {
            // The widest bounds let every length pass: no length is below int.MinValue, and the
            // upper check only runs when MaximumLength is above zero.
            this._minimumLength = int.MinValue;
            this._maximumLength = int.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the StringValidationRule class.
        /// Accepts the filled in length properties as parameters.
        /// </summary>
        /// <param name="minimumLength">Minimum length a string can have.</param>
        /// <param name="maximumLength">Maximum length a string can have.</param>
        public StringValidationRule(int minimumLength, int maximumLength)
        {
            this._minimumLength = minimumLength;
            this._maximumLength = maximumLength;
        }

        #endregion Construction

        #region ValidationRule Members

        /// <summary>
        /// Test if the length of a specific string is valid.
        /// </summary>
        /// <param name="value">The value to test against.</param>
        /// <param name="cultureInfo">Culture-specific information.</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null value makes ToString throw, so callers must not pass null.
            string testValue = value.ToString();

            // A maximum of zero or less turns off the upper check, so (3, 0) means at least 3
            // characters with no upper limit. The default message shows both limits, even when one
            // of them is not in force.
            if (testValue.Length < this.MinimumLength || this.MaximumLength > 0 && testValue.Length > this.MaximumLength)
                return new ValidationResult(false, this._errorMessage != null ? this._errorMessage : String.Format(Resource.TextMoreAndLess, this._minimumLength, this._maximumLength));
            else
                return new ValidationResult(true, null);
        }

        #endregion
    }
}
