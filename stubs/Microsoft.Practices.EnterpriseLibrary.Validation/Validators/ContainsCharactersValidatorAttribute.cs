// Stand-in for the Validation Application Block's ContainsCharactersValidator attribute.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System.Linq;

    /// <summary>
    /// The string must hold any (or all) of the characters of the set; negated: must not. A null value
    /// always fails.
    /// </summary>
    public sealed class ContainsCharactersValidatorAttribute : ValueValidatorAttribute
    {
        private readonly string _characterSet;
        private readonly ContainsCharacters _containsCharacters;

        public ContainsCharactersValidatorAttribute(string characterSet)
            : this(characterSet, ContainsCharacters.Any)
        {
        }

        public ContainsCharactersValidatorAttribute(string characterSet, ContainsCharacters containsCharacters)
        {
            _characterSet = characterSet;
            _containsCharacters = containsCharacters;
        }

        internal override string DefaultMessage
        {
            get { return "The text does not hold the required characters."; }
        }

        internal override bool IsValid(object value, object target)
        {
            string text = value as string;
            if (text == null)
            {
                return false;
            }
            bool contains = _containsCharacters == ContainsCharacters.All
                ? _characterSet.All(c => text.IndexOf(c) >= 0)
                : _characterSet.Any(c => text.IndexOf(c) >= 0);
            return contains != Negated;
        }
    }
}
