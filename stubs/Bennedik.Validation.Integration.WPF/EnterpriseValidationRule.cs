// Stand-in for the ErrorProvider integration's validation rule: a WPF ValidationRule that checks the
// bound property of a binding with the validator attributes of the validation block stand-in.
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Integration;

#if WPFA
namespace Bennedik.Validation.Integration.WPFa
#else
namespace Bennedik.Validation.Integration.WPF
#endif
{
    public class EnterpriseValidationRule : ValidationRule
    {
        public EnterpriseValidationRule()
            : base(ValidationStep.UpdatedValue, false)
        {
        }

        /// <summary>
        /// The value is the binding expression (the rule runs on the updated value); its source property
        /// is validated and the failures are given as one message text.
        /// </summary>
        public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResults results = ValidateSource((BindingExpression)value);
            return results.IsValid
                ? System.Windows.Controls.ValidationResult.ValidResult
                : new System.Windows.Controls.ValidationResult(false, FormatErrorMessage(results));
        }

        /// <summary>The failures of the property a binding writes to (none when the source is not resolved).</summary>
        internal static ValidationResults ValidateSource(BindingExpression expression)
        {
            if (expression.ResolvedSource != null && !string.IsNullOrEmpty(expression.ResolvedSourcePropertyName))
            {
                return PropertyValidation.Validate(expression.ResolvedSource, expression.ResolvedSourcePropertyName);
            }
            return new ValidationResults();
        }

        /// <summary>
        /// One message for each failing key (field): the first of its messages, which the validation
        /// block orders by the "N$" position of the message templates. The messages are joined by commas.
        /// </summary>
        public static string FormatErrorMessage(ValidationResults results)
        {
            List<string> keys = new List<string>();
            List<string> messages = new List<string>();
            foreach (Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult result in results)
            {
                if (!keys.Contains(result.Key))
                {
                    keys.Add(result.Key);
                    messages.Add(result.Message);
                }
            }
            return string.Join(",", messages.ToArray());
        }
    }
}
