/*
 * Builds a tree of ProcedureTreeViewItem nodes from a formula string, and supplies localized names
 * and descriptions for parser operators and functions. AddProcedureTree runs the pipeline in a
 * fixed order. GetAllOrdened splits the text into tokens. DefineSubExpressions folds each
 * parenthesized group or function call, innermost first, into a nested List<object>.
 * DefineStackForTree then recurses into those lists and regroups tokens by operator precedence
 * into prefix lists of the form [operator, operand, ...]. The class keeps no state of its own:
 * each list is passed in and changed in place, and operator and function symbols are fetched from
 * DynamicVisualValidation on every check.
 */
using LanvoLor.BusinessLogic.Validation;
using System;
using System.Collections.Generic;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    public static class ParserManager
    {
        /// <summary>
        /// Matches HelpString exactly (case and spaces included) against the listed templates. It
        /// loads the matching format string from the WPF Application.Current.Resources dictionary
        /// and substitutes HelpString as argument {0}. Any HelpString not listed returns the
        /// object's own Description unchanged, so each listed resource key must exist in the
        /// application resources.
        /// </summary>
        public static string GetDescriptionResource(MTParserObject mTParserObject)
        {
            switch (mTParserObject.HelpString)
            {
                #region OPERATORS
                case "x | y":
                    // For example, a HelpString of "x | y" fills {0} in the MTParser_OrOperator
                    // text with "x | y", so the description can quote the exact usage pattern.
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_OrOperator"].ToString(), mTParserObject.HelpString);
                case "x != y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_DifferentOperator"].ToString(), mTParserObject.HelpString);
                case "x + y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_AddOperator"].ToString(), mTParserObject.HelpString);
                case "+x":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_AddSingOperator"].ToString(), mTParserObject.HelpString);
                case "x & y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_AndOperator"].ToString(), mTParserObject.HelpString);
                case "x / y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_DivisionOperator"].ToString(), mTParserObject.HelpString);
                case "x == y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_EqualOperator"].ToString(), mTParserObject.HelpString);
                case "x ^ y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ExponencialOperator"].ToString(), mTParserObject.HelpString);
                case "x >= y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_GreaterEqualThanOperator"].ToString(), mTParserObject.HelpString);
                case "x > y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_GreaterThanOperator"].ToString(), mTParserObject.HelpString);
                case "x <= y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_LesserEqualThanOperator"].ToString(), mTParserObject.HelpString);
                case "x < y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_LesserThanOperator"].ToString(), mTParserObject.HelpString);
                case "x - y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_MinusOperator"].ToString(), mTParserObject.HelpString);
                case "-x":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_MinusSignOperator"].ToString(), mTParserObject.HelpString);
                case "x % y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ModuloOperator"].ToString(), mTParserObject.HelpString);
                case "x * y":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_MultiplyOperator"].ToString(), mTParserObject.HelpString);
                case "!x":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_NotOperator"].ToString(), mTParserObject.HelpString);
                #endregion
                #region FUNCTIONS
                case "abs(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ABSOperator"].ToString(), mTParserObject.HelpString);
                case "acos(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ArcCosOperator"].ToString(), mTParserObject.HelpString);
                case "asin(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ArcSinOperator"].ToString(), mTParserObject.HelpString);
                case "atan(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_ArcTangentOperator"].ToString(), mTParserObject.HelpString);
                case "avg(v1,v2,v3,...)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_AVGOperator"].ToString(), mTParserObject.HelpString);
                case "bin(binNumber)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_BinOperator"].ToString(), mTParserObject.HelpString);
                case "ceil(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_CeilOperator"].ToString(), mTParserObject.HelpString);
                case "cos(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_CosOperator"].ToString(), mTParserObject.HelpString);
                case "fact(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_FactorialOperator"].ToString(), mTParserObject.HelpString);
                case "floor(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_FloorOperator"].ToString(), mTParserObject.HelpString);
                case "hex(hexNumber)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_HexOperator"].ToString(), mTParserObject.HelpString);
                case "cosh(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_HyperbolicCosOperator"].ToString(), mTParserObject.HelpString);
                case "sinh(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_HyperbolicSinOperator"].ToString(), mTParserObject.HelpString);
                case "tanh(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_HyperbolicTangentOperator"].ToString(), mTParserObject.HelpString);
                case "if(condition, val1, val2)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_IfOperator"].ToString(), mTParserObject.HelpString);
                case "isFinite(value)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_IsFiniteOperator"].ToString(), mTParserObject.HelpString);
                case "isNan(value)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_IsNaNOperator"].ToString(), mTParserObject.HelpString);
                case "log10(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_LogarithmBase10Operator"].ToString(), mTParserObject.HelpString);
                case "log(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_LogarithmOperator"].ToString(), mTParserObject.HelpString);
                // The three max cases (and the three min cases below) are told apart only by the
                // exact argument text in HelpString, so each arity gets its own resource.
                case "max(x,y,z)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_Max3Operator"].ToString(), mTParserObject.HelpString);
                case "max(x,y)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_Max2Operator"].ToString(), mTParserObject.HelpString);
                case "max(v1,v2,v3,...)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_MaxNOperator"].ToString(), mTParserObject.HelpString);
                case "min(x,y,z)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_Min3Operator"].ToString(), mTParserObject.HelpString);
                case "min(x,y)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_Min2Operator"].ToString(), mTParserObject.HelpString);
                case "min(v1,v2,v3,...)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_MinNOperator"].ToString(), mTParserObject.HelpString);
                case "rand()":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_RandOperator"].ToString(), mTParserObject.HelpString);
                case "rand(min, max)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_RandMinMaxOperator"].ToString(), mTParserObject.HelpString);
                case "round(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_RoundOperator"].ToString(), mTParserObject.HelpString);
                case "sin(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_SinOperator"].ToString(), mTParserObject.HelpString);
                case "sqrt(x)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_SquareOperator"].ToString(), mTParserObject.HelpString);
                case "sum(v1,v2,v3,...)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_SumOperator"].ToString(), mTParserObject.HelpString);
                case "tan(rad)":
                    return string.Format(System.Windows.Application.Current.Resources["MTParser_TangentOperator"].ToString(), mTParserObject.HelpString);
                #endregion
                // Operators and functions without a listed template fall back to the description
                // the parser object already carries.
                default:
                    return mTParserObject.Description;
            }
        }
        /// <summary>
        /// Returns the short display name for an operator, looked up by exact HelpString. This is
        /// the name GetDescription places in front of the symbol when it builds a tree node header.
        /// Unlisted entries return Description instead of a name.
        /// </summary>
        public static string GetNameResource(MTParserObject mTParserObject)
        {
            switch (mTParserObject.HelpString)
            {
                #region OPERATORS
                // Parentheses are returned as literal text and are not looked up in the resources.
                case "(":
                    return "(";
                case ")":
                    return ")";
                case "x != y":
                    return System.Windows.Application.Current.Resources["MTParser_DifferentOperatorName"].ToString();
                case "x + y":
                    return System.Windows.Application.Current.Resources["MTParser_AddOperatorName"].ToString();
                case "+x":
                    return System.Windows.Application.Current.Resources["MTParser_AddSingOperatorName"].ToString();
                case "x & y":
                    return System.Windows.Application.Current.Resources["MTParser_AndOperatorName"].ToString();
                case "x / y":
                    return System.Windows.Application.Current.Resources["MTParser_DivisionOperatorName"].ToString();
                case "x == y":
                    return System.Windows.Application.Current.Resources["MTParser_EqualOperatorName"].ToString();
                case "x ^ y":
                    return System.Windows.Application.Current.Resources["MTParser_ExponencialOperatorName"].ToString();
                case "x >= y":
                    return System.Windows.Application.Current.Resources["MTParser_GreaterEqualThanOperatorName"].ToString();
                case "x > y":
                    return System.Windows.Application.Current.Resources["MTParser_GreaterThanOperatorName"].ToString();
                case "x <= y":
                    return System.Windows.Application.Current.Resources["MTParser_LesserEqualThanOperatorName"].ToString();
                case "x < y":
                    return System.Windows.Application.Current.Resources["MTParser_LesserThanOperatorName"].ToString();
                case "x - y":
                    return System.Windows.Application.Current.Resources["MTParser_MinusOperatorName"].ToString();
                case "-y":
                    return System.Windows.Application.Current.Resources["MTParser_MinusSignOperatorName"].ToString();
                case "x % y":
                    return System.Windows.Application.Current.Resources["MTParser_ModuloOperatorName"].ToString();
                case "x * y":
                    return System.Windows.Application.Current.Resources["MTParser_MultiplyOperatorName"].ToString();
                case "!x":
                    return System.Windows.Application.Current.Resources["MTParser_NotOperatorName"].ToString();
                #endregion                
                default:
                    return mTParserObject.Description;
            }
        }

        /// <summary>
        /// Searches the operator list in order for the first entry whose Symbol equals op, and
        /// formats it as "Name(Symbol)". For example, "+" with an AddOperatorName text of "Add"
        /// gives "Add(+)". Function names and operands find no match and come back as passed in.
        /// Both return paths yield a string even though the declared type is object.
        /// </summary>
        internal static object GetDescription(string op)
        {
            // The operator list is fetched again on every call, so each tree header costs one full
            // lookup.
            List<MTParserObject> mtParserObjectsList = DynamicVisualValidation.GetAllOperators();


            foreach (MTParserObject mtParserObject in mtParserObjectsList)
            {
                if (op == mtParserObject.Symbol)
                {
                    return string.Format("{0}({1})", GetNameResource(mtParserObject), mtParserObject.Symbol);
                }
            }
            return op;
        }

        /// <summary>
        /// Gives each operator a rank; a higher rank binds tighter because DefineStackForTree
        /// groups the highest-ranked operator first. For a*b+c, "*" (600) is grouped before "+"
        /// (500). Unlisted text gets 0, which is still above GetHigherOperator's starting value of
        /// -1, so an unlisted operator on its own is still chosen.
        /// </summary>
        private static int GetPrecedenteByOperator(string value)
        {
            switch (value)
            {
                case "+":
                case "-":
                    return 500;
                case "|":
                    return 100;
                case "&":
                    return 200;
                case "==":
                case "!=":
                    return 300;
                case "<=":
                case ">=":
                case ">":
                case "<":
                    return 400;
                case "^":
                    return 700;
                case "*":
                case "%":
                case "/":
                    return 600;
                case "(":
                case ")":
                    // Parentheses rank above every arithmetic operator.
                    return 800;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses a substring test rather than equality, so a single character that appears inside
        /// any operator symbol counts as an operator. GetAllOrdened relies on this: when a lone
        /// "&lt;" or "=" is accepted, it can then test the two-character form such as "&lt;=" or
        /// "==".
        /// </summary>
        public static bool IsOperator(string value)
        {           
            List<MTParserObject> mtParserObjectsList = DynamicVisualValidation.GetAllOperators();
            foreach (MTParserObject mtParserObject in mtParserObjectsList)
            {
                if (mtParserObject.Symbol.Contains(value))
                {
                    return true;
                }
            }            
            return false;            
        }

        /// <summary>
        /// Collects operator tokens from the top level only, left to right, keeping duplicates.
        /// Nested lists are skipped, so operators inside folded subexpressions are not counted
        /// here.
        /// </summary>
        private static List<string> GetOperators(List<object> expressionObjectList)
        {
            List<string> operators = new List<string>();
            foreach (object objectItem in expressionObjectList)
            {
                if (objectItem is string &&
                    (IsOperator((string)objectItem)))
                {
                    operators.Add((string)objectItem);
                }
            }
            return operators;
        }

        /// <summary>
        /// Scans only inside a function's parentheses. Starting at functionIndex + 2 skips the
        /// function name and its "(" token, and the close index itself is excluded. For [sum, (, a,
        /// +, b, )] with indexes 0 and 5, positions 2 to 4 are scanned, giving ["+"].
        /// </summary>
        private static List<string> GetOperators(int functionIndex, int functionCloseBranchetIndex, List<object> expressionObjectList)
        {
            List<string> operators = new List<string>();
            for (int i = functionIndex + 2; i < functionCloseBranchetIndex; i++)
            {
                if (expressionObjectList[i] is string &&
                    (IsOperator((string)expressionObjectList[i])))
                {
                    operators.Add((string)expressionObjectList[i]);
                }
            }
            return operators;
        }

        /// <summary>
        /// Returns the operator with the highest rank from GetPrecedenteByOperator. The strict
        /// comparison keeps the first one seen when ranks tie, so for ["-", "+"] it returns "-". An
        /// empty list returns string.Empty.
        /// </summary>
        private static string GetHigherOperator(List<string> operatorsList)
        {
            string operatorReturn = string.Empty;
            int max = -1;
            int value;
            foreach (string op in operatorsList)
            {
                value = GetPrecedenteByOperator(op);
                if (max < value)
                {
                    operatorReturn = op;
                    max = value;
                }
            }
            return operatorReturn;
        }

        /// <summary>
        /// Unlike IsOperator, this requires the whole token to equal a function Symbol, so a
        /// partial name is not treated as a function.
        /// </summary>
        public static bool IsFunction(string value)
        {
            List<MTParserObject> mtParserObjectsList = DynamicVisualValidation.GetAllFunctions();

            foreach (MTParserObject mtParserObject in mtParserObjectsList)
            {
                if (mtParserObject.Symbol.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects top-level tokens that are function names, in order and with duplicates.
        /// </summary>
        private static List<string> GetFunctions(List<object> expressionObjectList)
        {
            List<string> functions = new List<string>();
            foreach (object objectItem in expressionObjectList)
            {
                if (objectItem is string &&
                    (IsFunction((string)objectItem)))
                {
                    functions.Add((string)objectItem);
                }
            }
            return functions;
        }

        /// <summary>
        /// Copies the tokens into a List&lt;object&gt; so that later steps can replace runs of
        /// tokens with nested lists placed beside plain strings.
        /// </summary>
        private static List<object> ConvertToListObject(List<string> expressionInList)
        {
            List<object> returnStack = new List<object>();
            foreach (string value in expressionInList)
            {
                returnStack.Add(value);
            }
            return returnStack;
        }

        /// <summary>
        /// Splits the formula into operand and operator tokens. start_symbol holds the index of the
        /// last character of the most recent operator token, and each operand is the run of text
        /// between that index and the next operator character. For example, "a&lt;=b" gives ["a",
        /// "&lt;=", "b"] and "a+b" gives ["a", "+", "b"].
        /// </summary>
        public static List<string> GetAllOrdened(string procedure)
        {
            List<string> list = new List<string>();
            int end = -1;
            int start = -1;

            int start_symbol = -1;
            int start_unit = -1;

            // Spaces and CRLF line breaks are removed first, so "a + b" tokenizes the same as
            // "a+b", and operand tokens never contain spaces.
            procedure = procedure.Replace(" ", string.Empty);
            procedure = procedure.Replace("\r\n", string.Empty);

            for (int i = 0; i < procedure.Length; i++)
            {
                // end follows the last index visited. After the loop it points at the final
                // character, or stays -1 for an empty input.
                end = i;
                char c = procedure[i];

                bool itsVector = DynamicVisualValidation.IsVector(c);

                if (IsOperator(c.ToString()))
                {
                    // An operator directly after another operator, or at position 0, is added
                    // without flushing an operand, so "(" followed by "(" yields two tokens.
                    if (start_symbol == i - 1)
                    {
                        //START SYMBOL                        
                        start_symbol = i;
                        // Looks one character ahead for a two-character operator. When one is
                        // found, both characters form one token and the loop index skips the
                        // second character.
                        if (i + 1 < procedure.Length && IsOperator(string.Format("{0}{1}", c, procedure[i + 1])))
                        {
                            list.Add(string.Format("{0}{1}", c, procedure[i + 1]));
                            i++;
                            start_symbol = i;
                        }
                        else
                        {
                            list.Add(c.ToString());
                        }
                    }
                    else
                    {
                        if (start != -1)
                        {
                            end = start;
                            start = -1;
                        }

                        // Takes the operand that lies between the previous operator and this one.
                        // In "ab+c", the "+" at index 2 with start_symbol -1 gives Substring(0, 2)
                        // = "ab". After that "+", start_symbol is 2, so a later operator at index
                        // 5 would give Substring(3, 2).
                        string value = procedure.Substring(start_symbol + 1, end - (start_symbol != -1 ? start_symbol + 1 : 0));
                        if (start_symbol + 1 != start_unit)
                        {
                            list.Add(value);
                        }
                        start_symbol = i;
                        start_unit = -1;
                        bool twoChars = false;
                        // After an operand is emitted, the operator itself is checked for a
                        // two-character form. If one is found, start_symbol is moved onto its
                        // second character so the next operand starts right after it.
                        if (i + 1 < procedure.Length)
                        {
                            char c2 = procedure[i + 1];
                            string sNumber = string.Format("{0}{1}", c, c2);

                            if (IsOperator(sNumber))
                            {
                                list.Add(sNumber);
                                i++;
                                twoChars = true;
                                start_symbol = i;

                            }
                        }
                        if (!twoChars)
                        {
                            list.Add(c.ToString());
                        }
                    }
                }
            }
            // If no operator character was seen, the whole string becomes one token: "abc" gives
            // ["abc"], and an empty formula gives a single token of length 0.
            if (start_symbol == -1)
            {
                string value = procedure.Substring(start_symbol + 1, end - start_symbol);
                list.Add(value);
            }
            // Emits the trailing operand after the last operator. When the text ends with an
            // operator character, start_symbol + 1 equals Length and nothing is added, so "a+"
            // ends as ["a", "+"].
            if (start_symbol + 1 != procedure.Length)
            {
                if (start != -1)
                {
                    end = start - 1;
                }

                string value = procedure.Substring(start_symbol + 1, end - start_symbol);
                // When no operator was seen, start_symbol and start_unit are both -1. This test
                // then stops the whole-string token added above from being added a second time.
                if (start_symbol != start_unit)
                {
                    list.Add(value);
                }

            }

            return list;
        }

        /// <summary>
        /// Returns a root item whose header names the top operator or function and whose children
        /// are its operands. If no grouped list is found, a blank item is returned.
        /// </summary>
        public static ProcedureTreeViewItem AddProcedureTree(string procedure)
        {
            ProcedureTreeViewItem procedureTreeViewItem = new ProcedureTreeViewItem();

            List<string> expressionInList = GetAllOrdened(procedure.ToString());

            List<object> expressionObjectList = ConvertToListObject(expressionInList);

            // The order of these calls matters. DefineStackForTree only recurses into nested lists
            // created by DefineSubExpressions, and its parenthesis stripping expects each folded
            // group to begin with "(".
            DefineSubExpressions(expressionObjectList);
            DefineStackForTree(expressionObjectList);

            List<object> orderedList = null;
            if (expressionObjectList.Count > 0)
            {
                // The regrouped list may be wrapped in further single-element lists, as with [[+,
                // a, b, c]], so GetList descends to the first list that starts with a string.
                orderedList = GetList(expressionObjectList);

                if (orderedList != null && orderedList.Count > 0)
                {
                    // The cast holds because GetList only returns a list whose first element is a
                    // string. That element is the operator or function name that heads the tree.
                    procedureTreeViewItem.Header = GetDescription((string)orderedList[0]);
                    procedureTreeViewItem.IsRoot = true;
                    procedureTreeViewItem.IsExpanded = true;

                    // The name is removed so that only operands, either plain strings or nested
                    // lists, are passed on as children.
                    orderedList.RemoveAt(0);

                    procedureTreeViewItem.AddChildren(orderedList);
                }
            }

            return procedureTreeViewItem;
        }

        /// <summary>
        /// Follows the first element into nested lists until it reaches a list whose first element
        /// is a string, and returns that list. For [[+, a, b]] it returns [+, a, b]. An empty list
        /// at any depth returns null. Elements here are only strings or List&lt;object&gt;, which
        /// the cast depends on.
        /// </summary>
        private static List<object> GetList(List<object> originalList)
        {
            List<object> retorno = null;
            if (originalList.Count == 0)
            {
                return retorno;
            }
            if (originalList[0] is string)
            {
                retorno = originalList;
            }
            else if (originalList.Count > 0 && originalList != null)
            {
                retorno = GetList((List<object>)originalList[0]);
            }
            return retorno;

        }

        /// <summary>
        /// Rewrites an infix token list in place into prefix groups by precedence, after first
        /// doing the same inside every nested list. For example, [a, +, b, *, c] becomes [a, +, [*,
        /// b, c]] and then [+, a, [*, b, c]].
        /// </summary>
        private static void DefineStackForTree(List<object> expressionObjectList)
        {
            List<string> operators = GetOperators(expressionObjectList);
            List<string> functions = GetFunctions(expressionObjectList);


            // A group folded by DefineSubExpression starts with "(". Inner pairs were already
            // folded into deeper lists, so List.Remove, which drops the first occurrence, removes
            // this group's own outer pair. For a function-headed list the parentheses stay in the
            // list and are only dropped from the operator tracking.
            if (operators.Contains("(") || operators.Contains(")"))
            {
                if (expressionObjectList.Count > 0 && expressionObjectList[0] is string && !IsFunction((string)expressionObjectList[0]))
                {
                    expressionObjectList.Remove("(");
                    operators.Remove("(");
                    expressionObjectList.Remove(")");
                    operators.Remove(")");
                }
                else if (expressionObjectList.Count > 0 && expressionObjectList[0] is string && IsFunction((string)expressionObjectList[0]))
                {
                    operators.Remove("(");
                    operators.Remove(")");
                }
            }

            //"It does a recursive code that lock in the deeper level of the subexpression first, than it set up the tree like and order of operators precedence."
            foreach (object objValue in expressionObjectList)
            {
                if (objValue is List<object>)
                {
                    DefineStackForTree((List<object>)objValue);
                }
            }

            // The operator list is rebuilt after parentheses are removed and nested lists are
            // regrouped, so its counts match the current top-level tokens.
            operators = GetOperators(expressionObjectList);

            // Each pass groups every occurrence of the current highest-ranked operator before the
            // next rank is considered.
            while (operators.Count > 0)
            {
                string higherOperator = GetHigherOperator(operators);
                //"Since we do not want to mess up with indexes, update it the same time we delete or add elements".
                List<int> operatorIndexList = new List<int>();
                for (int i = 0; i < expressionObjectList.Count; i++)
                {
                    if (expressionObjectList[i] is string &&
                        ((string)expressionObjectList[i]) == higherOperator)
                    {
                        operatorIndexList.Add(i);
                    }
                }

                int iterationOperatorsCount = operators.Count;
                // Each call removes at least the rightmost recorded index from operatorIndexList,
                // so this inner loop ends once every occurrence has been grouped.
                while (operatorIndexList.Count > 0)
                {
                    DefineStackForTreeByOp(
                        higherOperator,
                        operatorIndexList,
                        operators,
                        expressionObjectList);
                }

                // If a whole pass removed nothing from operators, the method stops rather than
                // looping forever on the same operator.
                if (operators.Count == iterationOperatorsCount)
                {
                    return;
                }
            }





        }

        /// <summary>
        /// Replaces a function call spanning functionIndex (the name) to functionCloseBranchetIndex
        /// (its ")") with one group [name, arg, ...]. For [a, +, max, (, b, ",", c, )] with indexes
        /// 2 and 7, the result is [a, +, [max, b, c]].
        /// </summary>
        private static void DefineStackForTreeByFunction(
            string function,
            int functionIndex,
            int functionCloseBranchetIndex,
            List<string> functionList,
            List<object> expressionObjectList)
        {
            List<object> expressionContainedInFunction = new List<object>();

            List<string> operatorOnFunction = GetOperators(functionIndex, functionCloseBranchetIndex, expressionObjectList);

            List<int> indexsToBeRemoved = new List<int>();

            // Every position in the span is marked for removal, but "(", ")" and "," are left out
            // of the group, so only the name and its arguments remain.
            for (int i = functionIndex; i <= functionCloseBranchetIndex; i++)
            {
                indexsToBeRemoved.Add(i);
                if (expressionObjectList[i] is string)
                {
                    string tmp = (string)expressionObjectList[i];
                    if (tmp == "(" ||
                        tmp == ")" ||
                        tmp == ",")
                    {
                        continue;
                    }
                    expressionContainedInFunction.Add(tmp);
                }
                else
                {
                    expressionContainedInFunction.Add(expressionObjectList[i]);
                }
            }

            // Only the highest-ranked operator among the arguments is grouped here, in every place
            // it appears. An operator right after the function name takes DefineStackForTreeByOp's
            // unary path, so abs(-x) becomes [abs, [-, x]].
            if (operatorOnFunction.Count > 0)
            {
                string higherOperator = GetHigherOperator(operatorOnFunction);
                //"Since we do not want to mess up with indexes, update it the same time we delete or add elements".
                List<int> operatorIndexList = new List<int>();
                for (int i = 0; i < expressionContainedInFunction.Count; i++)
                {
                    if (expressionContainedInFunction[i] is string &&
                        ((string)expressionContainedInFunction[i]) == higherOperator)
                    {
                        operatorIndexList.Add(i);
                    }
                }

                while (operatorIndexList.Count > 0)
                {
                    DefineStackForTreeByOp(
                        higherOperator,
                        operatorIndexList,
                        operatorOnFunction,
                        expressionContainedInFunction);
                }

            }

            //"It sorts the index to be removed in the expression".
            indexsToBeRemoved.Sort();
            //"if it is the last function, replace all expression for the function itself".            
            if (expressionObjectList.Count - 1 == functionCloseBranchetIndex &&
                functionIndex == 0)
            {
                expressionObjectList.Clear();
                foreach (object tmpObj in expressionContainedInFunction)
                {
                    expressionObjectList.Add(tmpObj);
                }
            }
            else
            {
                //"Change depth order from back to front to keep indexes".
                for (int i = indexsToBeRemoved.Count - 1; i >= 0; i--)
                {
                    // The group is inserted at the function name's position. Every higher position
                    // has already been removed by then, so the remaining lower indexes are still
                    // correct.
                    int minFunctionIndexToBeRemoved = indexsToBeRemoved[i];
                    //paranthesis is removed as well.
                    if (minFunctionIndexToBeRemoved == functionIndex)
                    {
                        expressionObjectList.RemoveAt(minFunctionIndexToBeRemoved);
                        expressionObjectList.Insert(minFunctionIndexToBeRemoved, expressionContainedInFunction);
                    }
                    else
                    {
                        expressionObjectList.RemoveAt(minFunctionIndexToBeRemoved);
                    }
                }
            }
        }

        /// <summary>
        /// Groups the rightmost remaining occurrence of higherOperator with its neighbours into
        /// [op, left, right], and also absorbs earlier occurrences that sit two tokens apart. For
        /// [a, +, b, +, c], the indexes [1, 3] produce the single group [+, a, b, c]. Consumed
        /// indexes are removed from indexOperatorList, and one entry per operator grouped is
        /// removed from operatorList.
        /// </summary>
        private static void DefineStackForTreeByOp(
            string higherOperator,
            List<int> indexOperatorList,
            List<string> operatorList,
            List<object> expressionObjectList)
        {
            List<object> expressionContainedInFunction = new List<object>();
            List<int> indexsToBeRemoved = new List<int>();

            // Working from the rightmost occurrence means every remaining occurrence lies to its
            // left. Removing or replacing tokens at or beyond the left operand does not shift
            // those positions.
            int index = indexOperatorList.Count - 1;
            int minOperatorIndex = indexOperatorList[index];
            bool more = true;
            // An operator at index 0, or right after a function name, has no left operand. It is
            // dropped from the tracking lists and grouped with its right operand alone.
            if (minOperatorIndex == 0 ||
                (expressionObjectList[minOperatorIndex - 1] is string && IsFunction((string)expressionObjectList[minOperatorIndex - 1])))
            {
                indexOperatorList.Remove(minOperatorIndex);
                operatorList.Remove(higherOperator);
                // A list of only two items, such as [-, 3], is left as it is. [-, 3, +, 4] becomes
                // [[-, 3], +, 4], with the operand folded into the operator's slot.
                if (minOperatorIndex + 1 < expressionObjectList.Count && expressionObjectList.Count > 2)
                {
                    expressionObjectList[minOperatorIndex] = new List<object> { higherOperator, expressionObjectList[minOperatorIndex + 1] };
                    expressionObjectList.RemoveAt(minOperatorIndex + 1);
                }
                return;
            }
            expressionContainedInFunction.Insert(0, higherOperator);

            indexsToBeRemoved.Add(minOperatorIndex);
            operatorList.Remove(higherOperator);

            expressionContainedInFunction.Insert(1, expressionObjectList[minOperatorIndex - 1]);
            indexsToBeRemoved.Add(minOperatorIndex - 1);

            // A trailing operator has no right operand, so [a, +] builds the group [+, a].
            if (minOperatorIndex + 1 < expressionObjectList.Count)
            {
                expressionContainedInFunction.Insert(2, expressionObjectList[minOperatorIndex + 1]);
                indexsToBeRemoved.Add(minOperatorIndex + 1);
            }


            // An earlier index exactly two less belongs to the same operator with one operand
            // between them. Its left operand is inserted at position 1, which keeps the operands
            // in left-to-right order.
            while (more && index > 0)
            {
                index--;
                if (indexOperatorList.Count > 1 &&
                    index < indexOperatorList.Count &&
                    minOperatorIndex - 2 == indexOperatorList[index])
                {
                    minOperatorIndex = indexOperatorList[index];
                    operatorList.Remove(higherOperator);
                    indexsToBeRemoved.Add(minOperatorIndex);
                    expressionContainedInFunction.Insert(1, expressionObjectList[minOperatorIndex - 1]);
                    indexsToBeRemoved.Add(minOperatorIndex - 1);
                }
                else
                {
                    more = false;
                }
            }

            //"Remove indexes that will be deleted of the index list (since it is a stack of expressions, elements are removed based on grouped expressions on a ordered list"
            foreach (int i in indexsToBeRemoved)
            {
                if (indexOperatorList.Contains(i))
                {
                    indexOperatorList.Remove(i);
                }

            }
            //if it is the last function, replace all expression for the funcion itself
            if (expressionObjectList.Count == 3)
            {
                // For example, [a, *, b] becomes [*, a, b] in place.
                expressionObjectList.Clear();
                foreach (object tmpObj in expressionContainedInFunction)
                {
                    expressionObjectList.Add(tmpObj);
                }
            }
            else
            {
                // This happens when the group covers the whole list, as with a trailing operator:
                // [a, +] becomes [+, a].
                if (expressionObjectList.Count == expressionContainedInFunction.Count)
                {
                    expressionObjectList.Clear();
                    foreach (object tmpObj in expressionContainedInFunction)
                    {
                        expressionObjectList.Add(tmpObj);
                    }
                }
                else
                {
                    // The first recorded index is the rightmost operator's position. The group is
                    // inserted there, and removing the lower positions afterwards shifts it left.
                    // For [a, +, b, +, c], indexes 0 to 4 are consumed and the list becomes [[+,
                    // a, b, c]].
                    int firstExpressionIndex = indexsToBeRemoved[0];

                    indexsToBeRemoved.Sort();
                    //change depth order from back to front to keep indexes.
                    for (int i = indexsToBeRemoved.Count - 1; i >= 0; i--)
                    {
                        int minExpressionIndex = indexsToBeRemoved[i];
                        if (minExpressionIndex == firstExpressionIndex)
                        {
                            expressionObjectList.RemoveAt(minExpressionIndex);
                            expressionObjectList.Insert(minExpressionIndex, expressionContainedInFunction);
                        }
                        else
                        {
                            expressionObjectList.RemoveAt(minExpressionIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folds bracketed groups into nested lists one pair at a time, innermost first, until no
        /// ")" remains at the top level. A pair that follows a function name is handed to
        /// DefineStackForTreeByFunction; any other pair is wrapped whole by DefineSubExpression,
        /// parentheses included.
        /// </summary>
        private static void DefineSubExpressions(List<object> expressionObjectList)
        {
            // The function names are gathered once and removed as their calls are folded. Once
            // none are left, later pairs are always wrapped as plain subexpressions.
            List<string> functions = GetFunctions(expressionObjectList);

            //"It keeps the update on the stack according to the last parenthesis".
            bool more = true;
            while (more)
            {
                more = false;
                int lastCloseBranchetIndex = -1;
                int lastOpenBranchetIndex = -1;
                List<int> commonTokenList = new List<int>();
                // The scan goes right to left. Each ")" seen before any "(" overwrites
                // lastCloseBranchetIndex, so the first "(" found pairs with the nearest ")" to its
                // right. [(, (, a, ), )] first folds indexes 1 to 3, and [(, a, ), (, b, )] first
                // folds 3 to 5.
                for (int i = expressionObjectList.Count - 1; i >= 0; i--)
                {
                    if (expressionObjectList[i] is string)
                    {
                        if (((string)expressionObjectList[i]) == ",")
                        {
                            commonTokenList.Add(i);
                        }

                        if (((string)expressionObjectList[i]) == ")" && lastOpenBranchetIndex == -1)
                        {
                            more = true;
                            lastCloseBranchetIndex = i;
                        }
                        else if (((string)expressionObjectList[i]) == "(" && lastCloseBranchetIndex != -1 && lastOpenBranchetIndex == -1)
                        {
                            more = true;
                            //"Once "(" is the first one to be found after ")")_no direction".
                            lastOpenBranchetIndex = i;
                            break;
                        }
                        else if (((string)expressionObjectList[i]) == "(" && lastCloseBranchetIndex == -1 && lastOpenBranchetIndex == -1)
                        {
                            if (commonTokenList.Count == -1)
                            {
                                expressionObjectList.RemoveAt(i);
                            }
                            else
                            {
                                lastOpenBranchetIndex = i;
                                int lastCommonIndex = -1;
                                // commonTokenList was filled from right to left, so iterating it
                                // backwards walks the commas from left to right.
                                for (int j = commonTokenList.Count - 1; j >= 0; j--)
                                {
                                    if (lastCommonIndex == -1)
                                    {
                                        lastCommonIndex = commonTokenList[j];
                                    }
                                    else
                                    {
                                        if (lastCommonIndex + 2 != commonTokenList[j])
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            lastCommonIndex = commonTokenList[j];
                                        }
                                    }

                                }
                                //it means is a function, there is an expression as a parameter
                                if (lastCommonIndex + 1 <= expressionObjectList.Count - 1 && expressionObjectList[expressionObjectList.Count - 1] is string)
                                {
                                    // If commas end at 5 and the list ends in a string, the group
                                    // is closed at 6, which takes in the argument after the last
                                    // comma.
                                    lastCloseBranchetIndex = lastCommonIndex + 1;
                                }
                                else
                                {
                                    lastCloseBranchetIndex = lastCommonIndex;
                                }
                            }
                        }
                    }
                }
                // A ")" with no "(" to its left ends the loop, leaving the remaining tokens as
                // they are. An open position without a close ends the method.
                if (more)
                {
                    if (lastOpenBranchetIndex == -1)
                    {
                        break;
                    }
                    else if (lastCloseBranchetIndex == -1)
                    {
                        return;
                    }
                }
                if (lastOpenBranchetIndex != -1 && lastCloseBranchetIndex != -1 && functions.Count == 0)
                {
                    DefineSubExpression(lastOpenBranchetIndex, lastCloseBranchetIndex, expressionObjectList);
                }
                else if (lastOpenBranchetIndex != -1 && lastCloseBranchetIndex != -1 && functions.Count > 0)
                {
                    // When functions are present and the token before "(" is a function name, the
                    // pair is folded as that function's call; otherwise it becomes a plain sublist.
                    string function = lastOpenBranchetIndex > 0 ? expressionObjectList[lastOpenBranchetIndex - 1] as string : null;

                    if (function == null || !IsFunction(function))
                    {
                        DefineSubExpression(lastOpenBranchetIndex, lastCloseBranchetIndex, expressionObjectList);
                    }
                    else
                    {
                        DefineStackForTreeByFunction(function, lastOpenBranchetIndex - 1, lastCloseBranchetIndex, functions, expressionObjectList);
                        functions.Remove(function);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces tokens start to end with one nested list holding them, including the brackets.
        /// For [a, *, (, b, +, c, )] with indexes 2 and 6, the result is [a, *, [(, b, +, c, )]].
        /// </summary>
        private static void DefineSubExpression(int start, int end, List<object> expressionObjectList)
        {
            List<object> subExpression = new List<object>();
            for (int i = start; i <= end; i++)
            {
                subExpression.Add(expressionObjectList[i]);
            }
            // The sublist is inserted after end before any removal, so removing from end backwards
            // does not disturb it. It finishes at index start.
            expressionObjectList.Insert(end + 1, subExpression);
            while (start <= end)
            {
                expressionObjectList.RemoveAt(end);
                end--;
            }
        }

        /// <summary>
        /// Returns the index of the first ")" at or after functionIndex in the top-level list, or
        /// -1 if there is none. Brackets inside nested lists are not examined.
        /// </summary>
        private static int GetCloseBranchetIndex(int functionIndex, List<object> expressionObjectList)
        {
            for (int i = functionIndex; i < expressionObjectList.Count; i++)
            {
                if (expressionObjectList[i] is string &&
                    expressionObjectList[i].ToString() == ")")
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
