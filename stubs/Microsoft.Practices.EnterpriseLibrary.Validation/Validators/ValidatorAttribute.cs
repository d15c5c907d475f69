// Stand-in for the Validation Application Block's validator attribute base: a rule put on a property,
// with the message (template) reported when the rule fails.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class ValidatorAttribute : Attribute
    {
        /// <summary>
        /// The message reported on failure. In this program it is a resource key, optionally led by
        /// "N$" where N orders the messages of one property (e.g. "0$Domain_Node_Name_Empty").
        /// </summary>
        public string MessageTemplate { get; set; }

        /// <summary>The position given by the leading "N$" of the template (0 when there is none).</summary>
        internal int Order
        {
            get
            {
                int order;
                int dollar = MessageTemplate == null ? -1 : MessageTemplate.IndexOf('$');
                return dollar > 0 && int.TryParse(MessageTemplate.Substring(0, dollar), out order) ? order : 0;
            }
        }

        /// <summary>The template without its leading "N$", or a plain description of the rule when there is no template.</summary>
        internal string Message
        {
            get
            {
                if (MessageTemplate == null)
                {
                    return DefaultMessage;
                }
                int dollar = MessageTemplate.IndexOf('$');
                int order;
                return dollar > 0 && int.TryParse(MessageTemplate.Substring(0, dollar), out order)
                    ? MessageTemplate.Substring(dollar + 1)
                    : MessageTemplate;
            }
        }

        internal abstract string DefaultMessage { get; }

        /// <summary>Checks the property value; the target is the object owning the property.</summary>
        internal abstract bool IsValid(object value, object target);
    }

    /// <summary>A validator of a single value whose rule can be negated.</summary>
    public abstract class ValueValidatorAttribute : ValidatorAttribute
    {
        public bool Negated { get; set; }
    }
}
