/*
 * Enumeration field type whose values are ints, each tied to an item carrying a name and a label.
 * AddItem keeps three structures in step: an ordered list behind EnumItems and Default, and maps
 * from value and from name behind the GetItem lookups.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTEnum : IFieldType, IEnum
	{
		string _name;
		List<IEnumItem> _items;
		Dictionary<int, FTEnumItem> _valueToItem;
		Dictionary<string, FTEnumItem> _nameToItem;

		public FTEnum(string name)
		{
			Name = name;
			_items = new List<IEnumItem>();
			_valueToItem = new Dictionary<int, FTEnumItem>();
			_nameToItem = new Dictionary<string, FTEnumItem>();
		}

		public IEnumItem GetItem(string name)
		{
			return _nameToItem[name];
		}

		/// <summary>
		/// Reverse lookup by displayed text: walks the items and returns the first whose LabelKey
		/// is present in the dictionary with a resource whose string equals name, or null when none
		/// matches.
		/// </summary>
		public IEnumItem GetItem(System.Windows.ResourceDictionary dictionary, string name)
		{
			string key;
			foreach (KeyValuePair<string, FTEnumItem> item in _nameToItem)
			{
				key = item.Value.LabelKey;
				if (dictionary.Contains(key) && dictionary[key].ToString() == name)
				{
					return _nameToItem[item.Key];
				}
			}

			return null;
		}

		public IEnumItem GetItem(int value)
		{
			return _valueToItem[value];
		}

		public IEnumerable<IEnumItem> EnumItems
		{
			get { return _items.AsReadOnly(); }
		}

		public void AddItem(string name, int value, string label)
		{
			FTEnumItem item = new FTEnumItem(name, value, label);
			// A repeated value or name replaces the map entry, but the list keeps both items.
			_valueToItem[value] = item;
			_nameToItem[name] = item;
			_items.Add(item);
		}

		public void AddItem(string name, int value, string label, string labelKey)
		{
			FTEnumItem item = new FTEnumItem(name, value, label, labelKey);
			_valueToItem[value] = item;
			_nameToItem[name] = item;
			_items.Add(item);
		}

		#region IFieldType Members

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		public Type Type
		{
			get { return typeof(int); }
		}

		public object Default
		{
			// The default is the first added item's value; with no items this throws
			// ArgumentOutOfRangeException.
			get { return _items[0].Value; }
		}

		public bool IsReference
		{
			get { return false; }
		}

		public bool IsEnum
		{
			get { return true; }
		}

		public void Validate(object value)
		{
			// Only checks that the value is a boxed int; the value need not match any item.
			int val = (int)value;
		}
		#endregion
	}
}
