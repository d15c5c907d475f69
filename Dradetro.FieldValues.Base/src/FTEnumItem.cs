using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Represents one item in the enumeration.
    /// </summary>
    [Serializable]
    public class FTEnumItem : IEnumItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">enumeration name</param>
        /// <param name="value">enumeration value</param>
        /// <param name="label">enumeration label</param>
        public FTEnumItem ( string name, int value, string label )
            : this ( name, value, label, String.Empty )
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">enumeration name</param>
        /// <param name="value">enumeration value</param>
        /// <param name="label">enumeration label</param>
        /// <param name="labelKey">label's key in translation engines. Used for localization</param>
        public FTEnumItem ( string name, int value, string label, string labelKey )
        {
            // Nothing is checked here, so a null name or label is kept as it is; the shorter
            // constructor passes an empty string as the key when no localization key is given.
            this.Value    = value;
            this.Name     = name;
            this.Label    = label;
            this.LabelKey = labelKey;
        }

        /// <summary>
        /// The properties are set only by the constructor, so an item does not change after it is
        /// built.
        /// </summary>
        public int Value { get; private set; }
        public string Name { get; private set; }
        public string Label { get; private set; }
        /// <summary>
        /// Label's key. Used for translation engines.
        /// </summary>
        public string LabelKey { get; private set; }
    }
}
