using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Wraps an element and exposes one of its values by binding name.
	/// </summary>
	public class FVOrder
	{
		public FVOrder(IFieldValues element, string bindingName)
			: this(element, bindingName, false)
		{
		}
		public FVOrder(IFieldValues element, string bindingName, bool isVisible)
		{
			Element = element;
			IsVisible = isVisible;
			BindingName = bindingName;
		}
		public string BindingName { get; set; }
		/// <summary>
		/// Reads and writes the named value of the wrapped element as a string; Element must be set
		/// before use.
		/// </summary>
		public string BindingValue
		{
			get { return Element.Get<string>(BindingName); }
			set { Element.Set<string>(BindingName, value); }
		}
		public IFieldValues Element { get; set; }
		public bool IsVisible { get; set; }
	}
}
