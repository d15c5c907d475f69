/*
 * Validates text that IntTimeConverter turns into an integer and checks the result against
 * inclusive Min and Max. The converter parameter string is passed unchanged to ConvertTimeToInt.
 * Failures are caught in one place and reported as ErrorMessage when it is set, otherwise as the
 * exception message.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Dradetro.WPF.UI.Converters;

namespace Dradetro.WPF.UI.ValidationRules
{
    public class IntTimeValidationRule : ValidationRule
    {
        private string _converterParameter, _errorMessage;
        private int _max, _min;

        public int Min { get { return _min; } set { _min = value; } }
        public int Max { get { return _max; } set { _max = value; } }
        public string ConverterParameter { get { return _converterParameter; } set { _converterParameter = value; } }
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

        public IntTimeValidationRule(string parameter) : this() { _converterParameter = parameter; }
        /// <summary>
        /// Without bounds the range is the whole int range, and the converter parameter is empty.
        /// </summary>
        public IntTimeValidationRule() { _converterParameter = string.Empty; _min = int.MinValue; _max = int.MaxValue; }
        public IntTimeValidationRule(int min, int max) : this() { _converterParameter = string.Empty; _min = min; _max = max; }
        /// <summary>
        /// This overload sets every field itself rather than chaining to the parameterless
        /// constructor.
        /// </summary>
        public IntTimeValidationRule(int min, int max, string parameter)
        {
            _converterParameter = parameter;
            _min = min;
            _max = max;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                IntTimeConverter conveter = new IntTimeConverter();
                int? convertedValue = conveter.ConvertTimeToInt((string)value, _converterParameter);
                // A result of -1 counts as unconvertible and is rejected before the range checks,
                // so -1 fails even when it lies between Min and Max. A null result passes every
                // check and validates as true.
                if (convertedValue == -1 && convertedValue != null)
                    throw new Exception(Resource.CannotConvert);
                if (convertedValue < _min && convertedValue != null)
                    throw new Exception(string.Format(Resource.ValueBigger, _min));
                if (convertedValue > _max && convertedValue != null)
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
