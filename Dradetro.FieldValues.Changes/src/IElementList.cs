/*
 * Extends element collections with list behaviour: a count of entries per key, the
 * DiferentElements sequence, and, in the generic form, typed access by list position.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public interface IElementList : IElementCollection, IChangeableList<IElement>
    {
        int GetCount(string key);

        IEnumerable<IElement> DiferentElements { get; }
    }

    public interface IElementList<T> : IElementList, IElementCollection<T> where T : IElement
    {
        T GetDomainElement(int listIndex);

        IList<T> DomainElementsList { get; }
    }
}
