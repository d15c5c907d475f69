// Stand-in for the Validation Application Block's integration support: validates one property of a
// bound object, as UI integrations (the WPF ErrorProvider stand-in) need.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Integration
{
    using System.Reflection;

    public static class PropertyValidation
    {
        /// <summary>
        /// Runs the validator attributes of the named public property of the target (a dotted path is
        /// followed to its last property). An unknown property gives no failures.
        /// </summary>
        public static ValidationResults Validate(object target, string propertyPath)
        {
            ValidationResults results = new ValidationResults();
            string[] names = propertyPath.Split('.');
            for (int i = 0; target != null && i < names.Length; i++)
            {
                PropertyInfo property = target.GetType().GetProperty(names[i], BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    break;
                }
                if (i == names.Length - 1)
                {
                    Validation.ValidateProperty(target, property, results);
                }
                else
                {
                    target = property.GetValue(target, null);
                }
            }
            return results;
        }
    }
}
