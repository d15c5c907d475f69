// Stand-in for the Validation Application Block's policy-injection namespace: the exception that
// reports an argument failing its validators, carrying the failures.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.PolicyInjection
{
    using System;

    public class ArgumentValidationException : ArgumentException
    {
        public ArgumentValidationException(ValidationResults validationResults, string paramName)
            : base("The argument failed validation.", paramName)
        {
            ValidationResults = validationResults;
        }

        public ValidationResults ValidationResults { get; private set; }
    }
}
