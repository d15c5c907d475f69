using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dradetro.TorveLin.Shapes
{
	/// <summary>
	/// Describes a property descriptor for geographic objects.
	/// </summary>
	public class GeographicObjectPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// This list is shared with the caller, not copied, so later changes to it show through
		/// this descriptor.
		/// </summary>
		private List<GeographicObject> _Items;
		private int _Index;

		/// <summary>
		/// Initializes a new instance of the <see cref="GeographicObjectPropertyDescriptor"/> class.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="index">The index.</param>
		public GeographicObjectPropertyDescriptor(List<GeographicObject> items, int index)
			: base("#" + index.ToString(), null)
		{
			_Items = items;
			_Index = index;
		}

		/// <summary>
		/// When overridden in a derived class, returns whether resetting an object changes its value.
		/// </summary>
		/// <param name="component">The component to test for reset capability.</param>
		/// <returns>
		/// true if resetting the component changes its value; otherwise, false.
		/// </returns>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the component this property is bound to.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="T:System.Type"></see> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)"></see> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)"></see> methods are invoked, the object specified might be an instance of this type.
		/// </returns>
		public override Type ComponentType
		{
			// The component type is the type of the list itself.
			get { return _Items.GetType(); }
		}

		/// <summary>
		/// When overridden in a derived class, gets the description stored in this attribute.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The description stored in this attribute.
		/// </returns>
		public override string Description
		{
			get { return _Items[_Index].Description; }
		}

		/// <summary>
		/// When overridden in a derived class, gets the name that can be displayed in a window, such as a Properties window.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The name to display for the member.
		/// </returns>
		public override string DisplayName
		{
			get { return _Items[_Index].ToString(); }
		}

		/// <summary>
		/// When overridden in a derived class, gets the object that is used to invoke the member.
		/// </summary>
		/// <param name="component">The object that is used to invoke the member.</param>
		/// <returns>
		/// The object that is used to invoke the member.
		/// </returns>
		public override object GetValue(object component)
		{
			// The component argument is ignored; the value always comes from the stored list slot.
			return _Items[_Index];
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this property is read-only.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// true if the property is read-only; otherwise, false.
		/// </returns>
		public override bool IsReadOnly
		{
			// Read-only, with SetValue and ResetValue left empty, so editing in a property grid
			// changes nothing.
			get { return true; }
		}

		/// <summary>
		/// When overridden in a derived class, gets the name of the member.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// The name of the member.
		/// </returns>
		public override string Name
		{
			get { return "#" + _Index.ToString(); }
		}

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be reset to the default value.</param>
		public override void ResetValue(object component) {}

		/// <summary>
		/// When overridden in a derived class, gets the type of the property.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="T:System.Type"></see> that represents the type of the property.
		/// </returns>
		public override Type PropertyType
		{
			get { return _Items[_Index].GetType(); }
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be set.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object component, object value) {}

		/// <summary>
		/// When overridden in a derived class, indicates whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="component">The component with the property to be examined for persistence.</param>
		/// <returns>
		/// true if the property should be persisted; otherwise, false.
		/// </returns>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this <see cref="T:System.ComponentModel.PropertyDescriptor"></see> raises events when its value changes.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// true if this <see cref="T:System.ComponentModel.PropertyDescriptor"></see> raises the <see cref="E:System.ComponentModel.INotifyPropertyChanged.PropertyChanged"></see> event; otherwise, false.
		/// </returns>
		public override bool SupportsChangeEvents
		{
			get { return false; }
		}

	}
}
