// Stand-in for the Validation Application Block's self-validation attributes.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;

    /// <summary>Marks a class whose [SelfValidation] methods run when it is validated.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class HasSelfValidationAttribute : Attribute
    {
    }

    /// <summary>Marks a method void M(ValidationResults results) that adds the object's own failures.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class SelfValidationAttribute : Attribute
    {
    }
}
