// Stand-in for the Validation Application Block's NotNullValidator attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>The value must not be null (negated: must be null).</summary>
    public sealed class NotNullValidatorAttribute : ValueValidatorAttribute
    {
        internal override string DefaultMessage
        {
            get { return Negated ? "The value must be null." : "The value must not be null."; }
        }

        internal override bool IsValid(object value, object target)
        {
            return (value != null) != Negated;
        }
    }
}
