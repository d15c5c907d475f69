// Stand-in for the Validation Application Block's RangeValidator attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The value must lie between the bounds (each inclusive, exclusive or ignored); negated: outside
    /// them. A null value always fails; text is compared as the number it holds.
    /// </summary>
    public sealed class RangeValidatorAttribute : ValueValidatorAttribute
    {
        private readonly IComparable _lowerBound;
        private readonly RangeBoundaryType _lowerBoundType;
        private readonly IComparable _upperBound;
        private readonly RangeBoundaryType _upperBoundType;

        public RangeValidatorAttribute(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType)
        {
            _lowerBound = lowerBound;
            _lowerBoundType = lowerBoundType;
            _upperBound = upperBound;
            _upperBoundType = upperBoundType;
        }

        /// <summary>Bounds given as invariant-culture strings of the bound type (e.g. typeof(Decimal), "-90.0").</summary>
        public RangeValidatorAttribute(Type boundsType, string lowerBound, RangeBoundaryType lowerBoundType, string upperBound, RangeBoundaryType upperBoundType)
        {
            _lowerBound = (IComparable)Convert.ChangeType(lowerBound, boundsType, CultureInfo.InvariantCulture);
            _lowerBoundType = lowerBoundType;
            _upperBound = (IComparable)Convert.ChangeType(upperBound, boundsType, CultureInfo.InvariantCulture);
            _upperBoundType = upperBoundType;
        }

        internal override string DefaultMessage
        {
            get { return "The value is out of range."; }
        }

        internal override bool IsValid(object value, object target)
        {
            if (value == null)
            {
                return false;
            }
            if (value is string)
            {
                // Text is read as a number of the bounds' type; text that is no such number is out of range.
                try
                {
                    value = Convert.ChangeType(value, _lowerBound.GetType(), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return Negated;
                }
                catch (OverflowException)
                {
                    return Negated;
                }
            }
            bool inRange = IsWithin(_lowerBound, _lowerBoundType, value, 1) && IsWithin(_upperBound, _upperBoundType, value, -1);
            return inRange != Negated;
        }

        /// <summary>sign 1: value must be above the bound; sign -1: below it.</summary>
        private static bool IsWithin(IComparable bound, RangeBoundaryType boundType, object value, int sign)
        {
            if (boundType == RangeBoundaryType.Ignore)
            {
                return true;
            }
            // The bound is brought to the value's type so that e.g. int bounds compare with a double.
            object typedBound = bound.GetType() == value.GetType() || !(value is IConvertible)
                ? bound
                : Convert.ChangeType(bound, value.GetType(), CultureInfo.InvariantCulture);
            int comparison = ((IComparable)value).CompareTo(typedBound) * sign;
            return boundType == RangeBoundaryType.Inclusive ? comparison >= 0 : comparison > 0;
        }
    }
}
