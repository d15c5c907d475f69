/*
 * Holds a named, versioned set of element types keyed by type name and creates worlds bound to
 * this model; the shorter constructors fall back to the name "world" and version "1.0.0".
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
	public class DomainModel : IDomainModel
	{
		private Dictionary<string, IElementType> _typesDict;
		
		public DomainModel( string name, string version)
		{ 
			Name = name; 
			Version = version;

			_typesDict =  new Dictionary<string, IElementType>();
		}

		public DomainModel( string name) : this( name, "1.0.0") {}

		public DomainModel() : this( "world") {}

		public IEnumerable<IElementType> ElementTypes { get { return _typesDict.Values; } }

		public string Name { get; private set; }

		public string Version { get; private set; }


		/// <summary>
		/// Type names must be unique: adding a second type with the same name makes Dictionary.Add
		/// throw, and GetElementType throws for a name never added.
		/// </summary>
		public void AddElementType( IElementType elementType)
		{
			_typesDict.Add( elementType.Name, elementType);
		}

		public virtual IDomainWorld CreateWorld()
		{ 
			return new DomainWorld( this); 
		}

		public IElementType GetElementType( string name)
		{ 
			return _typesDict[name]; 
		}
}
}
