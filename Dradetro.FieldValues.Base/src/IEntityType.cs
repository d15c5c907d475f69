using System.Collections.Generic;

namespace Dradetro.FieldValues
{
	/// <summary>
	/// Record schema: fields by name and by position, and named views (lists of field names).
	/// </summary>
	public interface IEntityType
	{
		IField AddField(IField field);
		IEnumerable<IField> Fields { get; }
		int FieldCount { get; }
		IField GetField(string fieldName);
		IField GetField(int fieldIndex);
		int GetIndex(string fieldName);
		IEnumerable<string> GetView();
		IEnumerable<string> GetView(string viewName);
		void AddView(string viewName, IEnumerable<string> fieldNames);
	}
}
