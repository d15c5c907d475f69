using System.Collections.Generic;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
	/// <summary>
	/// Describes a model: its element types and a way to create worlds for it.
	/// </summary>
	public interface IDomainModel
	{
		/// <summary>
		/// The model name.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// The model version.
		/// </summary>
		string Version { get; }
		/// <summary>
		/// Get the element type of the informed name.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		/// <returns>The element type with the informed name, if it exists.</returns>
		IElementType GetElementType(string typeName);
		/// <summary>
		/// Get the list of element types.
		/// </summary>
		/// <returns>The list of element types.</returns>
		IEnumerable<IElementType> ElementTypes { get; }
		/// <summary>
		/// Create a new world of this model.
		/// </summary>
		/// <returns>A new empty world for this model.</returns>
		IDomainWorld CreateWorld();
	}
}
