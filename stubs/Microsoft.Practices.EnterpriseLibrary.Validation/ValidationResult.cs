// Stand-in for the Validation Application Block's ValidationResult: one failure of a rule on a target.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    /// <summary>
    /// One validation failure: the message (a resource key in this program), the object that failed,
    /// and the key (the property name) it failed on.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, ValidatorAttribute validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
        }

        public string Message { get; private set; }

        public object Target { get; private set; }

        public string Key { get; private set; }

        public string Tag { get; private set; }

        public ValidatorAttribute Validator { get; private set; }
    }
}
