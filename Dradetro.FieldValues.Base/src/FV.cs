/*
 * Declares FVException, thrown when validation fails, and FT, a static registry of field types.
 * FT's static constructor builds one shared instance of each base type and indexes it by its Name,
 * so Type("int") returns the same object as Int(). Parameterless accessors hand out those shared
 * instances, while overloads taking bounds or lengths build new, unregistered ones. Enums and
 * domains are separate name-keyed tables that callers fill with AddEnum and AddDom before looking
 * them up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using System.Windows.Controls;


namespace Dradetro.FieldValues.Base
{
	/// <summary>
	/// FieldValues Exception type to be thrown when a 
	/// field value fails validation 
	/// </summary>
	public class FVException : Exception
	{
		public FVException()
			: base()
		{
		}

		public FVException(string message)
			: base(message)
		{
		}
	}		

	public static class FT
	{
		static FTInt _intType;
		static FTIntNullable _intNullableType;
		static FTFloat _floatType;
		static FTDecimal _decimalType;
		static FTDecimalNullable _decimalNullableType;
		static FTDouble _doubleType;
		static FTDoubleNullable _doubleNullableType;
		static FTDate _dateType;
		static FTDateTime _dateTimeType;
		static FTString _stringType;
		static FTBool _boolType;
		static FTIntTime _intTimeType;
		static FTColor _colorType;
		static FTSolidColorBrush _solidColorSolidColorBrushType;

		/// <summary>
		/// Keyed by each type's Name; a later type with the same Name replaces the earlier one.
		/// </summary>
		static Dictionary<string, IFieldType> _baseTypes;
		/// <summary>
		/// Enum types keyed by their own Name, filled only through AddEnum.
		/// </summary>
		static Dictionary<string, FTEnum> _enums;
		/// <summary>
		/// Maps a caller-chosen name to any field type, including a bounded one.
		/// </summary>
		static Dictionary<string, IFieldType> _domains;

		static FT()
		{
			_baseTypes = new Dictionary<string, IFieldType>();

			// Each assignment keeps the instance in its own field for the typed accessors, and the
			// same object is registered for lookup by name.
			AddBaseType(_intType = new FTInt());
			AddBaseType(_intNullableType = new FTIntNullable());
			AddBaseType(_floatType = new FTFloat());
			AddBaseType(_decimalType = new FTDecimal());
			AddBaseType(_decimalNullableType = new FTDecimalNullable());
			AddBaseType(_doubleType = new FTDouble());
			AddBaseType(_doubleNullableType = new FTDoubleNullable());
			AddBaseType(_dateType = new FTDate());
			AddBaseType(_dateTimeType = new FTDateTime());
			AddBaseType(_stringType = new FTString());
			AddBaseType(_boolType = new FTBool());
			AddBaseType(_intTimeType = new FTIntTime());
			AddBaseType(_colorType = new FTColor());
			AddBaseType(_solidColorSolidColorBrushType = new FTSolidColorBrush());

			_enums = new Dictionary<string, FTEnum>();

			_domains = new Dictionary<string, IFieldType>();
		}

		static void AddBaseType(IFieldType baseType)
		{
			_baseTypes[baseType.Name] = baseType;
		}

		public static IFieldType Type(string typeName)
		{
			// Throws KeyNotFoundException for an unknown name; bounded, reference, collection and
			// enum types are never in this table.
			return _baseTypes[typeName];
		}

		public static IFieldType Int()
		{
			return _intType;
		}

		public static IFieldType IntNullable()
		{
			return _intNullableType;
		}
		public static IFieldType Decimal()
		{
			return _decimalType;
		}
		public static IFieldType DecimalNullable()
		{
			return _decimalNullableType;
		}

		public static IFieldType Double()
		{
			return _doubleType;
		}
		public static IFieldType DoubleNullable()
		{
			return _doubleNullableType;
		}

		public static IFieldType Float()
		{
			return _floatType;
		}

		public static IFieldType Bool()
		{
			return _boolType;
		}

		/// <summary>
		/// Returns the shared instance, so changing a settable property on it, such as IsMultiLine
		/// after a cast to FTString, affects every field using it.
		/// </summary>
		public static IFieldType String()
		{
			return _stringType;
		}

		/// <summary>
		/// Creates a fresh instance on each call; it is not registered, so Type("int") still
		/// returns the unbounded one.
		/// </summary>
		public static IFieldType Int(int min, int max)
		{
			return new FTInt(min, max);
		}

		public static IFieldType IntNullable(int min, int max)
		{
			return new FTIntNullable(min, max);
		}

		public static IFieldType Float(float min, float max)
		{
			return new FTFloat(min, max);
		}

		public static IFieldType Decimal(decimal min, decimal max)
		{
			return new FTDecimal(min, max);
		}
		public static IFieldType DecimalNullable(decimal min, decimal max)
		{
			return new FTDecimalNullable(min, max);
		}
		public static IFieldType Double(double min, double max)
		{
			return new FTDouble(min, max);
		}
		public static IFieldType DoubleNullable(double min, double max)
		{
			return new FTDoubleNullable(min, max);
		}

		public static IFieldType String(int maxLen)
		{
			return new FTString(maxLen);
		}

		public static IFieldType String(int maxLen, bool isMultiline)
		{
			return new FTString(maxLen, isMultiline);
		}

		public static IFieldType Date()
		{
			return _dateType;
		}

		public static IFieldType DateTime()
		{
			return _dateTimeType;
		}

		public static IFieldType IntTime()
		{
			return _intTimeType;
		}

		public static IFieldType IntTime(int min, int max)
		{
			return new FTIntTime(min, max);
		}

		public static IFieldType Color()
		{
			return _colorType;
		}

		public static IFieldType SolidColorBrush()
		{
			return _solidColorSolidColorBrushType;
		}

		/// <summary>
		/// The flags follow FTReference's convention: "c+" marks the referenced elements as
		/// children and "c-" does not.
		/// </summary>
		public static IFieldType Collection(IEntityType fields, string flags)
		{
			return new FTCollection(fields, flags);
		}

		public static IFieldType Collection(IEntityType fields)
		{
			return new FTCollection(fields);
		}

		public static IFieldType List(IEntityType fields, string flags)
		{
			return new FTList(fields, flags);
		}

		public static IFieldType List(IEntityType fields)
		{
			return new FTList(fields);
		}

		public static IFieldType Element(IEntityType fields, string flags)
		{
			return new FTElement(fields, flags);
		}

		public static IFieldType Element(IEntityType fields)
		{
			return new FTElement(fields);
		}

		/// <summary>
		/// Throws KeyNotFoundException unless AddEnum has registered this name; EnumsContains can
		/// check first.
		/// </summary>
		public static IFieldType Enum(string enumName)
		{
			return _enums[enumName];
		}

		public static void AddEnum(FTEnum en)
		{
			// Registers under the enum's own Name, replacing any enum already stored under that
			// name.
			_enums[en.Name] = en;
		}

		public static bool EnumsContains(string enumName)
		{
			return _enums.ContainsKey(enumName);
		}

		public static IFieldType Dom(string domainName)
		{
			// Throws KeyNotFoundException for a domain not added with AddDom.
			return _domains[domainName];
		}

		public static void AddDom(string domainName, IFieldType fieldType)
		{
			// Adding an existing domain name replaces its type.
			_domains[domainName] = fieldType;
		}
	}
}
