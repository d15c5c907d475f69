/*
 * Combines child filters with AND or OR, forming a tree through each child's Parent link. Verify
 * evaluates the children in order and stops at the first one that decides the result. ToString
 * renders the tree as text, and the add, insert and remove methods keep Parent in step with the
 * list.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	public class MultiFilter : Filter
	{
		bool _isOr;
		List<IFilter> _filters;

		public MultiFilter()             
		{
			_isOr = false;
			_filters = new List<IFilter>();
		}

		public bool IsOr
		{
			get { return _isOr; }
			set { _isOr = value; }
		}

		public IList<IFilter> Filters
		{
			get { return _filters.AsReadOnly(); }
		}

		public void AddFilter(Filter filter)
		{
			filter.Parent = this;
			_filters.Add(filter);
		}

		public void RemoveFilter(Filter filter)
		{
			filter.Parent = null;
			_filters.Remove(filter);
		}

		#region IFilter Members

		/// <summary>
		/// Under AND and OR, a condition child's IsNot is applied here, since its own Verify ignores
		/// it. A MultiFilter child applies its own IsNot in its Verify, so it is not applied again.
		/// </summary>
		public override bool Verify(IFieldValues element)
		{
			// An empty group is true, and it returns before IsNot is applied, so an empty negated
			// group is also true.
			if (_filters.Count == 0)
			{
				return true;
			}

			bool val;
			if (_isOr)
				val = false;
			else
				val = true;

			List<bool> vals = new List<bool>();
			foreach (IFilter filter in _filters)
			{
				// The cast holds because children enter only through AddFilter and InsertFilter,
				// which take a Filter.
				bool isNot = ((Filter)filter).IsNot && !(filter is MultiFilter);
				if (_isOr)
				{
					// Under OR, a child counts as true when its result differs from its own
					// negation, and the first such child ends the loop.
					if (filter.Verify(element) != isNot)
					{
						val = true;
						break;
					}
				}
				else
				{
					// Example under AND: child A verifies true, then condition child B with IsNot
					// verifies true, so B counts as false and the group is false from B on.
					if (filter.Verify(element))
					{
						if (isNot)
						{
							val = false;
							break;
						}
					}
					else
					{
						if (!isNot)
						{
							val = false;
							break;
						}
					}
				}

				vals.Add(val);
			}

			if (IsNot)
				return !val; 

			return val;
		}

		public override string ToString()
		{
			// An AND of a with an OR group of b and c gives "a AND (b OR c)"; a negated group
			// wraps the whole text in NOT(...).
			string text = string.Empty;
			foreach (Filter filter in _filters)
			{
				if (text != string.Empty)
				{
					if (_isOr)
						text += " OR ";
					else
						text += " AND ";
				}

				if (filter is MultiFilter)
					text += "("+filter.ToString()+")";
				else
					text += filter.ToString();
			}

			if (IsNot)
				return "NOT("+text+")";

			return text;
		}

		public override void Clear()
		{
			base.Clear();
			_isOr = false;
			// A new list is created, so a Filters view taken earlier still shows the old children.
			_filters = new List<IFilter>();
		}

		#endregion

		public void InsertFilter(int index, Filter filterChild)
		{
			filterChild.Parent = this;
			_filters.Insert(index, filterChild);
		}
	}
}
