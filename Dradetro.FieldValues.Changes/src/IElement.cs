/*
 * Declares the contract of an element: a change-tracking holder of field values that belongs to an
 * element type, may have a parent element, and holds child elements in single, collection and list
 * fields. Changes are reported in three separate streams: state changes, collection changes and
 * list changes. Every member addressed by field name has a counterpart addressed by field index,
 * so callers can use either form.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public interface IElement : IFieldValues, IChangeable
    {
        string GetKey();

        IElementType ElementType { get; }
        IElement Parent { get; }
        bool IsPersistent { get; }

        bool IsChanged(string fieldName);
        T GetOld<T>(string fieldName);

        IEnumerable<IStateChange> GetChanges();
        IEnumerable<ICollectionChange> GetCollectionChanges();
        IEnumerable<IListChange> GetListChanges();

        /// <summary>
        /// Child lookup comes in three forms: by key, by position within a list field, or by the
        /// field alone; the same three forms repeat for field indexes.
        /// </summary>
        IElement GetElement(string fieldName, string key);
        IElement GetElement(string fieldName, int listIndex);
        IElement GetElement(string fieldName);
        void AddElement(string fieldName, IElement element);
        void AddElement(string fieldName, IElement element, int listIndex);
        void MoveElement(string fieldName, int fromIndex, int toIndex);
        /// <summary>
        /// Removing by element reports a bool result, while removing by list position returns
        /// nothing.
        /// </summary>
        bool RemoveElement(string fieldName, IElement element);
        void RemoveElement(string fieldName, int listIndex);
        void ClearElements(string fieldName);
        IEnumerable<IElement> GetElements(string fieldName);
        ICollection<IElement> GetCollection(string fieldName);
        /// <summary>
        /// Unlike the parameterless GetCollectionChanges above, this overload takes the name of one
        /// collection field.
        /// </summary>
        IEnumerable<ICollectionChange> GetCollectionChanges(string collFieldName);

        IList<IElement> GetList(string fieldName);

        int GetCount(string fieldName);
        int GetCount(string fieldName, string key);

        IElement CreateElement(string fieldName);

        bool IsChanged(int fieldIndex);
        T GetOld<T>(int fieldIndex);
        IElement GetElement(int fieldIndex, string key);
        IElement GetElement(int fieldIndex, int listIndex);
        IElement GetElement(int fieldIndex);
        /// <summary>
        /// Only the field-index side declares Base-prefixed add and remove members, and each is
        /// paired with a plain member of the same signature.
        /// </summary>
        void BaseAddElement(int fieldIndex, IElement element);
        void AddElement(int fieldIndex, IElement element);
        void BaseAddElement(int fieldIndex, IElement element, int listIndex);
        void AddElement(int fieldIndex, IElement element, int listIndex);
        bool BaseRemoveElement(int fieldIndex, IElement element);
        bool RemoveElement(int fieldIndex, IElement element);
        void BaseRemoveElement(int fieldIndex, int listIndex);
        void RemoveElement(int fieldIndex, int listIndex);
        void MoveElement(int fieldIndex, int fromIndex, int toIndex);
        void ClearElements(int fieldIndex);
        IEnumerable<IElement> GetElements(int fieldIndex);
        ICollection<IElement> GetCollection(int fieldIndex);
        IEnumerable<ICollectionChange> GetCollectionChanges(int collFieldIndex);

        IList<IElement> GetList(int fieldIndex);

        int GetCount(int fieldIndex);
        int GetCount(int fieldIndex, string key);

        IElement CreateElement(int fieldIndex);
    }
}
