/*
 * Describes a change-tracking collection of elements of one element type, with lookup by key and
 * the sets of added and removed elements; the generic form exposes the same items typed as T.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public interface IElementCollection : IChangeableCollection<IElement>
    {
        IElementType ElementType { get; }

        IElement GetElement(string key);

        ICollection<IElement> Added { get; }
        ICollection<IElement> Removed { get; }
    }

    public interface IElementCollection<T> : IElementCollection where T : IElement
    {
        T GetDomainElement(string key);

        ICollection<T> DomainElements { get; }
    }
}
