// Stand-in for the Validation Application Block's Validation facade: runs the validator attributes
// put on an object's properties and its [SelfValidation] methods, and gathers the failures.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    public static class Validation
    {
        /// <summary>
        /// Validates the target with the rules declared on its runtime type: every public property's
        /// validator attributes, then, when the type has [HasSelfValidation], its [SelfValidation] methods.
        /// </summary>
        public static ValidationResults Validate<T>(T target)
        {
            ValidationResults results = new ValidationResults();
            Type type = target.GetType();

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ValidateProperty(target, property, results);
            }

            if (Attribute.IsDefined(type, typeof(HasSelfValidationAttribute), true))
            {
                object[] arguments = new object[] { results };
                for (Type current = type; current != null; current = current.BaseType)
                {
                    foreach (MethodInfo method in current.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        if (Attribute.IsDefined(method, typeof(SelfValidationAttribute))
                            && parameters.Length == 1 && parameters[0].ParameterType == typeof(ValidationResults))
                        {
                            method.Invoke(target, arguments);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Runs the validator attributes of one property. Without [ValidatorComposition] every failing
        /// validator adds its own result, in the order given by the leading "N$" of the message templates;
        /// with it, the validators are joined with And/Or and one result is added when the whole fails.
        /// </summary>
        internal static void ValidateProperty(object target, PropertyInfo property, ValidationResults results)
        {
            ValidatorAttribute[] attributes = (ValidatorAttribute[])Attribute.GetCustomAttributes(property, typeof(ValidatorAttribute), true);
            if (attributes.Length == 0 || property.GetIndexParameters().Length > 0)
            {
                return;
            }

            object value = property.GetValue(target, null);
            ValidatorCompositionAttribute composition = attributes.OfType<ValidatorCompositionAttribute>().FirstOrDefault();
            List<ValidatorAttribute> validators = attributes.Where(a => !(a is ValidatorCompositionAttribute)).OrderBy(a => a.Order).ToList();
            List<ValidatorAttribute> failed = validators.Where(v => !v.IsValid(value, target)).ToList();

            if (composition == null)
            {
                foreach (ValidatorAttribute validator in failed)
                {
                    results.AddResult(new ValidationResult(validator.Message, target, property.Name, null, validator));
                }
            }
            else
            {
                bool valid = composition.CompositionType == CompositionType.Or
                    ? failed.Count < validators.Count
                    : failed.Count == 0;
                if (!valid)
                {
                    // A composition without its own message reports the messages of its failed parts.
                    string message = composition.MessageTemplate != null
                        ? composition.Message
                        : string.Join(",", failed.Select(v => v.Message).ToArray());
                    results.AddResult(new ValidationResult(message, target, property.Name, null, composition));
                }
            }
        }
    }
}
