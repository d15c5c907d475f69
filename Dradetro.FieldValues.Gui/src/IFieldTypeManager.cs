/*
 * Bundles a value converter, its parameter and validation rules, each readable and settable.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dradetro.FieldValues.Gui
{
    public interface IFieldTypeManager
    {
        IValueConverter Converter { get; set; }
        object ConverterParameter { get; set; }
        Collection<ValidationRule> ValidationRules { get; set; }
    }
}
