/*
 * Builds the filter operators offered for a field type and evaluates them on pairs of values.
 * GetConditionOperators picks an operator set by a type-name key. CreateConditionOperator makes
 * each operator with an internal name, a symbol from the application settings, a label of
 * localized text plus that symbol, and one verify callback. The resource dictionary is kept in a
 * static field that every label and the lookup error message read, so GetConditionOperators must
 * run before the others use it, and the most recent dictionary applies to all later lists. The
 * verify functions choose their comparison by the runtime type name of the left value.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
    public static class FilterManager
    {
        /// <summary>
        /// Set on every GetConditionOperators call and read by all private builders; it is shared
        /// by every caller, so lists built afterwards use the last dictionary passed in.
        /// </summary>
        private static System.Windows.ResourceDictionary _resources;

        public static List<ConditionOperator> GetConditionOperators(string type, System.Windows.ResourceDictionary resources)
        {
            _resources = resources;

            // Keys are matched case-sensitively, so "Int" or "Double" fall to the default branch.
            // Numeric, date and time keys share the six ordering operators, and "reference" gets
            // the text operators.
            switch (type)
            {
                case "bool":
                    return GetBoolConditionOperators();
                case "string":
                    return GetStringConditionOperators();
                case "int":
                case "int?":
                    return GetNumericConditionOperators();
                case "decimal":
                case "decimal?":
                    return GetNumericConditionOperators();
                case "double":
                case "double?":
                    return GetNumericConditionOperators();
                case "float":
                    return GetNumericConditionOperators();
                case "dateTime":
                    return GetNumericConditionOperators();
                case "date":
                    return GetNumericConditionOperators();
                case "intTime":
                    return GetNumericConditionOperators();
                case "solidColorBrush":
                case "color":
                    return GetColorConditionOperators();
                case "reference":
                    return GetStringConditionOperators();
                default:
                    // Any unrecognised key, including null, gets only equal and different.
                    return GetBasicConditionOperators();
            }
        }

        /// <summary>
        /// Return a condition operator by it's symbol
        /// </summary>
        public static ConditionOperator GetConditionOperator(string symbol, string type, System.Windows.ResourceDictionary resources)
        {
            // A fresh list is built on each call, so the operator returned is a new instance with
            // its own callback.
            List<ConditionOperator> conditions = GetConditionOperators(type, resources);
            foreach (ConditionOperator condition in conditions)
            {
                // Matching is on the settings symbol, not the internal name, and is
                // case-sensitive. For type "int", ">" returns the bigger operator, while for
                // "bool" it finds nothing and throws. If two symbols were the same, the first in
                // list order would win.
                if (condition.Symbol == symbol)
                {
                    return condition;
                }
            }
            // The message text is read from the stored dictionary, which the call above has just
            // set.
            throw new Exception(_resources["conditionOperatorError"].ToString());
        }

        /// <summary>
        /// Same two operators as the bool and color sets.
        /// </summary>
        private static List<ConditionOperator> GetBasicConditionOperators()
        {
            List<ConditionOperator> operators = new List<ConditionOperator>();
            operators.Add(CreateConditionOperator("equal"));
            operators.Add(CreateConditionOperator("different"));
            return operators;
        }


        /// <summary>
        /// List order is the order GetConditionOperator scans when looking up a symbol.
        /// </summary>
        private static List<ConditionOperator> GetNumericConditionOperators()
        {
            List<ConditionOperator> operators = new List<ConditionOperator>();
            operators.Add(CreateConditionOperator("equal"));
            operators.Add(CreateConditionOperator("different"));
            operators.Add(CreateConditionOperator("bigger"));
            operators.Add(CreateConditionOperator("less"));
            operators.Add(CreateConditionOperator("biggerOrEqual"));
            operators.Add(CreateConditionOperator("lessOrEqual"));
            return operators;
        }

        private static List<ConditionOperator> GetStringConditionOperators()
        {
            List<ConditionOperator> operators = new List<ConditionOperator>();
            operators.Add(CreateConditionOperator("equal"));
            operators.Add(CreateConditionOperator("different"));
            // Text keeps the bigger and less operators with their symbols and callbacks, but
            // relabels them as after and before through the two-argument overload.
            operators.Add(CreateConditionOperator("bigger", _resources["conditionOperatorAfterThan"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorBiggerThan + ")"));
            operators.Add(CreateConditionOperator("less", _resources["conditionOperatorBeforeThan"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorLessThan + ")"));
            operators.Add(CreateConditionOperator("biggerOrEqual", _resources["conditionOperatorAfterOrEqual"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorBiggerOrEqual + ")"));
            operators.Add(CreateConditionOperator("lessOrEqual", _resources["conditionOperatorBeforeOrEqual"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorLessOrEqual + ")"));
            operators.Add(CreateConditionOperator("startsWith"));
            operators.Add(CreateConditionOperator("contains"));
            return operators;
        }

        private static List<ConditionOperator> GetBoolConditionOperators()
        {
            List<ConditionOperator> operators = new List<ConditionOperator>();
            operators.Add(CreateConditionOperator("equal"));
            operators.Add(CreateConditionOperator("different"));
            return operators;
        }

        private static List<ConditionOperator> GetColorConditionOperators()
        {
            List<ConditionOperator> operators = new List<ConditionOperator>();
            operators.Add(CreateConditionOperator("equal"));
            operators.Add(CreateConditionOperator("different"));
            return operators;
        }

        /// <summary>
        /// Works only for names the one-argument overload knows; for any other name that overload
        /// returns null and setting Label throws.
        /// </summary>
        private static ConditionOperator CreateConditionOperator(string conditionName, string renameLabel)
        {
            // Takes the operator with its default label and callback, then replaces only the
            // label.
            ConditionOperator conditionOperator = CreateConditionOperator(conditionName);
            conditionOperator.Label = renameLabel;
            return conditionOperator;
        }

        /// <summary>
        /// Returns null for an unknown name. Each operator is new, so += attaches exactly one
        /// verify callback. A label is "&lt;localized text&gt; (&lt;symbol&gt;)", for example the
        /// equal text followed by " (=)" with the default settings.
        /// </summary>
        private static ConditionOperator CreateConditionOperator(string conditionName)
        {
            ConditionOperator conditionOperator = null;

            switch (conditionName)
            {
                case "equal":
                    conditionOperator = new ConditionOperator("equal", Properties.Settings.Default.ConditionOperatorEqual, _resources["conditionOperatorEqual"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorEqual + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(EqualVerify);
                    break;
                case "different":
                    conditionOperator = new ConditionOperator("different", Properties.Settings.Default.ConditionOperatorDiferent, _resources["conditionOperatorDiferent"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorDiferent + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(DiferentVerify);
                    break;
                case "bigger":
                    conditionOperator = new ConditionOperator("bigger", Properties.Settings.Default.ConditionOperatorBiggerThan, _resources["conditionOperatorBiggerThan"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorBiggerThan + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(BiggerThanVerify);
                    break;
                case "less":
                    conditionOperator = new ConditionOperator("less", Properties.Settings.Default.ConditionOperatorLessThan, _resources["conditionOperatorLessThan"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorLessThan + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(LessThanVerify);
                    break;
                case "biggerOrEqual":
                    conditionOperator = new ConditionOperator("biggerOrEqual", Properties.Settings.Default.ConditionOperatorBiggerOrEqual, _resources["conditionOperatorBiggerOrEqual"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorBiggerOrEqual + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(BiggerOrEqualVerify);
                    break;
                case "lessOrEqual":
                    conditionOperator = new ConditionOperator("lessOrEqual", Properties.Settings.Default.ConditionOperatorLessOrEqual, _resources["conditionOperatorLessOrEqual"].ToString() + "( " + Properties.Settings.Default.ConditionOperatorLessOrEqual + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(LessOrEqualVerify);
                    break;
                case "startsWith":
                    conditionOperator = new ConditionOperator("startsWith", Properties.Settings.Default.ConditionOperatorStartsWith, _resources["conditionOperatorStartsWith"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorStartsWith + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(StartsWithVerify);
                    break;
                case "contains":
                    conditionOperator = new ConditionOperator("contains", Properties.Settings.Default.ConditionOperatorContains, _resources["conditionOperatorContains"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorContains + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(ContainsVerify);
                    break;
                case "matches":
                    conditionOperator = new ConditionOperator("matches", Properties.Settings.Default.ConditionOperatorMatches, _resources["conditionOperatorMatches"].ToString() + " (" + Properties.Settings.Default.ConditionOperatorMatches + ")");
                    conditionOperator.VerifyCallback += new ConditionOperator.VerifyDelegate(MatchesVerify);
                    break;
            }

            return conditionOperator;
        }

        #region Verify Conditions

        /// <summary>
        /// Two nulls count as equal and one null as unequal; otherwise the runtime type name of the
        /// left value picks the comparison. Boxed nullable values report their underlying name,
        /// such as Int32 or Double.
        /// </summary>
        private static bool EqualVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null))
            {
                return false;
            }
            else if (leftValue == null && rightValue == null)
            {
                return true;
            }

            switch (type)
            {
                case "Int?":
                case "Int":
                    // Boxed Equals also compares types, so an int 5 against an int 5 is true, but
                    // an int 5 against a double 5.0 is false rather than an error.
                    return leftValue.Equals(rightValue);
                case "Int32":
                    return leftValue.Equals(rightValue);
                case "Decimal":
                case "Decimal?":
                    return leftValue.Equals(rightValue);
                case "Double":
                case "Double?":
                    return leftValue.Equals(rightValue);
                case "Float":
                case "Single":
                    return leftValue.Equals(rightValue);
                case "Boolean":
                    return leftValue.Equals(rightValue);
                case "DateTime":
                    // Compares the full value including time of day, unlike the ordering checks,
                    // which compare only the Date part.
                    return leftValue.Equals(rightValue);
                case "String":
                    // Case-insensitive through ToLower with the current culture, so "Abc" equals
                    // "aBC"; a right value that is not a string makes the cast throw.
                    return ((string)leftValue).ToLower().Equals((((string)rightValue).ToLower()));
                case "SolidColorBrush":
                    SolidColorBrush leftBrush = (SolidColorBrush)leftValue;
                    SolidColorBrush rightBrush = (SolidColorBrush)rightValue;
                    // Only red, green and blue are compared, so brushes that differ just in alpha
                    // or Opacity count as equal.
                    if (leftBrush.Color.R == rightBrush.Color.R && leftBrush.Color.G == rightBrush.Color.G && leftBrush.Color.B == rightBrush.Color.B)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case "Color":
                    Color leftColor = (Color)leftValue;
                    Color rightColor = (Color)rightValue;
                    // Alpha is ignored here as well; colors with the same RGB but different
                    // transparency are equal.
                    if (leftColor.R != rightColor.R || leftColor.G != rightColor.G || leftColor.B != rightColor.B)
                    {
                        return false;
                    }
                    return true;
                default:
                    // Any other runtime type, such as Int16 or Int64, ends up here and
                    // throws.
                    throw new Exception();
            }
        }

        /// <summary>
        /// Plain negation of EqualVerify, so two nulls give false, one null gives true, and types
        /// that EqualVerify rejects throw here too.
        /// </summary>
        private static bool DiferentVerify(object leftValue, object rightValue)
        {
            if (EqualVerify(leftValue, rightValue) == true) { return false; } else { return true; }
        }

        /// <summary>
        /// True only when left is strictly greater than right. Any null input gives false, even
        /// when both are null. The right value is cast to the left value's type, so it must be
        /// boxed as the same type; an int on the left with a double on the right makes the cast
        /// throw.
        /// </summary>
        private static bool BiggerThanVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            // Int16 is listed here, but unboxing a boxed short as int throws.
            switch (leftValue.GetType().Name)
            {
                case "Int?":
                case "Int":
                case "Int16":
                case "Int32":
                    if ((int)leftValue <= (int)rightValue) { return false; }
                    break;
                case "Double":
                case "Double?":
                    if ((double)leftValue <= (double)rightValue) { return false; }
                    break;
                case "Decimal":
                case "Decimal?":
                    if ((decimal)leftValue <= (decimal)rightValue) { return false; }
                    break;
                case "Float":
                case "Single":
                    if ((float)leftValue <= (float)rightValue) { return false; }
                    break;
                case "DateTime":
                    var dateLeft = (DateTime)leftValue;
                    var dateRight = (DateTime)rightValue;
                    // Only the calendar day counts: on the same day, 17:00 is not bigger than
                    // 08:00, though EqualVerify calls them unequal.
                    if (dateLeft.Date <= dateRight.Date) { return false; }
                    break;
                case "String":
                    string stringLeft = ((string)leftValue).ToLower();
                    string stringRight = ((string)rightValue).ToLower();
                    // Text ordering is an ordinal comparison of the lowered strings. "zeta" > "abc"
                    // is true, and an empty left value is never bigger.
                    if (string.CompareOrdinal(stringLeft, stringRight) <= 0) { return false; }
                    break;
                default:
                    throw new Exception();
            }
            return true;
        }

        /// <summary>
        /// True only when left is strictly less than right; any null gives false, and the right
        /// value must be boxed as the same type as the left.
        /// </summary>
        private static bool LessThanVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "Int?":
                case "Int32":
                    // An int 3 against an int 5 reaches the end and returns true; an int 5 against
                    // an int 5 returns false here.
                    if ((int)leftValue >= (int)rightValue) { return false; }
                    break;
                case "Double":
                case "Double?":
                    if ((double)leftValue >= (double)rightValue) { return false; }
                    break;
                case "Decimal":
                case "Decimal?":
                    if ((decimal)leftValue >= (decimal)rightValue) { return false; }
                    break;
                case "Float":
                case "Single":
                    if ((float)leftValue >= (float)rightValue) { return false; }
                    break;
                case "DateTime":
                    var dateLeft = (DateTime)leftValue;
                    var dateRight = (DateTime)rightValue;
                    // Same-day values compare equal here, so 08:00 is not less than 17:00 on one
                    // day.
                    if (dateLeft.Date >= dateRight.Date) { return false; }
                    break;
                case "String":
                    string stringLeft = ((string)leftValue).ToLower();
                    string stringRight = ((string)rightValue).ToLower();
                    // The lowered strings are compared ordinally.
                    // For example, "apple" < "xyz" and "apple" < "xa" both hold.
                    if (string.CompareOrdinal(stringLeft, stringRight) >= 0) { return false; }
                    break;
                default:
                    throw new Exception();
            }
            return true;
        }

        /// <summary>
        /// Any null gives false, so two nulls fail here even though EqualVerify treats them as
        /// equal.
        /// </summary>
        private static bool BiggerOrEqualVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "Int?":
                case "Int32":
                    if ((int)leftValue < (int)rightValue) { return false; }
                    break;
                case "Double":
                case "Double?":
                    if ((double)leftValue < (double)rightValue) { return false; }
                    break;
                case "Decimal":
                case "Decimal?":
                    if ((decimal)leftValue < (decimal)rightValue) { return false; }
                    break;
                case "Float":
                case "Single":
                    if ((float)leftValue < (float)rightValue) { return false; }
                    break;
                case "DateTime":
                    var dateLeft = (DateTime)leftValue;
                    var dateRight = (DateTime)rightValue;
                    // With only the day compared, 08:00 counts as bigger-or-equal to 17:00 on the
                    // same day.
                    if (dateLeft.Date < dateRight.Date) { return false; }
                    break;
                case "String":
                    string stringLeft = ((string)leftValue).ToLower();
                    string stringRight = ((string)rightValue).ToLower();
                    // The lowered strings are compared ordinally.
                    // "b" >= "ab" holds, but "b" >= "bc" fails.
                    if (string.CompareOrdinal(stringLeft, stringRight) < 0) { return false; }
                    break;
                default:
                    throw new Exception();
            }
            return true;
        }

        /// <summary>
        /// Mirrors BiggerOrEqualVerify with the opposite test; any null gives false, and the right
        /// value must share the left value's boxed type.
        /// </summary>
        private static bool LessOrEqualVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "Int?":
                case "Int32":
                    if ((int)leftValue > (int)rightValue) { return false; }
                    break;
                case "Double":
                case "Double?":
                    if ((double)leftValue > (double)rightValue) { return false; }
                    break;
                case "Decimal":
                case "Decimal?":
                    if ((decimal)leftValue > (decimal)rightValue) { return false; }
                    break;
                case "Float":
                case "Single":
                    if ((float)leftValue > (float)rightValue) { return false; }
                    break;
                case "DateTime":
                    var dateLeft = (DateTime)leftValue;
                    var dateRight = (DateTime)rightValue;
                    // Two times on the same day pass in either order, because only Date is
                    // compared.
                    if (dateLeft.Date > dateRight.Date) { return false; }
                    break;
                case "String":
                    string stringLeft = ((string)leftValue).ToLower();
                    string stringRight = ((string)rightValue).ToLower();
                    // The lowered strings are compared ordinally.
                    // "a" <= "ab" holds, but "c" <= "ab" fails.
                    if (string.CompareOrdinal(stringLeft, stringRight) > 0) { return false; }
                    break;
                default:
                    throw new Exception();
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive prefix test on strings only; any null gives false, and a left value of
        /// another type throws.
        /// </summary>
        private static bool StartsWithVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "String":
                    string stringLeft = ((string)leftValue).ToLower();
                    string stringRight = ((string)rightValue).ToLower();
                    // Walks the prefix character by character. An empty right value matches
                    // everything, a longer right value fails at the length check, and "Hello"
                    // against "HE" compares "he" with "he" and returns true.
                    for (int i = 0; i < stringRight.Length; i++)
                    {
                        if (i >= stringLeft.Length || stringLeft[i] != stringRight[i])
                        {
                            return false;
                        }
                    }
                    break;
                default:
                    throw new Exception();
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive substring test on strings only; any null gives false, and an empty
        /// right value always matches.
        /// </summary>
        private static bool ContainsVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "String":
                    // "Filter Value" against "ER V" lowers both to "filter value" and "er v",
                    // which is found, so the result is true.
                    return ((string)leftValue).ToLower().Contains(((string)rightValue).ToLower());
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Exact text equality on strings; unlike EqualVerify, it does not lower either side.
        /// </summary>
        private static bool MatchesVerify(object leftValue, object rightValue)
        {
            string type = string.Empty;

            if (leftValue != null && rightValue != null)
            {
                type = leftValue.GetType().Name;
            }
            else if ((leftValue == null && rightValue != null) || (leftValue != null && rightValue == null) || (leftValue == null && rightValue == null))
            {
                return false;
            }

            switch (leftValue.GetType().Name)
            {
                case "String":
                    string stringLeft = ((string)leftValue);
                    string stringRight = ((string)rightValue);
                    // string.Equals(string) is an ordinal, case-sensitive comparison, so "Abc"
                    // against "abc" is false.
                    return stringLeft.Equals(stringRight);
                default:
                    throw new Exception();
            }
        }

        #endregion
    }
}
