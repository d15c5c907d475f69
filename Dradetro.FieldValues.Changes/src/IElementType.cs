/*
 * Describes an element type's metadata: its name and labels, persistence, number of state fields,
 * base type and inheritance test, and which field indexes hold references, collections and lists.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public interface IElementType : IEntityType
    {
        string Name { get; }
        string Label { get; }
        string PluralLabel { get; }
        bool IsPersistent { get; }
        int StateFieldCount { get; }
        IElementType BaseType { get; }

        bool IsHomeType { get; }
        bool Inherits(IElementType superType);

        IEnumerable<int> GetReferenceIndexes();
        IEnumerable<int> GetCollectionIndexes();
        IEnumerable<int> GetListIndexes();
    }
}
