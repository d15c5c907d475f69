using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Field type for time.
    /// Can be constrained by a minimum and/or a maximum value.
    /// </summary>
    [Serializable]
    public class FTIntTime : FTInt
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FTIntTime()
            : this( int.MinValue, int.MaxValue )
        {
        }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="min">minimum value</param>
		/// <param name="max">maximum value</param>
		public FTIntTime ( int min, int max )
            : base( min, max )
        {
        }


        #region "IFieldType"
        /// <summary>
        /// Default value of the field type.
        /// </summary>
        public override object Default
        {
            get 
            { 
                // Null means no time is set, unlike a numeric default of zero.
                return null;
            }
        }


        /// <summary>
        /// Name of this field type.
        /// </summary>
        public override string Name
        {
            get 
            {
                return "intTime";
            }
        }


        /// <summary>
        /// Checks a given value.
        /// </summary>
        /// <exception cref="FVException"></exception>
        public override void Validate( object value )
        {
            // A value that is not an int or null throws InvalidCastException instead of
            // FVException.
            int? val = (int?)value;

            if ( val.HasValue )
            {
                // Negative values are rejected here; the min and max given to the constructor
                // are checked by the base class.
                if ( val < 0 )
                    throw new FVException( string.Format( Resource.ValueBigger, 0 ) );

                base.Validate( val.Value );

                // An int can never be greater than int.MaxValue, so this test is always false.
                if ( val > int.MaxValue )
                    throw new FVException( string.Format( Resource.ValueSmaller, int.MaxValue ) );
            }
        }
        #endregion //IFieldType
    }
}
