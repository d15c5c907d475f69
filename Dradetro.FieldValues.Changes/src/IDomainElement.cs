using System.Xml.Serialization;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
	/// <summary>
	/// Domain element interface.
	/// </summary>
	public interface IDomainElement : IElement, IFieldValues, IChangeable {
		/// <summary>
		/// Gets the element World.
		/// </summary>
		/// <value>
		/// The World.
		/// </value>
		[XmlIgnore]
		IDomainWorld World { get; }
		/// <summary>
		/// Returns the status of the element.
		/// </summary>
		/// <value>
		/// returns true when created and confirmed
		/// </value>
		bool IsNew { get; }
		/// <summary>
		/// returns true when the element was deleted
		/// </summary>
		/// <value>
		/// returns true when the element was deleted
		/// </value>
		bool IsDeleted { get; }
		/// <summary>
		/// returns true when the element has no reference to other element
		/// </summary>
		/// <value>
		/// returns true when the element has no reference to other element
		/// </value>
		bool IsDetached { get; }
		/// <summary>
		/// Verify if the element can be created
		/// </summary>
		/// <returns>
		/// returns true when have no conflicts otherwise 
		/// returns false and sets the Arguments message.
		/// </returns>
		bool VerifyCreate();
		/// <summary>
		/// Verify if the element can be deleted
		/// </summary>
		/// <returns>
		/// returns true when have no conflicts otherwise 
		/// returns false and sets the Arguments message.
		/// </returns>
		bool VerifyDelete();
		/// <summary>
		/// Delete the element.
		/// </summary>
		/// <returns>
		/// returns true when have no conflicts otherwise 
		/// returns false and sets the Arguments message.
		/// </returns>
		bool Delete();
	}
}
