using System.Windows;
using System.Windows.Controls;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// GridViewColumn extension allowing it to be sorted
	/// </summary>
	public class SortableGridViewColumn : GridViewColumn
	{
		#region Properties

		/// <summary>
		/// The field the column was built for; it stays null when the parameterless constructor is
		/// used.
		/// </summary>
		public IField Field { get; set; }

		/// <summary>
		/// gets/sets the propertyname to use when sorted
		/// </summary>
		public string SortPropertyName
		{
			get { return (string)GetValue(SortPropertyNameProperty); }
			set { SetValue(SortPropertyNameProperty, value); }
		}

		/// <summary>
		/// gets/sets the PropertyName used in sorting
		/// </summary>
		public static readonly DependencyProperty SortPropertyNameProperty = DependencyProperty.Register("SortPropertyName",
			typeof(string), typeof(SortableGridViewColumn), new UIPropertyMetadata(""));


		/// <summary>
		/// IsDefaultSortColumn
		/// </summary>
		public bool IsDefaultSortColumn
		{
			get { return (bool)GetValue(IsDefaultSortColumnProperty); }
			set { SetValue(IsDefaultSortColumnProperty, value); }
		}

		/// <summary>
		/// IsDefaultSortColumn
		/// </summary>
		public static readonly DependencyProperty IsDefaultSortColumnProperty = DependencyProperty.Register("IsDefaultSortColumn",
		  typeof(bool), typeof(SortableGridViewColumn), new UIPropertyMetadata(false));

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public SortableGridViewColumn(IField field):this()
		{
			Field = field;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SortableGridViewColumn()
			: base()
		{
		}

		#endregion
	}

}
