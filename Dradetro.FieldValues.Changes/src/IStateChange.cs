/*
 * Holds one field's change as its field index plus the old and new values, typed as object.
 */
namespace Dradetro.FieldValues.Changes
{
    public interface IStateChange
    {
        int FieldIndex { get; }
        object OldValue { get; }
        object NewValue { get; }
    }
}
