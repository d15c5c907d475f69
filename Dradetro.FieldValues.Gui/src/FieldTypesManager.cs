/*
 * Builds a FieldTypeManager for a field, which bundles a converter, a converter parameter and
 * validation rules chosen from the field's type. Enum types are detected first through IsEnum, and
 * every other type is matched by its Name string in a switch. Each call builds a new manager from
 * the field type's limits, such as Min, Max or MaxLength. An unrecognised name yields null.
 */
using System.Collections.Generic;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui.Converters;
using Dradetro.WPF.UI.Converters;
using Dradetro.WPF.UI.ValidationRules;

namespace Dradetro.FieldValues.Gui
{
  /// <summary>
  /// Represents a conversion utility for the FieldTypeManager.
  /// </summary>
  public static class FieldTypesManager
  {
    private static Dictionary<string, FieldTypeManager> _manager;

    /// <summary>
    /// Runs once before the class is first used, so _manager is non-null from then on.
    /// </summary>
    static FieldTypesManager()
    {
      _manager = new Dictionary<string, FieldTypeManager>();
    }

    /// <summary>
    /// Get the FieldTypeManager for a particular field.
    /// </summary>
    public static FieldTypeManager GetFieldTypeManager(IField field)
    {
      // A null parameter makes the "intTime" case fall back to the "hh:mm" format.
      return GetFieldTypeManager(field, null);
    }

    /// <summary>
    /// Get the FieldTypeManager for a particular field.
    /// </summary>
    public static FieldTypeManager GetFieldTypeManager(IField field, object parameter)
    {
      // This check runs before the name switch, so any type with IsEnum set gets the enum manager
      // whatever its Name. A null field throws here.
      if (field.FieldType.IsEnum) return GetEnumFieldTypeManager(field);

      // Names match case-sensitively, so "Int" or "DateTime" reach the default branch and callers
      // get null.
      switch (field.FieldType.Name)
      {
        case "string":
          return GetStringFieldTypeManager(field);

        case "int":
          return GetIntFieldTypeManager(field);

        case "int?":
          return GetIntNullableFieldTypeManager(field);

        case "decimal":
          return GetDecimalFieldTypeManager(field);

        case "decimal?":
          return GetDecimalNullableFieldTypeManager(field);

        case "double":
          return GetDoubleFieldTypeManager(field);

        case "double?":
          return GetDoubleNullableFieldTypeManager(field);

        case "float":
          return GetFloatFieldTypeManager(field);

        case "dateTime":
          return GetDateTimeFieldTypeManager(field);

        case "intTime":
          return GetIntTimeFieldTypeManager(field, parameter);

        case "color":
          return GetColorFieldTypeManager();

        case "solidColorBrush":
          return GetSolidColorBrushFieldTypeManager();

        // "date" and "dateTime" both produce the same date-only manager.
        case "date":
          return GetDateTimeFieldTypeManager(field);

        case "reference":
          return GetReferenceFieldTypeManager(field);

        case "enum":
          return GetEnumFieldTypeManager(field);

        case "bool":
          return GetBoolFieldTypeManager(field);

        // Callers must handle null for any type name not listed above.
        default:
          return null;
      }
    }

    private static FieldTypeManager GetEnumFieldTypeManager(IField field)
    {
      // The cast throws InvalidCastException if the field type does not implement IEnum, which the
      // "enum" case can reach when IsEnum is false.
      return new FieldTypeManager(new EnumConverter((IEnum)field.FieldType));
    }

    private static FieldTypeManager GetReferenceFieldTypeManager(IField field)
    {
      return new FieldTypeManager(new NullableFieldValuesConverter());
    }

    private static FieldTypeManager GetBoolFieldTypeManager(IField field)
    {
      return new FieldTypeManager(new BoolConverter("X"));
    }

    private static FieldTypeManager GetFloatFieldTypeManager(IField field)
    {
      // Only a range rule taken from FTFloat is passed in here. The cast throws if the field type
      // is not FTFloat.
      return new FieldTypeManager(new FloatValidationRule(((FTFloat)field.FieldType).Min, ((FTFloat)field.FieldType).Max));
    }

    private static FieldTypeManager GetDecimalFieldTypeManager(IField field)
    {
      return new FieldTypeManager()
        {
          ValidationRules = {new DecimalValidationRule(((FTDecimal) field.FieldType).Min, ((FTDecimal) field.FieldType).Max)},
          Converter = new DecimalNullableConverter()
        };
    }

    private static FieldTypeManager GetDecimalNullableFieldTypeManager(IField field)
    {
      return new FieldTypeManager() { Converter = new DecimalNullableConverter() };
    }

    private static FieldTypeManager GetDoubleFieldTypeManager(IField field)
    {
      return new FieldTypeManager()
        {
          ValidationRules = {new DoubleValidationRule(((FTDouble) field.FieldType).Min, ((FTDouble) field.FieldType).Max)},
          Converter = new DoubleNullableConverter()
        };
    }

    private static FieldTypeManager GetDoubleNullableFieldTypeManager(IField field)
    {
      return new FieldTypeManager() { Converter = new DoubleNullableConverter() };
    }

    private static FieldTypeManager GetIntFieldTypeManager(IField field)
    {
      return new FieldTypeManager()
        {
          ValidationRules = { new IntValidationRule ( ( ( FTInt ) field.FieldType ).Min, ( ( FTInt ) field.FieldType ).Max ) },
          Converter = new IntNullableConverter()
        };
    }

    private static FieldTypeManager GetIntNullableFieldTypeManager(IField field)
    {
      return new FieldTypeManager() { Converter = new IntNullableConverter() };
    }

    private static FieldTypeManager GetIntTimeFieldTypeManager(IField field, object parameter)
    {
      var format = "hh:mm";

      // Only an object whose exact type is string overrides the format. For example, "HH:mm:ss" is
      // used as given, while 5 or null keep "hh:mm".
      if (parameter != null && parameter.GetType() == typeof(string)) format = (string)parameter;

      return new FieldTypeManager()
        {
          Converter = new IntTimeConverter(),
          ConverterParameter = format,
          ValidationRules = { new IntTimeValidationRule ( ( ( FTInt ) field.FieldType ).Min, ( ( FTInt ) field.FieldType ).Max, format ) }
        };
    }

    private static FieldTypeManager GetIntTimeFieldTypeManager(IField field)
    {
      var format = "hh:mm";

      // Passing "hh:mm" explicitly gives the same result as calling the two-argument overload with
      // a null parameter.
      return GetIntTimeFieldTypeManager(field, format);
    }

    private static FieldTypeManager GetStringFieldTypeManager(IField field)
    {
      // Allowed length runs from 0 up to the field type's MaxLength.
      return new FieldTypeManager(new StringValidationRule(0, ((FTString)field.FieldType).MaxLength));
    }

    private static FieldTypeManager GetDateTimeFieldTypeManager(IField field)
    {
      return new FieldTypeManager()
        {
          Converter = new DateTimeConverter(),
          ConverterParameter = DateTimeTypeConverter.Date,
          ValidationRules = { new DateTimeValidationRule() }
        };
    }

    private static FieldTypeManager GetColorFieldTypeManager()
    {
      // Colour managers need nothing from the field, so none is passed.
      return new FieldTypeManager(new ColorConverter());
    }

    private static FieldTypeManager GetSolidColorBrushFieldTypeManager()
    {
      return new FieldTypeManager(new SolidColorBrushConvert());
    }
  }
}
