/*
 * Records one list change: the field index, whether an element was added or removed, that element,
 * and its position in the list.
 */
namespace Dradetro.FieldValues.Changes
{
    public interface IListChange
    {
        int FieldIndex { get; }
        ListOperation Operation { get; }
        IElement Element { get; }
        int Position { get; }
    }

    public enum ListOperation { Add, Remove }
}
