using System;

namespace Dradetro.FieldValues
{
	/// <summary>
	/// Type of a field: its name, the .NET type of its values, the default value and the check a
	/// value must pass.
	/// </summary>
	public interface IFieldType
	{
		string Name { get; }
		Type Type { get; }
		object Default { get; }
		bool IsReference { get; }
		bool IsEnum { get; }

		/// <summary>
		/// Throws FVException (or a cast exception) when the value is not valid for this type.
		/// </summary>
		void Validate(object value);
	}
}
