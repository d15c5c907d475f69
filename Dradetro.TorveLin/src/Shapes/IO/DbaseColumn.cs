/*
 * A read-only, nullable DataColumn describing one dBASE field; it keeps the field's byte offset,
 * length, type and decimal count and maps the dBASE type to a .NET data type.
 */
using System;
using System.Data;

namespace Dradetro.TorveLin.Shapes.IO
{
	public sealed class DbaseColumn : DataColumn
    {

        readonly int _ByteLength;
		readonly int _ByteOffset;
        readonly DbaseColumnType _ColumnType;
        readonly int _Decimals;

        /// <summary>
        /// Null characters are stripped from the name, so a name padded with zero bytes becomes its
        /// plain text.
        /// </summary>
        internal DbaseColumn(string columnName, DbaseColumnType columnType, int byteOffset, int byteLength, 
            int decimals):base(columnName.Replace("\0", ""))
		{
            _Decimals = decimals;
			_ByteOffset = byteOffset;
			_ByteLength = byteLength;
			_ColumnType = columnType;
			ReadOnly = true;
            AllowDBNull = true;
			// Boolean, Date, Number/Float and String/Memo map to bool, DateTime, Single and
			// string; only strings get a MaxLength, equal to the field's byte length, and any
			// other type keeps DataColumn's default type.
			switch (columnType)
			{
				case DbaseColumnType.Boolean:
					DataType = typeof (bool);  //Bool
                    MaxLength = -1;
					break;
				case DbaseColumnType.Date:
					DataType = typeof (System.DateTime);
					DateTimeMode = DataSetDateTime.UnspecifiedLocal;
					MaxLength = -1;
					break;
				case DbaseColumnType.Number:
				case DbaseColumnType.Float:
					DataType = typeof (Single);  //Single
                    MaxLength = -1;
					break;
                case DbaseColumnType.String:
				case DbaseColumnType.Memo:
					DataType = typeof(string); // String
					MaxLength = byteLength;
					break;
				default:
					break;
			}
        }
        #region "Properties"
        public int ByteLength
		{
			get
			{
				return _ByteLength;
			}
		}

		public int ByteOffset
		{
			get
			{
				return _ByteOffset;
			}
		}
        public DbaseColumnType ColumnType
        {
            get
            {
                return _ColumnType;
            }
        }

        public int Decimals
        {
            get
            {
                return _Decimals;
            }
        }

        #endregion
    }
}
