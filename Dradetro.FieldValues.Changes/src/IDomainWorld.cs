using System.Collections.Generic;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
	/// <summary>
	/// Holds the elements of a model and tracks created, deleted and changed elements until they
	/// are confirmed or cancelled, with events for each step. Confirm can keep history or not,
	/// through IChangeableHistory.
	/// </summary>
	public interface IDomainWorld : IChangeableHistory
	{
		/// <summary>
		/// The data model.
		/// </summary>
		IDomainModel Model { get; }
		/// <summary>
		/// The created elements.
		/// </summary>
		IEnumerable<IDomainElement> CreatedElements { get; }
		/// <summary>
		/// The deleted elements.
		/// </summary>
		IEnumerable<IDomainElement> DeletedElements { get; }
		/// <summary>
		/// The changed elements.
		/// </summary>
		IEnumerable<IDomainElement> ChangedElements { get; }
		/// <summary>
		/// Get the element of the informed key, if it exists.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The element if it exists and null otherwise.</returns>
		IDomainElement GetElement(string key);
		/// <summary>
		/// Get a new key.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		/// <returns>A new key for the informed element type.</returns>
		string GetNewKey(string typeName);
		/// <summary>
		/// Get the persisted last id for the informed type.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		/// <returns>The last id.</returns>
		int GetLastId(string typeName);
		/// <summary>
		/// Reset the id for the informed type.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		void ResetKey(string typeName);
		/// <summary>
		/// Get all the elements for the informed type.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		/// <returns>A list of elements.</returns>
		IEnumerable<IDomainElement> GetElements(string typeName);
		/// <summary>
		/// Create a new element with the informed element type.
		/// </summary>
		/// <param name="elementType">The element type.</param>
		/// <returns>The element or null.</returns>
		IDomainElement CreateElement(IElementType elementType);
		/// <summary>
		/// Create a new element with the informed key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The element or null.</returns>
		IDomainElement CreateElement(string key);
		/// <summary>
		/// Create a new element with the informed key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="isReadingOldModel">True if this element restoring from persistence.</param>
		/// <returns>The element or null.</returns>
		IDomainElement CreateElement(string key, bool isReadingOldModel);
		/// <summary>
		/// Create a new element with the informed element type and key.
		/// </summary>
		/// <param name="elementType">The element type.</param>
		/// <param name="key">The key.</param>
		/// <returns>The element or null.</returns>
		IDomainElement CreateElement(IElementType elementType, string key);
		/// <summary>
		/// Create a new element with the informed element type.
		/// </summary>
		/// <param name="elementType">The element type.</param>
		/// <returns>The element.</returns>
		IDomainElement NewElement(IElementType elementType);
		/// <summary>
		/// Create a new element with a new key.
		/// </summary>
		/// <returns>The element.</returns>
		IDomainElement NewElement(string key);
		/// <summary>
		/// Create a new element with the informed element type and key.
		/// </summary>
		/// <param name="elementType">The element type.</param>
		/// <param name="key">The key.</param>
		/// <returns>The element.</returns>
		IDomainElement NewElement(IElementType elementType, string key);
		/// <summary>
		/// Add an element in this world.
		/// </summary>
		/// <param name="element">The element.</param>
		void AddElement(IDomainElement element);
		/// <summary>
		/// Remove an element from this world.
		/// </summary>
		/// <param name="element">The element.</param>
		bool RemoveElement(IDomainElement element);
		/// <summary>
		/// Indicates to this world that an element has changed.
		/// </summary>
		/// <param name="element">The element.</param>
		void ChangeElement(IDomainElement element);
		/// <summary>
		/// World changed event.
		/// </summary>
		event WorldEventHandler Changed;
		/// <summary>
		/// Before confirm event.
		/// </summary>
		event WorldEventHandler BeforeConfirm;
		/// <summary>
		/// Before cancel event.
		/// </summary>
		event WorldEventHandler BeforeCancel;
		/// <summary>
		/// Element create confirmed event.
		/// </summary>
		event ElementEventHandler ElementCreateConfirmed;
		/// <summary>
		/// Element delete confirmed event.
		/// </summary>
		event ElementEventHandler ElementDeleteConfirmed;
		/// <summary>
		/// Element change confirmed event.
		/// </summary>
		event ElementEventHandler ElementChangeConfirmed;
		/// <summary>
		/// Element create canceled event.
		/// </summary>
		event ElementEventHandler ElementCreateCanceled;
		/// <summary>
		/// Element delete canceled event.
		/// </summary>
		event ElementEventHandler ElementDeleteCanceled;
		/// <summary>
		/// Element change canceled event.
		/// </summary>
		event ElementEventHandler ElementChangeCanceled;
		/// <summary>
		/// Element created event.
		/// </summary>
		event ElementEventHandler ElementCreated;
		/// <summary>
		/// Element deleted event.
		/// </summary>
		event ElementEventHandler ElementDeleted;
		/// <summary>
		/// Element changed event.
		/// </summary>
		event ElementEventHandler ElementChanged;
	}
}
