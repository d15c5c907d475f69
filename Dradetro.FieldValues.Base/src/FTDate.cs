using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Field type for date.
    /// </summary>
    [Serializable]
    public class FTDate : FTDateTime
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		public FTDate()
		{
        }


        #region "IFieldType"
        /// <summary>
        /// Name of this field type.
        /// </summary>
        public override string Name
        {
            get 
            {
                // The date type differs from its base only by this name; values and checks are
                // those of FTDateTime.
                return "date";
            }
        }
        #endregion //IFieldType
    }
}
