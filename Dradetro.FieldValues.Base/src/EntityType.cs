/*
 * Describes an entity as an ordered set of named fields plus named views, which are lists of field
 * names. AddField keeps three structures in step: a list for position, a name-to-field map and a
 * name-to-position map. Dotted names passed to GetField walk through reference fields into the
 * referenced entity type.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class EntityType : IEntityType
	{
		List<IField> _fields;
		Dictionary<string, IField> _fieldsDict;
		Dictionary<string, int> _fieldIndexes;
		Dictionary<string, IEnumerable<string>> _views;

		public EntityType()
		{
			_fields = new List<IField>();
			_fieldsDict = new Dictionary<string, IField>();
			_fieldIndexes = new Dictionary<string, int>();
			_views = new Dictionary<string, IEnumerable<string>>();
		}

		/// <summary>
		/// Copies the base type's fields in their order; its views are not copied.
		/// </summary>
		public EntityType(IEntityType baseType)
			: this()
		{
			foreach (IField field in baseType.Fields)
			{
				AddField(field);
			}
		}


		#region IEntityType Members

		public IField AddField(IField field)
		{
			// A repeated name overwrites both map entries but still appends to the list, so Fields
			// and FieldCount keep the older field too.
			_fieldsDict[field.Name] = field;
			_fieldIndexes[field.Name] = _fields.Count;
			_fields.Add(field);

			return field;
		}

		public IEnumerable<IField> Fields
		{
			get { return _fields; }
		}

		public int FieldCount
		{
			get { return _fields.Count; }
		}

		public IField GetField(string fieldName)
		{
			// For "a.b", field "a" must have a reference type whose RefType then resolves "b",
			// recursing for deeper paths; a name starting with '.' is looked up as it stands, and
			// an unknown name throws KeyNotFoundException.
			int point = fieldName.IndexOf('.');
			if (point > 0)
			{
				return((IReference)(GetField(fieldName.Substring(0,point)).FieldType)).RefType.GetField(fieldName.Substring(point + 1));
			}
			else
			{
				return _fieldsDict[fieldName];
			}
		}

		public IField GetField(int fieldIndex)
		{
			return _fields[fieldIndex];
		}

		public int GetIndex(string fieldName)
		{
			return _fieldIndexes[fieldName];
		}

		public IEnumerable<string> GetView()
		{
			return _views["default"];
		}

		public IEnumerable<string> GetView(string viewName)
		{
			return _views[viewName];
		}

		public void AddView(string viewName, IEnumerable<string> fieldNames)
		{
			_views.Add(viewName, fieldNames);
		}
		#endregion
	}
}
