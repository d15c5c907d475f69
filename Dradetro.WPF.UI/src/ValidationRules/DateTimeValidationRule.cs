/*
 * Validates text as a date within optional bounds. Every failure is thrown as an exception and
 * caught in one place. That place reports ErrorMessage when it is set, and otherwise the
 * exception's message.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Dradetro.WPF.UI.ValidationRules
{
    public class DateTimeValidationRule : ValidationRule
    {
        /// <summary>
        /// A null bound means no limit on that side. The parameterless constructor leaves both
        /// bounds null.
        /// </summary>
        private DateTime? _min, _max;
        private string _errorMessage;
        public DateTime? Min { get { return _min; } set { _min = value; } }
        public DateTime? Max { get { return _max; } set { _max = value; } }
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }
        public DateTimeValidationRule()
        {
            _min = null;
            _max = null;
        }
        public DateTimeValidationRule(DateTime min, DateTime max)
        {
            _min = min;
            _max = max;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                // A null value fails with the framework's default null-reference message. Empty
                // text fails with Resource.ValueSet, and a non-string value fails at the cast.
                if (value == null)
                    throw new NullReferenceException();
                if ((string)value == string.Empty)
                    throw new Exception(Resource.ValueSet);
                // Parsing uses the current culture rather than cultureInfo. The bounds are
                // inclusive, so a date equal to Min or Max passes.
                DateTime val = DateTime.Parse((string)value);
                if (_min != null)
                    if (val < _min)
                        throw new Exception(string.Format(Resource.ValueBigger, _min));
                if (_max != null)
                    if (val > _max)
                        throw new Exception(string.Format(Resource.ValueSmaller, _max));
            }
            catch (Exception e)
            {
                if (_errorMessage == null)
                    return new ValidationResult(false, e.Message);
                return new ValidationResult(false, _errorMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
