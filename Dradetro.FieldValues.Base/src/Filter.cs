/*
 * Abstract base for filters: subclasses supply Verify, while this class holds the negation flag
 * and the Parent link that MultiFilter sets when it adopts a child.
 */
namespace Dradetro.FieldValues.Base
{
	public abstract class Filter : IFilter
	{
		bool _isNot;
		Filter _parent;

		public Filter()
		{
			_isNot = false;
		}

		public bool IsNot
		{
			get { return _isNot; }
			set { _isNot = value; }
		}

		public Filter Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public static Filter FromString(string str)
		{
			return null;
		}

		/// <summary>
		/// Resets only the negation flag; Parent is left as it is.
		/// </summary>
		public virtual void Clear()
		{
			_isNot = false;
		}

		#region IFilter Members

		public abstract bool Verify(IFieldValues element);

		#endregion
	}
}
