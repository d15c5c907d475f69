/*
 * Field type for System.Drawing.Color values, defaulting to Color.Black.
 */
using System;
using System.Drawing;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTColor : IFieldType
	{
		public FTColor()
		{
		}

		#region IFieldType Members

		public string Name
		{
			get { return "color"; }
		}

		public Type Type
		{
			get { return typeof(Color); }
		}

		public object Default
		{
			get { return Color.Black; }
		}

		public bool IsReference
		{
			get { return false; }
		}

		public bool IsEnum
		{
			get { return false; }
        }

        public void Validate(object value)
        {
            // Unboxing is the whole check, so null or a value of another type throws.
            Color c = (Color)value;
        }
		#endregion
	}
}
