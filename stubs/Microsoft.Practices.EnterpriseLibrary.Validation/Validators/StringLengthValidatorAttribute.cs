// Stand-in for the Validation Application Block's StringLengthValidator attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// The string's length must lie between the bounds, both inclusive (negated: outside them).
    /// A null value always fails.
    /// </summary>
    public sealed class StringLengthValidatorAttribute : ValueValidatorAttribute
    {
        private readonly int _lowerBound;
        private readonly int _upperBound;

        public StringLengthValidatorAttribute(int lowerBound, int upperBound)
        {
            _lowerBound = lowerBound;
            _upperBound = upperBound;
        }

        internal override string DefaultMessage
        {
            get { return "The text length is out of range."; }
        }

        internal override bool IsValid(object value, object target)
        {
            string text = value as string;
            if (text == null)
            {
                return false;
            }
            bool inRange = text.Length >= _lowerBound && text.Length <= _upperBound;
            return inRange != Negated;
        }
    }
}
