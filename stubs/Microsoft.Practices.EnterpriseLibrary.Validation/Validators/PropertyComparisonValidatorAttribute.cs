// Stand-in for the Validation Application Block's PropertyComparisonValidator attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;
    using System.Collections;
    using System.Globalization;

    /// <summary>
    /// The value is compared with another property of the same object (negated: the comparison must
    /// not hold). Null sorts before any value.
    /// </summary>
    public sealed class PropertyComparisonValidatorAttribute : ValueValidatorAttribute
    {
        private readonly string _propertyToCompare;
        private readonly ComparisonOperator _comparisonOperator;

        public PropertyComparisonValidatorAttribute(string propertyToCompare, ComparisonOperator comparisonOperator)
        {
            _propertyToCompare = propertyToCompare;
            _comparisonOperator = comparisonOperator;
        }

        internal override string DefaultMessage
        {
            get { return "The value does not compare as required with " + _propertyToCompare + "."; }
        }

        internal override bool IsValid(object value, object target)
        {
            // A property name missing from the target's type makes GetProperty give null, so this
            // stub throws NullReferenceException here; the library's validator instead reports a
            // failure saying the value could not be read.
            object other = target.GetType().GetProperty(_propertyToCompare).GetValue(target, null);
            if (value != null && other != null && value.GetType() != other.GetType() && other is IConvertible)
            {
                other = Convert.ChangeType(other, value.GetType(), CultureInfo.InvariantCulture);
            }
            int comparison = Comparer.Default.Compare(value, other);
            bool holds;
            switch (_comparisonOperator)
            {
                case ComparisonOperator.Equal: holds = comparison == 0; break;
                case ComparisonOperator.NotEqual: holds = comparison != 0; break;
                case ComparisonOperator.GreaterThan: holds = comparison > 0; break;
                case ComparisonOperator.GreaterThanEqual: holds = comparison >= 0; break;
                case ComparisonOperator.LessThan: holds = comparison < 0; break;
                default: holds = comparison <= 0; break;
            }
            return holds != Negated;
        }
    }
}
