// Stand-in for the Validation Application Block's validator enumerations.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>How a range bound is applied.</summary>
    public enum RangeBoundaryType
    {
        Ignore,
        Inclusive,
        Exclusive
    }

    /// <summary>How the validators of a [ValidatorComposition] property are joined.</summary>
    public enum CompositionType
    {
        And,
        Or
    }

    /// <summary>How a property is compared with another property of the same object.</summary>
    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual
    }

    /// <summary>Whether a string must hold any or all of the characters of a set.</summary>
    public enum ContainsCharacters
    {
        Any,
        All
    }
}
