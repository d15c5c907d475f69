// Stand-in for the Validation Application Block's ValidatorComposition attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// Joins the other validator attributes of the property with And/Or; one failure (with this
    /// attribute's message) is reported when the composition fails.
    /// </summary>
    public sealed class ValidatorCompositionAttribute : ValidatorAttribute
    {
        public ValidatorCompositionAttribute(CompositionType compositionType)
        {
            CompositionType = compositionType;
        }

        public CompositionType CompositionType { get; private set; }

        internal override string DefaultMessage
        {
            get { return "The value failed the composed validation."; }
        }

        /// <summary>The composition itself is evaluated by Validation, from its parts.</summary>
        internal override bool IsValid(object value, object target)
        {
            return true;
        }
    }
}
