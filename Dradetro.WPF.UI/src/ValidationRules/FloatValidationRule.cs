/*
 * Validates text as a float within inclusive bounds. Every failure is caught in one place and
 * reported as ErrorMessage when it is set, otherwise as the caught exception's message.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Dradetro.WPF.UI.ValidationRules
{
    public class FloatValidationRule : ValidationRule
    {
        /// <summary>
        /// The defaults span the whole float range, so without bounds only empty or unparsable text
        /// fails.
        /// </summary>
        private float _min = float.MinValue, _max = float.MaxValue;
        private string _errorMessage;
        public float Min { get { return _min; } set { _min = value; } }
        public float Max { get { return _max; } set { _max = value; } }
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

        public FloatValidationRule() { }
        public FloatValidationRule(float min, float max)
        {
            _min = min;
            _max = max;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string str = ((string)value);
                if (str == string.Empty)
                    throw new Exception(Resource.ValueSet);
                // Parsing uses the current culture, not cultureInfo. Null text makes Parse throw,
                // and the catch turns that into a failure. With Min 0 and Max 10, "10" passes and
                // "-1" fails with Resource.ValueBigger.
                float val = float.Parse(str);
                if (val < _min)
                    throw new Exception(string.Format(Resource.ValueBigger, _min));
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
