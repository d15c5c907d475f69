/*
 * Evaluates the expression procedures of configuration parameters for driver duties and uses them
 * to validate each duty. Building a duty's structure turns its ordered work blocks into runs,
 * portions, breaks, trips, vehicle changes and meals, stored as DutyParameters per duty id.
 * GetVariable resolves a name from duty, duty-type, schedule or vehicle-duty entries, from that
 * structure, or by evaluating another procedure, and caches each result per duty.
 * GetVectorFinalProcedure rewrites a procedure into numeric text for the MTParser COM object. The
 * shared DriverDuty and _driverDutyType must point at the duty being evaluated, and its structure
 * must be loaded before system parameters are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.BusinessLogic.Validation
{
    /// <summary>
    ///     Dynamic validation logic.
    /// </summary>
    public class DynamicVisualValidation
    {
        #region Private Fields

        /// <summary>
        /// Structure built by LoadDriverDutyValidationStructure for each driver duty id.
        /// GetSystemParameterValue indexes it directly when no explicit duty parameters are passed,
        /// so reading a duty whose id was never loaded throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, DutyParameters> _driverDutiesParameters = new Dictionary<int, DutyParameters>();
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Cache of resolved variable values per duty id, each entry keyed by the variable text as
        /// written and the index as passed. Only GetVariable adds entries and nothing in this class
        /// removes them, so a value is computed once per duty, name and index for the lifetime of
        /// this object.
        /// </summary>
        private readonly Dictionary<int, List<VariableValue>> _determinedVariables = new Dictionary<int, List<VariableValue>>();
        /// <summary>
        /// Schedule horizon in hours, read once at construction; the meal calculation uses it to
        /// decide how many daily meal windows to examine.
        /// </summary>
        private readonly int _numberHours;
        private readonly ResourceDictionary _resourceDictionary;
        /// <summary>
        /// Duty type of the duty being processed. LoadDriverDutyValidationStructure and
        /// ValidateDriverDuty set it, and GetDriverDutyTypeParameter reads it as the second level
        /// of parameter lookup; while it is null that level is skipped.
        /// </summary>
        public DriverDutyType _driverDutyType;
        /// <summary>
        /// Operator and function lists are built on first use from the parser and shared by every
        /// instance; IsOperator, IsFunction and all the tokenizers depend on them.
        /// </summary>
        private static List<MTParserObject> _allOperators;
        private static List<MTParserObject> _allFunctions;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        ///     Constructor to DynamicVisualValidation.
        /// </summary>
        /// <param name="resourceDictionary">
        ///     The resource dictionary used to resolve the messages to the current culture.
        /// </param>
        /// <param name="glDocument">
        ///     The GL Document object.
        /// </param>
        /// <param name="isToLoadDriverDuties">
        ///     Indicates if the driver duties must be loaded in the general validation structure.
        /// </param>
        /// <param name="driverDuty">
        ///     The Driver Duty which must be validated.
        /// </param>
        public DynamicVisualValidation(ResourceDictionary resourceDictionary, GlDocument glDocument, bool isToLoadDriverDuties, DriverDuty driverDuty)
        {
            // The single-argument constructor passes the application resources.
            _resourceDictionary = resourceDictionary;
            _glDocument = glDocument;
            // Read before the early return, so every instance has the horizon, even one that loads
            // no duty structures.
            _numberHours = glDocument.Graphic.NumberHours.Value;
            // Without loading, _driverDutiesParameters stays empty; a structure is then created on
            // demand by LoadMealsTimesStructure, which ValidateDriverDuty calls, or callers must
            // pass duty parameters explicitly.
            if (!isToLoadDriverDuties)
            {
                return;
            }
            if (driverDuty != null)
            {
                // Set first because building the structure reads parameters through
                // GetParameterValue, which looks at the current DriverDuty.
                this.DriverDuty = driverDuty;
                _driverDutiesParameters.Add(driverDuty.Id, this.LoadDriverDutyValidationStructure(driverDuty));
                // Runs after the structure is in the dictionary, because the values it reads
                // through GetVariable may need this duty's system parameters.
                this.LoadDynamicParameterIntoParametersListForReportPurposes(driverDuty);
            }
            else
            {
                // No single duty given: every schedule duty is loaded, and because DriverDuty is
                // restored afterwards it stays null here.
                this.LoadDriverDutiesValidationStructure();
            }
        }

        /// <summary>
        ///     Constructor to DynamicVisualValidation.
        /// </summary>
        /// <param name="resourceDictionary">
        ///     The resource dictionary used to resolve the messages to the current culture.
        /// </param>
        /// <param name="glDocument">
        ///     The GL Document object.
        /// </param>
        /// <param name="isToLoadDriverDuties">
        ///     Indicates if the driver duties must be loaded in the general validation structure.
        /// </param>
        public DynamicVisualValidation(ResourceDictionary resourceDictionary, GlDocument glDocument, bool isToLoadDriverDuties)
            : this(resourceDictionary, glDocument, isToLoadDriverDuties, null)
        {
        }

        /// <summary>
        ///     Constructor to DynamicVisualValidation.
        /// </summary>
        /// <param name="resourceDictionary">
        ///     The resource dictionary used to resolve the messages to the current culture.
        /// </param>
        /// <param name="glDocument">
        ///     The GL Document object.
        /// </param>
        public DynamicVisualValidation(ResourceDictionary resourceDictionary, GlDocument glDocument)
            : this(resourceDictionary, glDocument, true)
        {
        }

        /// <summary>
        ///     Constructor to DynamicVisualValidation.
        /// </summary>
        /// <param name="glDocument">
        ///     The GL Document object.
        /// </param>
        public DynamicVisualValidation(GlDocument glDocument)
            : this(Application.Current.Resources, glDocument, true)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets or sets the circular reference invalid parameter.
        /// </summary>
        public string CircularInvalidParameter { get; set; }

        /// <summary>
        ///     Gets or sets DriverDuty.
        /// </summary>
        public DriverDuty DriverDuty { get; set; }

        /// <summary>
        ///     Gets or sets VehicleDuty.
        /// </summary>
        public VehicleDuty VehicleDuty { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        ///     Validates all driver duties of the Driver Duty List.
        /// </summary>
        /// <param name="driverDuties">
        ///     The driver duty list.
        /// </param>
        /// <returns>
        ///     The number of invalid validations.
        /// </returns>
        public int ValidateDriverDuties(IEnumerable<DriverDuty> driverDuties)
        {
            // Only parameters whose UseType is Validation act as rules; the list is filtered once
            // and shared by all the duties.
            var validationParameters = _glDocument.Config.Parameters.Where(id => id.UseType == (int)ParameterType.Validation).ToList();
            // Duties already marked validated are skipped, so they add nothing to the total of
            // failed rules.
            return
                driverDuties.Where(driverDuty => !driverDuty.IsValidated).Sum(driverDuty => this.ValidateDriverDuty(driverDuty, validationParameters));
        }

        /// <summary>
        ///     Validates one driver duty.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <returns>
        ///     The number of rules/validations which failed.
        /// </returns>
        public int ValidateDriverDuty(DriverDuty driverDuty)
        {
            // -1 tells an already validated duty apart from a duty with zero failures; the duty's
            // state is left untouched.
            if (driverDuty.IsValidated)
            {
                return -1;
            }
            // Filtered again on every call; the list form filters once for a whole set of duties.
            var validationParameters = _glDocument.Config.Parameters.Where(id => id.UseType == (int)ParameterType.Validation).ToList();
            return this.ValidateDriverDuty(driverDuty, validationParameters);
        }

        /// <summary>
        ///     Get all the variables of a edition procedure.
        /// </summary>
        /// <param name="procedure">
        ///     The edition procedure.
        /// </param>
        /// <returns>
        ///     The List of all variables.
        /// </returns>
        public List<string> GetAllVariables(string procedure)
        {
            // Splits a procedure into the names it references by scanning for operator characters;
            // the text between two separators is a candidate, dropped when it is a function name
            // or numeric. For "a+b" the '+' yields "a" and the tail after the loop yields "b".
            var variables = new List<string>();

            // The indexes of the operators.
            var operatorIndex1 = -1;
            var operatorIndex2 = -1;
            var varStart = -1;
            var digitsOperatorIndex = -1;

            // Spaces and CR-LF pairs are removed so separators are recognised by position alone.
            procedure = procedure.Replace(" ", string.Empty);
            procedure = procedure.Replace("\r\n", string.Empty);

            for (var i = 0; i < procedure.Length; i++)
            {
                operatorIndex1 = i;
                var character = procedure[i];

                // IsOperator matches when the character occurs anywhere inside an operator symbol,
                // so a character that is only part of a longer symbol also acts as a separator.
                if (IsOperator(character.ToString()))
                {
                    // No text since the previous separator, as in "a*(b" at '(' or any separator
                    // at position 0 while varStart is -1: only the start marker moves.
                    if (varStart == i - 1)
                    {
                        varStart = i;
                        if (character == '[')
                        {
                            // The bracketed index is jumped over so that "i" or digits in an index
                            // are not reported as names; an unclosed bracket ends the scan.
                            var closeIndex = procedure.IndexOf(']', i);
                            i = closeIndex != -1 ? closeIndex : procedure.Length - 1;
                            varStart = i;
                        }

                        continue;
                    }

                    if (operatorIndex2 != -1)
                    {
                        operatorIndex1 = operatorIndex2;
                        operatorIndex2 = -1;
                    }

                    // The candidate runs from just past the previous separator up to the current
                    // one; with varStart at -1 it starts at 0, so in "ab+c" the '+' at 2 gives
                    // Substring(0, 2) = "ab".
                    var variable = procedure.Substring(varStart + 1, operatorIndex1 - (varStart != -1 ? varStart + 1 : 0));

                    // IsDigit also accepts an empty string, so an empty candidate is dropped
                    // together with numeric literals and function names.
                    if ((varStart + 1) != digitsOperatorIndex && !IsFunction(variable) && !IsDigit(variable))
                    {
                        variables.Add(variable);
                    }

                    varStart = i;
                    digitsOperatorIndex = -1;
                    // Two characters that together occur in an operator symbol are consumed as one
                    // separator, so the second is not taken as the start of a name.
                    if (i + 1 < procedure.Length)
                    {
                        var nextChar = procedure[i + 1];
                        var currentOperator = string.Format("{0}{1}", character, nextChar);
                        if (IsOperator(currentOperator))
                        {
                            i++;
                            varStart = i;
                        }
                    }

                    // After a name followed by '[' the index text is skipped: "x[i]+y" yields "x"
                    // and "y" but not "i".
                    if (character == '[')
                    {
                        var closeIndex = procedure.IndexOf(']', i);
                        i = closeIndex != -1 ? closeIndex : procedure.Length - 1;
                        varStart = i;
                    }
                }
            }

            // varStart still -1 means no separator was seen, so the whole text is one name; an
            // empty procedure gives an empty candidate, which IsDigit accepts, so nothing is
            // added.
            if (varStart == -1)
            {
                var onlyVariable = procedure.Substring(varStart + 1, operatorIndex1 - varStart);

                if (!IsFunction(onlyVariable) && !IsDigit(onlyVariable))
                {
                    variables.Add(onlyVariable);
                }
            }

            // Collects the name after the last separator; a procedure ending in a separator leaves
            // nothing. For a procedure without separators varStart and digitsOperatorIndex are
            // both -1 here, so the check below keeps that single name from being added a second
            // time.
            if (varStart + 1 != procedure.Length)
            {
                if (operatorIndex2 != -1)
                {
                    operatorIndex1 = operatorIndex2 - 1;
                }

                var variable = procedure.Substring(varStart + 1, operatorIndex1 - varStart);
                if (varStart != digitsOperatorIndex && !IsFunction(variable) && !IsDigit(variable))
                {
                    variables.Add(variable);
                }
            }

            return variables;
        }

        /// <summary>
        ///     Checks all characters of a String value are digits.
        /// </summary>
        /// <param name="value">
        ///     The String value.
        /// </param>
        /// <returns>
        ///     True = Digits only. False = Not all digits.
        /// </returns>
        public static bool IsDigit(string value)
        {
            // Accepts digits and '.' in any order, so "1.5" and "." both count; an empty string
            // returns true because All holds over no characters.
            return value.All(c => Char.IsDigit(c) || c == '.');
        }

        /// <summary>
        ///     Checks if a variable is a function.
        /// </summary>
        /// <param name="value">
        ///     The variable.
        /// </param>
        /// <returns>
        ///     True = Is function. False = Isn't a function.
        /// </returns>
        public static bool IsFunction(string value)
        {
            // Exact, case-sensitive comparison against the parser's function symbols plus val and
            // vop.
            foreach (var mtParserObject in GetAllFunctions())
            {
                if (mtParserObject.Symbol.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Checks if a variable is an operator.
        /// </summary>
        /// <param name="value">
        ///     The variable.
        /// </param>
        /// <returns>
        ///     True = Is operator. False = Isn't an operator.
        /// </returns>
        public static bool IsOperator(string value)
        {
            // Substring test, not equality: the value counts when it occurs inside any operator
            // symbol, so pieces of multi-character symbols match, and an empty string matches as
            // soon as any operator exists.
            foreach (var mtParserObject in GetAllOperators())
            {
                if (mtParserObject.Symbol.Contains(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Gets the list of invalid parameters.
        /// </summary>
        /// <param name="procedure">
        ///     The edition procedure.
        /// </param>
        /// <returns>
        ///     A list of invalid parameters.
        /// </returns>
        public List<string> GetInvalidParameters(string procedure)
        {
            // Whitespace is stripped here so the names compared below carry no spaces.
            procedure = procedure.Replace(" ", string.Empty);
            procedure = procedure.Replace("\r\n", string.Empty);

            // Distinct makes each unknown name reported once, however often the procedure uses it.
            var allVariables = this.GetAllVariables(procedure).Distinct();
            var notFoundVariables = new List<string>();
            foreach (var variable in allVariables)
            {
                var isFound = false;
                // A name matches a configuration parameter exactly or when the parameter is
                // declared with an "[i]" suffix, so a vector declared as "X[i]" is found when
                // referenced as "X".
                foreach (var parameter in _glDocument.Config.Parameters)
                {
                    var variableTrim = variable.Trim();
                    var variableTrimWithIndex = string.Format("{0}[i]", variableTrim);
                    var name = parameter.Name;
                    if (name == variableTrim || name == variableTrimWithIndex)
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    notFoundVariables.Add(variable);
                }
            }

            var foundVariablesInSystemParameters = new List<string>();

            // Names absent from the configuration are searched among the driver duty system
            // parameters and then the vehicle duty system parameters.
            if (notFoundVariables.Count > 0)
            {
                var systemParameters = DutyParameters.GetSystemParameters();
                this.DetectExistingSystemParameter(notFoundVariables, foundVariablesInSystemParameters, systemParameters);
            }

            // notFoundVariables is not reduced until after both searches, so this test equals the
            // previous one and both lists are searched whenever anything is unknown; a name
            // present in both is added to the found list twice and its second Remove finds
            // nothing.
            if (notFoundVariables.Count > 0)
            {
                var systemParameters = VehicleDutyParameters.GetSystemParameters();
                this.DetectExistingSystemParameter(notFoundVariables, foundVariablesInSystemParameters, systemParameters);
            }

            // Removal happens here rather than inside DetectExistingSystemParameter because that
            // method enumerates notFoundVariables, and changing a List during foreach throws
            // InvalidOperationException.
            foreach (var foundSystemParameterVariable in foundVariablesInSystemParameters)
            {
                notFoundVariables.Remove(foundSystemParameterVariable);
            }

            // What remains is unknown everywhere; an empty list means every name resolved.
            return notFoundVariables;
        }

        /// <summary>
        ///     Detect the existing System Parameter.
        /// </summary>
        /// <param name="notFoundVariables">
        ///     The list of not found variables.
        /// </param>
        /// <param name="foundVariablesInSystemParameters">
        ///     The found variables in System parameters list.
        /// </param>
        /// <param name="systemParameters">
        ///     The collection of System Parameters.
        /// </param>
        private void DetectExistingSystemParameter(List<string> notFoundVariables, List<string> foundVariablesInSystemParameters, List<Parameter> systemParameters)
        {
            // Only appends to foundVariablesInSystemParameters; each not-found name is appended at
            // most once per call because the inner loop stops at its first match.
            foreach (var notFoundVariable in notFoundVariables)
            {
                var notFoundVariableTrim = notFoundVariable.Trim();
                var notFoundVariableTrimWithIndex = string.Format("{0}[i]", notFoundVariableTrim);
                foreach (var systemParameter in systemParameters)
                {
                    // Same exact or "[i]"-suffixed comparison as for configuration parameters.
                    if (systemParameter.Name == notFoundVariableTrim || systemParameter.Name == notFoundVariableTrimWithIndex)
                    {
                        foundVariablesInSystemParameters.Add(notFoundVariable);
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///     Checks if exist a circular reference between the parameter name being edited and the
        ///     procedure.
        /// </summary>
        /// <param name="parameterName">
        ///     The parameter name.
        /// </param>
        /// <param name="procedure">
        ///     The edition procedure.
        /// </param>
        /// <param name="variables">
        ///     The list of variables in procedures.
        /// </param>
        /// <returns>
        ///     True = No circular reference. False = Circular reference exists.
        /// </returns>
        public bool CheckCircularReference(string parameterName, string procedure, List<string> variables)
        {
            // Follows the names used by a procedure through the procedures of dynamic and
            // validation parameters and returns false when a name already on the variables chain
            // comes back. The edited parameter may use its own elements with a relative or literal
            // index, such as X[i-1] or X[3] inside X.
            var valid = true;

            // The indexes of the operators.
            var operatorIndex1 = -1;
            var operatorIndex2 = -1;
            var varStart = -1;
            var digitsOperatorIndex = -1;

            // Searching for vop functions.
            if (!this.TransformVal(ref procedure))
            {
                // A malformed val call makes the method report no circular reference rather than
                // fail; the vop check below does the same.
                return true;
            }

            // vop is expanded with index 1 so bounds relative to [i] yield a concrete range; the
            // expansion only repeats the same name with numeric indexes.
            if (!this.TransformVop(ref procedure, 1))
            {
                return true;
            }

            for (var i = 0; i < procedure.Length; i++)
            {
                operatorIndex1 = i;
                var character = procedure[i];
                // Remembers the first bracket so a name directly followed by '[' ends there: in
                // "x[i]+y" the '[' at 1 makes the name "x".
                if (IsVector(character) && operatorIndex2 == -1)
                {
                    operatorIndex2 = i;
                }

                // Detects if is operator or not.
                if (IsOperator(character.ToString()))
                {
                    // Unlike GetAllVariables, a separator at position 0 is not skipped here; it
                    // gives a zero-length candidate that the length test below ignores.
                    if (varStart != -1 && varStart == i - 1)
                    {
                        varStart = i;
                        continue;
                    }

                    if (operatorIndex2 != -1)
                    {
                        operatorIndex1 = operatorIndex2;
                        operatorIndex2 = -1;
                    }

                    // Zero or negative length means no name lies before this separator, for
                    // example at position 0.
                    var length = operatorIndex1 - (varStart != -1 ? varStart + 1 : 0);
                    if (length > 0)
                    {
                        var variable = procedure.Substring(varStart + 1, length);
                        if ((varStart + 1) != digitsOperatorIndex)
                        {
                            // A name already on the chain is a path back to a parameter that is
                            // being followed.
                            if (variables.Contains(variable))
                            {
                                // The edited parameter used as its own element is allowed when the
                                // index is i+1, i-1 or all digits; any other index, including [i],
                                // is a cycle, and a missing closing bracket is not flagged.
                                if (parameterName == variable && character == '[')
                                {
                                    // Length > i+3 keeps the look-ahead inside the text: for
                                    // "X[i-1]" the '[' is at 1 and the text has 6 characters.
                                    var isRelativeIndex = procedure.Length > (i + 3) &&
                                        (procedure[i + 1] == 'i' && procedure[i + 2] == '+' && procedure[i + 3] == '1' ||
                                         procedure[i + 1] == 'i' && procedure[i + 2] == '-' && procedure[i + 3] == '1');
                                    if (!isRelativeIndex)
                                    {
                                        var closeVectorIndex = procedure.IndexOf(']', i);
                                        if (closeVectorIndex != -1)
                                        {
                                            var vectorIndex = procedure.Substring(i + 1, closeVectorIndex - i - 1);
                                            if (vectorIndex.Any(indexChar => !Char.IsDigit(indexChar)))
                                            {
                                                this.CircularInvalidParameter = variable;
                                                return false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other repeated name is a cycle; the method stops at the
                                    // first one and leaves that name in CircularInvalidParameter.
                                    this.CircularInvalidParameter = variable;
                                    return false;
                                }
                            }

                            // Names that are not functions are followed through OpenBranch, each
                            // branch with its own copy of the chain.
                            if (!IsFunction(variable) && !variables.Contains(variable))
                            {
                                // valid is AND-ed so scanning continues after a failing branch;
                                // OpenBranch overwrites CircularInvalidParameter on every descent,
                                // so the property is only meaningful when the result is false.
                                valid &= this.OpenBranch(parameterName, variable, new List<string>(variables));
                            }
                        }
                    }

                    // The next name starts after this separator; after '[' the scan jumps to the
                    // closing bracket so index text is never read as a name.
                    varStart = i;
                    digitsOperatorIndex = -1;
                    if (character == '[')
                    {
                        var closeIndex = procedure.IndexOf(']', i);
                        i = closeIndex != -1 ? closeIndex : procedure.Length - 1;
                        varStart = i;
                    }
                }
                else
                {
                    // A run of digits right after a separator advances varStart, so in "60*a" the
                    // '6' and '0' move the start to 1, the '*' at 2 is then adjacent, and "60" is
                    // never taken as a name.
                    if (Char.IsDigit(character))
                    {
                        var allDigits = true;
                        var start = varStart > -1 ? varStart + 1 : 0;
                        for (var j = start; j < i + 1; j++)
                        {
                            allDigits &= Char.IsDigit(procedure[j]);
                        }

                        if (allDigits)
                        {
                            if (digitsOperatorIndex == -1)
                            {
                                digitsOperatorIndex = i;
                            }

                            varStart = i;
                        }
                    }
                }
            }

            // Handles the name after the last separator. Here a name already on the chain returns
            // false without the element exception above and without setting
            // CircularInvalidParameter, and OpenBranch receives the caller's list itself rather
            // than a copy.
            if (varStart + 1 != procedure.Length)
            {
                if (operatorIndex2 != -1)
                {
                    operatorIndex1 = operatorIndex2 - 1;
                }

                var variable = procedure.Substring(varStart + 1, operatorIndex1 - varStart);
                if (varStart != digitsOperatorIndex)
                {
                    if (variables.Contains(variable))
                    {
                        return false;
                    }

                    valid &= this.OpenBranch(parameterName, variable, variables);
                }
            }

            // True only when no branch found a cycle.
            return valid;
        }

        /// <summary>
        ///     Evaluates a edition calculation procedure and returns the result.
        /// </summary>
        /// <param name="procedure">
        ///     The edition calculation procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The computed procedure's value.
        /// </returns>
        public double? EvaluateCalculationProcedure(string procedure, int driverDutyId, int? index)
        {
            return this.EvaluateCalculationProcedure(procedure, driverDutyId, index, null);
        }

        /// <summary>
        ///     Evaluates a edition calculation procedure and returns the result.
        /// </summary>
        /// <param name="procedure">
        ///     The edition calculation procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters. If this parameter is informed the driverDutyId parameter is
        ///     ignored.
        /// </param>
        /// <returns>
        ///     The computed procedure's value.
        /// </returns>
        public double? EvaluateCalculationProcedure(string procedure, int driverDutyId, int? index, IDutyParameters dutyParameters)
        {
            double? result;
            try
            {
                // Three outcomes: a number; NaN when the procedure could not be turned into text,
                // because a value was unresolved or a val/vop call was malformed; or null when
                // building or parsing threw.
                var finalProcedure = this.GetVectorFinalProcedure(procedure, driverDutyId, index, dutyParameters);
                if (finalProcedure == string.Empty)
                {
                    return double.NaN;
                }

                // Aggregates left with no arguments, as happens when every element expression
                // failed to resolve, are replaced by the NaN constant before parsing.
                finalProcedure = finalProcedure.Replace("sum()", "NaN");
                finalProcedure = finalProcedure.Replace("max()", "NaN");
                finalProcedure = finalProcedure.Replace("min()", "NaN");
                finalProcedure = finalProcedure.Replace("avg()", "NaN");
                // A new COM parser per call; any exception from text building or evaluation is
                // mapped to null below.
                MTPARSERCOMLib.MTParser parser = new MTPARSERCOMLib.MTParserClass();
                result = parser.evaluate(finalProcedure);
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        ///     Evaluates a edition validation procedure and returns false if any rule has been violated.
        /// </summary>
        /// <param name="procedure">
        ///     The edition procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     True = No violations. False = Violation(s) occurred.
        /// </returns>
        public bool EvaluateValidationProcedure(string procedure, int driverDutyId)
        {
            bool result;
            try
            {
                // No element index is passed, so [i] references receive no index.
                var finalProcedure = this.GetFinalProcedure(procedure, driverDutyId);
                // An unresolved procedure counts as passed, so missing data never raises a
                // violation.
                if (string.IsNullOrEmpty(finalProcedure))
                {
                    return true;
                }

                MTPARSERCOMLib.MTParser parser = new MTPARSERCOMLib.MTParserClass();
                // Only a result of exactly 1 passes; 0, NaN or any other value is a violation.
                result = parser.evaluate(finalProcedure) == 1;
            }
            catch (Exception)
            {
                // Errors also count as passed.
                result = true;
            }

            return result;
        }

        /// <summary>
        ///     Gets the parameter value in the following priority order: [Driver Duty], [Driver Duty's
        ///     Type], [Schedule].
        /// </summary>
        /// <param name="parameterName">
        ///     The name of the parameter.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The ParameterValue[,]'s order: [Driver Duty], [Driver Duty's Type], [Schedule].
        /// </returns>
        public ParameterValue GetParameterValue(string parameterName, int? index)
        {
            // Order: duty entry with a value, duty-type entry with a value, schedule entry with a
            // value; vehicle duty entries are consulted only when the name exists at no other
            // level. When the name exists somewhere but every level is empty, an entry with a null
            // Value is returned instead of null.
            var schedule = _glDocument.Schedule;
            var driverDutyParameter = this.GetDriverDutyParameter(parameterName, index);
            if (driverDutyParameter != null)
            {
                if (driverDutyParameter.Value != null)
                {
                    return driverDutyParameter;
                }

                // The duty entry exists but is empty, so the duty type is tried next.
                var driverDutyTypeParameter = this.GetDriverDutyTypeParameter(parameterName, index);
                if (driverDutyTypeParameter == null)
                {
                    // No duty-type entry: the schedule entry if there is one, otherwise the empty
                    // duty entry.
                    return this.GetGlobalParameter(schedule, parameterName, index) ?? driverDutyParameter;
                }

                if (driverDutyTypeParameter.Value != null)
                {
                    return driverDutyTypeParameter;
                }

                if (driverDutyTypeParameter.Value == null)
                {
                    // The duty-type entry is empty too: a schedule entry wins only when it has a
                    // value; otherwise the empty duty entry is returned below.
                    var scheduleParameter = this.GetGlobalParameter(schedule, parameterName, index);
                    if (scheduleParameter != null && scheduleParameter.Value != null)
                    {
                        return scheduleParameter;
                    }
                }

                return driverDutyParameter;
            }

            // No duty entry at all: the duty type, falling back to the schedule when the duty-type
            // value is empty.
            var driverDutyTypeParameterBis = this.GetDriverDutyTypeParameter(parameterName, index);
            if (driverDutyTypeParameterBis != null)
            {
                if (driverDutyTypeParameterBis.Value == null)
                {
                    var scheduleParameter = this.GetGlobalParameter(schedule, parameterName, index);
                    if (scheduleParameter != null)
                    {
                        return scheduleParameter.Value != null ? scheduleParameter : driverDutyTypeParameterBis;
                    }
                }

                return driverDutyTypeParameterBis;
            }

            // Neither duty nor duty type define the name: the schedule entry is returned even when
            // its Value is null.
            var scheduleParam = this.GetGlobalParameter(schedule, parameterName, index);
            if (scheduleParam != null)
            {
                return scheduleParam;
            }

            // Vehicle duty entries come last and are searched only when VehicleDuty is set.
            var vehicleDutyParameter = GetVehicleDutyParameter(parameterName, index);
            if (vehicleDutyParameter != null)
            {
                return vehicleDutyParameter;
            }

            // Null means the name has no entry at any level.
            return null;
        }

        /// <summary>
        ///     Get all MT Parser Operators.
        /// </summary>
        /// <returns>
        ///     The MTParserObject's List.
        /// </returns>
        public static List<MTParserObject> GetAllOperators()
        {
            // Built once and kept in the static field; Description values come from
            // Application.Current.Resources, so the first call needs a running WPF application
            // holding these keys.
            if (_allOperators == null)
            {
                MTPARSERCOMLib.MTParser mtParser = new MTPARSERCOMLib.MTParserClass();
                var mtParserObjects = new List<MTParserObject>();
                // Parser operators come first, in the parser's own order.
                var nbOperators = mtParser.getNbDefinedOps();
                for (var i = 0; i < nbOperators; i++)
                {
                    mtParserObjects.Add(ConvertToMTParserObject(mtParser.getOp(i), false));
                }

                // Round brackets, '[' and ',' are added because the tokenizers treat them as
                // separators; ']' is not added, and the tokenizers reach it with IndexOf instead.
                var mtLeftBracketOperator = new MTParserObject
                {
                    Symbol = "(",
                    IsOperator = true,
                    HelpString = "(",
                    Description = Application.Current.Resources["MTParser_LeftBracketOperator"].ToString()
                };
                mtParserObjects.Add(mtLeftBracketOperator);
                var mtRightBracketOperator = new MTParserObject
                {
                    Symbol = ")",
                    IsOperator = true,
                    HelpString = ")",
                    Description = Application.Current.Resources["MTParser_RightBracketOperator"].ToString()
                };
                mtParserObjects.Add(mtRightBracketOperator);
                var mtLeftSquareBracketOperator = new MTParserObject
                {
                    Symbol = "[",
                    IsOperator = true,
                    HelpString = "[",
                    Description = Application.Current.Resources["MTParser_LeftSquareBracketOperator"].ToString()
                };
                mtParserObjects.Add(mtLeftSquareBracketOperator);
                var mtCommaOperator = new MTParserObject
                {
                    Symbol = ",",
                    IsOperator = true,
                    HelpString = ",",
                    Description = Application.Current.Resources["MTParser_CommaOperator"].ToString()
                };
                mtParserObjects.Add(mtCommaOperator);
                _allOperators = mtParserObjects;
            }

            return _allOperators;
        }

        /// <summary>
        ///     Get all MT Parser Functions.
        /// </summary>
        /// <returns>
        ///     The MTParserObject’s List.
        /// </returns>
        public static List<MTParserObject> GetAllFunctions()
        {
            // Same lazy static build as GetAllOperators, using the parser's functions.
            if (_allFunctions == null)
            {
                MTPARSERCOMLib.MTParser mtParser = new MTPARSERCOMLib.MTParserClass();
                var mtParserObjects = new List<MTParserObject>();
                var nbFunctions = mtParser.getNbDefinedFuncs();
                for (var i = 0; i < nbFunctions; i++)
                {
                    mtParserObjects.Add(ConvertToMTParserObject(mtParser.getFunc(i), true));
                }

                // val and vop are listed so IsFunction recognises them and GetAllVariables does
                // not report them as names; TransformVal and TransformVop rewrite both before any
                // text is evaluated.
                var mtVald = new MTParserObject
                {
                    Symbol = "val",
                    IsFunction = true,
                    HelpString = "val(variable,defaultValue)",
                    Description = Application.Current.Resources["MTParser_ValOperator"].ToString()
                };
                mtParserObjects.Add(mtVald);
                var mtVop = new MTParserObject
                {
                    Symbol = "vop",
                    IsFunction = true,
                    HelpString = "vop(variable,startIndex,endIndex,operator).",
                    Description = Application.Current.Resources["MTParser_VopOperator"].ToString()
                };
                mtParserObjects.Add(mtVop);
                _allFunctions = mtParserObjects;
            }

            return _allFunctions;
        }

        /// <summary>
        ///     Checks if a character is a character operator.
        /// </summary>
        /// <param name="character">
        ///     The character.
        /// </param>
        /// <returns>
        ///     True = Character Operator. False = Not a character operator.
        /// </returns>
        public static bool IsCharOperator(char character)
        {
            // Fixed character set that needs no parser; GetVariableSize uses it to find where a
            // name before '[' begins. It contains neither '[' nor ']'.
            switch (character)
            {
                case '!':
                case '%':
                case '&':
                case '(':
                case ')':
                case '*':
                case '+':
                case ',':
                case '-':
                case '/':
                case '<':
                case '=':
                case '>':
                case '^':
                case '|':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Verifies if a function is a vector special operator (avg, max, min, sum).
        /// </summary>
        /// <param name="function">
        ///     The function to verify.
        /// </param>
        /// <returns>
        ///     True if is a vector operator. False if isn't a vector operator.
        /// </returns>
        public bool IsVectorSpecialOperator(string function)
        {
            // Aggregates whose argument GetVectorFinalProcedure expands into one value per vector
            // element.
            switch (function)
            {
                case "avg":
                case "max":
                case "min":
                case "sum":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Verifies if a function is a general function (avg, max, min, sum, abs, acos, asin,
        ///     atan, bin, ceil, cos, floor, hex, if, isNaN, log, log10, rand, round, sin, sinh, sqrt,
        ///     tan, tanh).
        /// </summary>
        /// <param name="function">
        ///     The function to verify.
        /// </param>
        /// <returns>
        ///     True if is a general function. False if isn't a general function.
        /// </returns>
        public bool IsGeneralFunction(string function)
        {
            // Names GetVectorFinalProcedure copies into the output as written; any other name
            // before a separator is looked up as a variable instead.
            switch (function)
            {
                case "avg":
                case "max":
                case "min":
                case "sum":
                case "abs":
                case "acos":
                case "asin":
                case "atan":
                case "bin":
                case "ceil":
                case "cos":
                case "floor":
                case "hex":
                case "if":
                case "isNaN":
                case "log":
                case "log10":
                case "rand":
                case "round":
                case "sin":
                case "sinh":
                case "sqrt":
                case "tan":
                case "tanh":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Gets the value of a variable.
        /// </summary>
        /// <param name="variable">
        ///     The variable name.
        /// </param>
        /// <param name="dutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The result.
        /// </returns>
        public double? GetVariable(string variable, int dutyId, int? index)
        {
            return this.GetVariable(variable, dutyId, index, null);
        }

        /// <summary>
        ///     Gets the value of a variable.
        /// </summary>
        /// <param name="variable">
        ///     The variable name.
        /// </param>
        /// <param name="dutyId">
        ///     The duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The value of a variable.
        /// </returns>
        public double? GetVariable(string variable, int dutyId, int? index, IDutyParameters dutyParameters)
        {
            // A negative incoming index resolves to null at once and is not cached; a negative
            // index produced below by [i-1] is handled further down.
            if (index.HasValue && index.Value < 0)
            {
                return null;
            }

            // The cache is keyed by the text as written and the index as passed, before any
            // [i-1]/[i+1] shift: "X[i-1]" at index 3 is cached under ("X[i-1]", 3) although it
            // reads X at 2. The key ignores dutyParameters.
            if (_determinedVariables.ContainsKey(dutyId))
            {
                var determinedVariables = _determinedVariables[dutyId];
                if (determinedVariables != null)
                {
                    foreach (var determinedVariable in determinedVariables)
                    {
                        if (determinedVariable.Name == variable && determinedVariable.Index == index)
                        {
                            return determinedVariable.Value;
                        }
                    }
                }
            }
            else
            {
                // Creating the list up front lets every AddVariableValue call below index the
                // dictionary by dutyId.
                _determinedVariables.Add(dutyId, new List<VariableValue>());
            }

            // Keeps the original name and index, since both locals are changed below.
            var variableValue = new VariableValue
            {
                Name = variable,
                Index = index
            };

            // Set for both [i-1] and [i+1]; when nothing resolves it makes the result 0 instead of
            // null.
            var iMinus1 = false;
            variable = variable.Replace(" ", string.Empty);

            // Only the first matching suffix form is removed, and the index is shifted only when
            // one was given: at index 3, [i-1] reads element 2 and [i+1] element 4.
            if (variable.Contains("[i]"))
            {
                variable = variable.Replace("[i]", string.Empty);
            }
            else if (variable.Contains("[i-1]"))
            {
                variable = variable.Replace("[i-1]", string.Empty);
                if (index.HasValue)
                {
                    index = index - 1;
                    iMinus1 = true;
                }
            }
            else if (variable.Contains("[i+1]"))
            {
                variable = variable.Replace("[i+1]", string.Empty);
                if (index.HasValue)
                {
                    index = index + 1;
                    iMinus1 = true;
                }
            }

            // Configuration parameters are looked up by the bare name.
            var parameter = _glDocument.Config.GetParameterByName(variable);
            if (parameter != null)
            {
                switch (parameter.UseType)
                {
                    case (int)ParameterType.Static:
                    case (int)ParameterType.Input:
                        // Static and input values come from the duty, type, schedule and vehicle
                        // priority chain; when nothing is found the break below falls through to
                        // system parameters.
                        var parameterValue = this.GetParameterValue(variable, index);
                        if (parameterValue != null)
                        {
                            AddVariableValue(_determinedVariables[dutyId], variableValue, parameterValue.Value);
                            return parameterValue.Value;
                        }

                        break;
                    case (int)ParameterType.Dynamic:
                        // A dynamic parameter is computed by evaluating its own procedure at the
                        // shifted index, which resolves the names it uses through this method
                        // again.
                        var evaluateVector = this.EvaluateCalculationProcedure(parameter.Procedure, dutyId, index, dutyParameters);
                        // Equals is used because NaN == NaN is false while Double.Equals treats
                        // two NaN values as equal. NaN (unresolved) and null (error) are both
                        // cached and returned as null.
                        if (Equals(evaluateVector, double.NaN))
                        {
                            AddVariableValue(_determinedVariables[dutyId], variableValue, null);
                            return null;
                        }

                        AddVariableValue(_determinedVariables[dutyId], variableValue, evaluateVector);
                        return evaluateVector;
                    // Other use types, such as validation parameters, yield null and are not
                    // cached.
                    default:
                        return null;
                }
            }

            // Not a configuration parameter, or a static or input one without any entry: read from
            // the duty's system parameters.
            var systemParameterValue = this.GetSystemParameterValue(variable, dutyId, dutyParameters);
            if (systemParameterValue is double)
            {
                AddVariableValue(_determinedVariables[dutyId], variableValue, (double)systemParameterValue);
                return (double)systemParameterValue;
            }

            if (index.HasValue)
            {
                // List-valued system parameters need an index. For a list [100, 200], "[i+1]" at
                // index 1 asks for element 2 and gets null because the list has 2 items; the index
                // >= 0 test also catches [i-1] at index 0.
                if (systemParameterValue is List<int>)
                {
                    var systemParameterValueList = (List<int>)systemParameterValue;
                    if (index >= 0 && systemParameterValueList.Count > index)
                    {
                        var systemParameterValueItem = systemParameterValueList[index.Value];
                        AddVariableValue(
                            _determinedVariables[dutyId],
                            variableValue,
                            systemParameterValueItem);
                        return systemParameterValueItem;
                    }

                    AddVariableValue(_determinedVariables[dutyId], variableValue, null);
                    return null;
                }
            }

            // Reached when nothing resolved, including a list parameter read without an index: 0
            // for [i-1]/[i+1] references and null otherwise, and either is cached.
            var returnValue = iMinus1 ? (double?)0 : null;
            AddVariableValue(
                _determinedVariables[dutyId],
                variableValue,
                returnValue);
            return returnValue;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        ///     Add a VariableValue to the variable values list being used.
        /// </summary>
        /// <param name="variableValues">
        ///     The variable values list.
        /// </param>
        /// <param name="variableValue">
        ///     The variable value to add.
        /// </param>
        /// <param name="calculationProcedureResult">
        ///     The calculation procedure result.
        /// </param>
        private void AddVariableValue(List<VariableValue> variableValues, VariableValue variableValue, double? calculationProcedureResult)
        {
            // Mutates the passed instance and appends it without a duplicate check; GetVariable
            // consults the cache before calling this.
            variableValue.Value = calculationProcedureResult;
            variableValues.Add(variableValue);
        }

        /// <summary>
        ///     Checks if a characters corresponds to a vector.
        /// </summary>
        /// <param name="c">
        ///     The char.
        /// </param>
        /// <returns>
        ///     True = Vector.  False = Not a vector.
        /// </returns>
        public static bool IsVector(char c)
        {
            // Both square brackets count, so the tokenizers can mark where a name before an index
            // ends.
            switch (c)
            {
                case '[':
                case ']':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Loads the Meals times structure.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        public void LoadMealsTimesStructure(DriverDuty driverDuty)
        {
            // Sets the current duty because GetParameterValue, used while building the structure
            // and reading meal limits, reads DriverDuty; the duty structure is built only if
            // missing.
            this.DriverDuty = driverDuty;
            if (!_driverDutiesParameters.ContainsKey(driverDuty.Id))
            {
                _driverDutiesParameters.Add(driverDuty.Id, this.LoadDriverDutyValidationStructure(driverDuty));
            }

            // Meal durations are written into the stored structure, so later reads of the meal,
            // lunch and dinner durations see them.
            this.LoadMealsTimesStructure(driverDuty, _driverDutiesParameters[driverDuty.Id]);
        }

        /// <summary>
        ///     Converts the MTParser MTFuction method to MTParserObject.
        /// </summary>
        /// <param name="sMT">
        ///     The MTFuction object.
        /// </param>
        /// <param name="isFunction">
        ///     The "isFunction" indicator.
        /// </param>
        /// <returns>
        ///     The MTParserObject object.
        /// </returns>
        private static MTParserObject ConvertToMTParserObject(MTPARSERCOMLib.sMTFunction sMT, bool isFunction)
        {
            // IsOperator is always the inverse of isFunction.
            return new MTParserObject
            {
                IsFunction = isFunction,
                IsOperator = !isFunction,
                Symbol = sMT.symbol,
                Id = sMT.ID,
                Description = sMT.description,
                HelpString = sMT.helpString
            };
        }

        /// <summary>
        ///     Converts the MTParser MTOperator method to MTParserObject.
        /// </summary>
        /// <param name="sMT">
        ///     The MTOperator object.
        /// </param>
        /// <param name="isFunction">
        ///     The "isFunction" indicator.
        /// </param>
        /// <returns>
        ///     The MTParserObject object.
        /// </returns>
        private static MTParserObject ConvertToMTParserObject(MTPARSERCOMLib.sMTOperator sMT, bool isFunction)
        {
            // Same mapping as the function overload, for the parser's operator records.
            return new MTParserObject
            {
                IsFunction = isFunction,
                IsOperator = !isFunction,
                Symbol = sMT.symbol,
                Id = sMT.ID,
                Description = sMT.description,
                HelpString = sMT.helpString
            };
        }

        /// <summary>
        ///     Evaluates a edition validation procedure and returns false if any rule has been violated.
        /// </summary>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="procedure">
        ///     The edition procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     True = No violations. False = Violation(s) occurred.
        /// </returns>
        private bool EvaluateVectorValidationProcedure(int index, string procedure, int driverDutyId)
        {
            // Same as EvaluateValidationProcedure but with an element index, so [i], [i-1] and
            // [i+1] references resolve to elements around index.
            bool result;
            try
            {
                var finalProcedure = this.GetVectorFinalProcedure(procedure, driverDutyId, index);
                if (string.IsNullOrEmpty(finalProcedure))
                {
                    return true;
                }

                MTPARSERCOMLib.MTParser parser = new MTPARSERCOMLib.MTParserClass();
                result = parser.evaluate(finalProcedure) == 1;
            }
            catch (Exception)
            {
                // Errors pass, as in the scalar form.
                result = true;
            }

            return result;
        }

        /// <summary>
        ///     Gets the driver duty parameter.
        /// </summary>
        /// <param name="parameterName">
        ///     The name of the parameter.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The duty parameter.
        /// </returns>
        private ParameterValue GetDriverDutyParameter(string parameterName, int? index)
        {
            // Matches the name or the name with "[i]". With an index only entries whose Index
            // equals it qualify, so entries without an Index are skipped; without an index the
            // first matching entry is returned whatever its Index.
            if (this.DriverDuty != null)
            {
                var parameterName2 = parameterName + "[i]";
                foreach (var parVal in this.DriverDuty.ParametersValues)
                {
                    if (parVal.Parameter.Name == parameterName || parVal.Parameter.Name == parameterName2)
                    {
                        if (index != null)
                        {
                            var parValIndex = parVal.Index;
                            if (parValIndex != null && parValIndex == index)
                            {
                                return parVal;
                            }
                        }
                        else
                        {
                            return parVal;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the vehicle duty parameter.
        /// </summary>
        /// <param name="parameterName">
        ///     The name of the parameter.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The duty parameter.
        /// </returns>
        private ParameterValue GetVehicleDutyParameter(string parameterName, int? index)
        {
            // Same matching as GetDriverDutyParameter, over the vehicle duty's values.
            if (this.VehicleDuty != null)
            {
                var parameterName2 = parameterName + "[i]";
                foreach (var parVal in this.VehicleDuty.ParametersValues)
                {
                    if (parVal.Parameter.Name == parameterName || parVal.Parameter.Name == parameterName2)
                    {
                        if (index != null)
                        {
                            var parValIndex = parVal.Index;
                            if (parValIndex != null && parValIndex == index)
                            {
                                return parVal;
                            }
                        }
                        else
                        {
                            return parVal;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the driver duty type parameter.
        /// </summary>
        /// <param name="parameterName">
        ///     The name of the parameter.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The duty type parameter.
        /// </returns>
        private ParameterValue GetDriverDutyTypeParameter(string parameterName, int? index)
        {
            if (this._driverDutyType != null)
            {
                var parameterName2 = parameterName + "[i]";
                foreach (var parVal in this._driverDutyType.ParametersValues)
                {
                    if (parVal.Parameter.Name == parameterName || parVal.Parameter.Name == parameterName2)
                    {
                        // Unlike the duty lookup, an entry without an Index is returned even for
                        // an indexed request, so a scalar value on the duty type serves every
                        // element.
                        if (index != null && parVal.Index != null)
                        {
                            var parValIndex = parVal.Index;
                            if (parValIndex == index)
                            {
                                return parVal;
                            }
                        }
                        else
                        {
                            return parVal;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the final edition procedure.
        /// </summary>
        /// <param name="procedure">
        ///     The initial edition procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     The final edition procedure.
        /// </returns>
        private string GetFinalProcedure(string procedure, int driverDutyId)
        {
            // No index, so [i] references in the procedure receive no element index.
            return this.GetVectorFinalProcedure(procedure, driverDutyId, null);
        }

        /// <summary>
        ///     Gets the global parameter.
        /// </summary>
        /// <param name="schedule">
        ///     The schedule.
        /// </param>
        /// <param name="parameterName">
        ///     The name of the parameter.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The ParameterValue.
        /// </returns>
        private ParameterValue GetGlobalParameter(Domain.Schedule.Schedule schedule, string parameterName, int? index)
        {
            foreach (var parVal in schedule.ParametersValues)
            {
                var parameterName2 = parameterName + "[i]";
                if (parVal.Parameter.Name == parameterName || parVal.Parameter.Name == parameterName2)
                {
                    if (index != null)
                    {
                        var parValIndex = parVal.Index;
                        // Reads as (Index set and equal) or (Index null): a schedule entry without
                        // an Index answers any element request, and without a requested index the
                        // first matching entry is returned.
                        if (parValIndex != null && parValIndex == index || parVal.Index == null)
                        {
                            return parVal;
                        }
                    }
                    else
                    {
                        return parVal;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the meals in all hours.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <param name="numberHours">
        ///     The number of hours of the schedule.
        /// </param>
        /// <param name="mealInferiorLimit">
        ///     The meal inferior limit.
        /// </param>
        /// <param name="mealSuperiorLimit">
        ///     The meal superior limit.
        /// </param>
        /// <param name="minMealTime">
        ///     The minimum meal time.
        /// </param>
        /// <param name="mealNumber">
        ///     The meal number.
        /// </param>
        /// <param name="dutyStartTime">
        ///     The duty start time.
        /// </param>
        /// <param name="dutyEndTime">
        ///     The duty end time.
        /// </param>
        /// <returns>
        ///     The meals on the horizon.
        /// </returns>
        private IEnumerable<MealParameter> GetMealsInAllHours(DriverDuty driverDuty, int numberHours, int mealInferiorLimit, int mealSuperiorLimit, int minMealTime, int mealNumber, int dutyStartTime, int dutyEndTime)
        {
            // Times are seconds from the schedule start and 86400 is one day. The horizon is split
            // into whole days plus a remainder; the remainder counts as one more full day when it
            // passes the window end, or adds a shortened last window ending at the remainder when
            // it falls inside the window.
            var meals = new List<MealParameter>();
            var numberDays = numberHours / 24;
            var decDays = (double)numberHours / 24 - numberDays;
            int? decDaysInSeconds = null;
            var days = numberDays;
            var aux = decDays * 24;
            var aux2 = (int)aux;
            // 30 hours gives 1 whole day and 21600 seconds left over.
            var decDaysInSeconds2 = (int)((aux2 * 3600) + ((aux - aux2) * 60));
            // With a 43200-50400 window: 40 hours leaves 57600, past the end, so a second full day
            // is checked; 37 hours leaves 46800, inside it, so a last window 129600-133200 is
            // added; 30 hours leaves 21600 and adds nothing.
            if (decDaysInSeconds2 > mealSuperiorLimit)
            {
                days++;
            }
            else if (decDaysInSeconds2 > mealInferiorLimit)
            {
                decDaysInSeconds = decDaysInSeconds2;
            }

            // Each day's window is the base window shifted by whole days.
            for (var i = 0; i < days; i++)
            {
                var currentMealInferiorLimit = mealInferiorLimit + (86400 * i);
                var currentMealSuperiorLimit = mealSuperiorLimit + (86400 * i);
                // The duty lies entirely before or after this window, so the day is skipped.
                if (dutyStartTime > currentMealSuperiorLimit || dutyEndTime < currentMealInferiorLimit)
                {
                    continue;
                }

                // The duty ends inside the window with more than the minimum meal time left after
                // it, so this day's window is skipped; the next test does the same for a duty
                // starting inside the window with enough time before it.
                if (dutyEndTime > currentMealInferiorLimit && dutyEndTime < currentMealSuperiorLimit &&
                    (currentMealSuperiorLimit - dutyEndTime) > minMealTime)
                {
                    continue;
                }

                if (dutyStartTime < currentMealSuperiorLimit && dutyStartTime > currentMealInferiorLimit &&
                    (dutyStartTime - currentMealInferiorLimit) > minMealTime)
                {
                    continue;
                }

                // Meal numbers keep their parity because only even amounts are added, so lunches
                // (started at 1) stay odd and dinners (started at 2) stay even; callers sort by
                // Number.
                var meal = this.GetMealTime(
                    driverDuty,
                    currentMealInferiorLimit,
                    currentMealSuperiorLimit,
                    minMealTime,
                    mealNumber + (i * 2));
                meals.Add(meal);
                mealNumber += 2;
            }

            // The shortened last window ends at the partial-day seconds and is not checked against
            // the duty's start and end as full days are.
            if (decDaysInSeconds != null)
            {
                var currentMealInferiorLimit = mealInferiorLimit + (86400 * days);
                var currentMealSuperiorLimit = decDaysInSeconds + (86400 * days);
                var meal = this.GetMealTime(
                    driverDuty,
                    currentMealInferiorLimit,
                    currentMealSuperiorLimit,
                    minMealTime,
                    mealNumber + (days * 2));
                meals.Add(meal);
            }

            return meals;
        }

        /// <summary>
        ///     Gets the meals in all hours.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <param name="numberHours">
        ///     The number hours of the schedule.
        /// </param>
        /// <param name="firstMealInferiorLimit">
        ///     The first meal inferior limit.
        /// </param>
        /// <param name="firstMealSuperiorLimit">
        ///     The first meal superior limit.
        /// </param>
        /// <param name="secondMealInferiorLimit">
        ///     The second meal inferior limit.
        /// </param>
        /// <param name="secondMealSuperiorLimit">
        ///     The second meal superior limit.
        /// </param>
        /// <param name="minMealTime">
        ///     The minimum meal time.
        /// </param>
        /// <param name="dutyStartTime">
        ///     The duty start time.
        /// </param>
        /// <param name="dutyEndTime">
        ///     The duty end time.
        /// </param>
        /// <param name="lunchDurations">
        ///     The lunch durations.
        /// </param>
        /// <param name="dinnerDurations">
        ///     The dinner durations.
        /// </param>
        /// <returns>
        ///     The IEnumerable<MealParameter></returns>
        private IEnumerable<MealParameter> GetMealsInAllHours(DriverDuty driverDuty, int numberHours, int firstMealInferiorLimit, int firstMealSuperiorLimit, int secondMealInferiorLimit, int secondMealSuperiorLimit, int minMealTime, int dutyStartTime, int dutyEndTime, ref List<int> lunchDurations, ref List<int> dinnerDurations)
        {
            var meals = new List<MealParameter>();
            // A limit of -1 means the window is not configured and that meal is not computed.
            if (firstMealInferiorLimit != -1 && firstMealSuperiorLimit != -1)
            {
                var meals1 = this.GetMealsInAllHours(
                    driverDuty,
                    numberHours,
                    firstMealInferiorLimit,
                    firstMealSuperiorLimit,
                    minMealTime,
                    1,
                    dutyStartTime,
                    dutyEndTime);
                foreach (var meal in meals1)
                {
                    // Durations are added in day order, one per computed meal.
                    lunchDurations.Add(meal.EndTime - meal.StartTime);
                }

                meals.AddRange(meals1);
            }

            if (secondMealInferiorLimit != -1 && secondMealSuperiorLimit != -1)
            {
                var meals2 = this.GetMealsInAllHours(
                    driverDuty,
                    numberHours,
                    secondMealInferiorLimit,
                    secondMealSuperiorLimit,
                    minMealTime,
                    2,
                    dutyStartTime,
                    dutyEndTime);
                foreach (var meal in meals2)
                {
                    dinnerDurations.Add(meal.EndTime - meal.StartTime);
                }

                meals.AddRange(meals2);
            }

            return meals;
        }

        /// <summary>
        ///     Gets the meal time.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <param name="mealStartPosition">
        ///     The meal start position.
        /// </param>
        /// <param name="mealEndPosition">
        ///     The meal end position.
        /// </param>
        /// <param name="minMealTime">
        ///     The minimum meal time.
        /// </param>
        /// <param name="mealNumber">
        ///     The meal number.
        /// </param>
        /// <returns>
        ///     The meal time.
        /// </returns>
        private MealParameter GetMealTime(DriverDuty driverDuty, int? mealStartPosition, int? mealEndPosition, int? minMealTime, int mealNumber)
        {
            // Searches the window for free time between work blocks, walking the duty's blocks in
            // order and shrinking the window around them. The first gap before a block that
            // reaches the minimum meal time is taken at once; otherwise the largest gap seen is
            // remembered and compared with what is left of the window at the end.
            int? tmpStart = null;
            int? tmpEnd = null;
            foreach (var workBlock in driverDuty.OrderedWorkBlocks)
            {
                // A block wholly inside the window splits it.
                if (workBlock.StartTime >= mealStartPosition && workBlock.EndTime <= mealEndPosition)
                {
                    // The free time before this block is long enough, so the meal ends where the
                    // block starts.
                    if ((workBlock.StartTime - mealStartPosition) >= minMealTime)
                    {
                        mealEndPosition = workBlock.StartTime;
                        break;
                    }

                    // Keeps the largest too-short gap found so far.
                    if ((tmpStart == null && tmpEnd == null) || ((workBlock.StartTime - mealStartPosition) > (tmpEnd - tmpStart)))
                    {
                        tmpStart = mealStartPosition;
                        tmpEnd = workBlock.StartTime;
                    }

                    // The window now restarts after this block.
                    mealStartPosition = workBlock.EndTime;
                    continue;
                }

                // A block covering the whole window shrinks it to zero length by setting the end
                // to the start.
                if (workBlock.StartTime < mealStartPosition && workBlock.EndTime > mealEndPosition)
                {
                    mealEndPosition = mealStartPosition;
                    continue;
                }

                // A block overlapping the window start pushes the start to the block end.
                if (workBlock.StartTime < mealStartPosition && workBlock.EndTime > mealStartPosition)
                {
                    mealStartPosition = workBlock.EndTime;
                }

                // A block overlapping the window end cuts it at the block start and stops the
                // walk.
                if (workBlock.StartTime < mealEndPosition && workBlock.EndTime > mealEndPosition)
                {
                    mealEndPosition = workBlock.StartTime;
                    break;
                }
            }

            // Example: window 43200-50400, minimum 1800, blocks 40000-44000, 45000-46000 and
            // 47000-60000. The first moves the start to 44000, the second leaves a 1000 gap that
            // is remembered and moves the start to 46000, the third cuts the end to 47000; 1000 is
            // not longer than the remaining 1000, so the meal is 46000-47000.
            if (mealStartPosition != null && mealEndPosition != null)
            {
                // A remembered gap wins only when strictly longer than the remaining window.
                if (tmpStart != null && tmpEnd != null && ((tmpEnd - tmpStart) > (mealEndPosition - mealStartPosition)))
                {
                    mealStartPosition = tmpStart;
                    mealEndPosition = tmpEnd;
                }

                return new MealParameter
                {
                    StartTime = mealStartPosition.Value,
                    EndTime = mealEndPosition.Value,
                    Number = mealNumber
                };
            }

            return null;
        }

        /// <summary>
        ///     Replaces all the variables in a message with it's value.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The new message;
        /// </returns>
        private string GetMessageResourceReplaced(string message, int driverDutyId, int? index)
        {
            return this.GetMessageResourceReplaced(message, driverDutyId, index, null);
        }

        /// <summary>
        ///     Replaces all the variables in a message with it's value.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The new message;
        /// </returns>
        private string GetMessageResourceReplaced(string message, int driverDutyId, int? index, IDutyParameters dutyParameters)
        {
            // Index placeholders are shown one-based: at index 0, {i} becomes 1, {i+1} becomes 2
            // and {i-1} becomes 0.
            if (index != null)
            {
                if (message.Contains("{i}"))
                {
                    message = message.Replace("{i}", (index + 1).ToString());
                }

                if (message.Contains("{i+1}"))
                {
                    message = message.Replace("{i+1}", (index + 2).ToString());
                }

                if (message.Contains("{i-1}"))
                {
                    message = message.Replace("{i-1}", index.ToString());
                }
            }

            // Each remaining {name} is resolved with GetVariable at the same index and every
            // occurrence is replaced; an unresolved name stays and the scan moves past its brace.
            int i;
            var j = 0;
            do
            {
                i = message.IndexOf("{", j);
                j = i + 1;

                if (i <= -1)
                {
                    continue;
                }

                // A '{' without a later '}' gives IndexOf -1 and a negative Substring length,
                // which throws ArgumentOutOfRangeException to the caller.
                var j2 = message.IndexOf("}", i);
                var parameterName = message.Substring(i + 1, j2 - i - 1);
                var variableValue = this.GetVariable(
                    parameterName,
                    driverDutyId,
                    index,
                    dutyParameters);
                if (variableValue == null)
                {
                    continue;
                }

                // Time-valued parameters are formatted as hh:mm through IntTimeConverter; other
                // values use the default ToString.
                var variableValueText = this.IsVariableTime(parameterName, index)
                    ? new IntTimeConverter().ConvertIntToTime(
                        Convert.ToInt32(variableValue),
                        "hh:mm")
                    : variableValue.ToString();
                message = message.Replace(string.Format("{{{0}}}", parameterName), variableValueText);
            }
            while (i > -1);

            // A brace left over means a placeholder stayed unresolved, and the empty result tells
            // ValidateDriverDuty not to report that failure.
            return message.Contains("{") ? string.Empty : message;
        }

        /// <summary>
        ///     Gets the system parameter value.
        /// </summary>
        /// <param name="variable">
        ///     The name of the variable.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     The value of the system parameter. It's return value can be a double value or an
        ///     List&lt;int&gt; value.
        /// </returns>
        private object GetSystemParameterValue(string variable, int driverDutyId)
        {
            return this.GetSystemParameterValue(variable, driverDutyId, null);
        }

        /// <summary>
        ///     Gets the system parameter value.
        /// </summary>
        /// <param name="variable">
        ///     The name of the variable.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The value of the system parameter. It's return value can be a double value or an
        ///     List&lt;int&gt; value.
        /// </returns>
        private object GetSystemParameterValue(string variable, int driverDutyId, IDutyParameters dutyParameters)
        {
            // Without explicit parameters the stored structure for the duty id is used, so it must
            // already be loaded.
            if (dutyParameters == null)
            {
                dutyParameters = this._driverDutiesParameters[driverDutyId];
            }

            // Only the first suffix form found is removed, since system parameters are looked up
            // under bare names.
            if (variable.Contains("[i]"))
            {
                variable = variable.Replace("[i]", string.Empty);
            }
            else if (variable.Contains("[i-1]"))
            {
                variable = variable.Replace("[i-1]", string.Empty);
            }
            else if (variable.Contains("[i+1]"))
            {
                variable = variable.Replace("[i+1]", string.Empty);
            }

            var systemParameterValue = dutyParameters.GetParameter(variable);
            if (systemParameterValue == null)
            {
                return null;
            }

            if (systemParameterValue is double)
            {
                return (double)systemParameterValue;
            }

            // Ints become doubles so callers only handle double or List<int>; any other type
            // yields null.
            if (systemParameterValue is int)
            {
                return Convert.ToDouble(systemParameterValue.ToString());
            }

            if (systemParameterValue is List<int>)
            {
                return systemParameterValue;
            }

            return null;
        }

        /// <summary>
        ///     Gets the procedure of a vector.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     The final procedure.
        /// </returns>
        private string GetVectorFinalProcedure(string procedure, int driverDutyId, int? index)
        {
            return this.GetVectorFinalProcedure(procedure, driverDutyId, index, null);
        }

        /// <summary>
        ///     Gets the procedure of a vector.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The final procedure.
        /// </returns>
        private string GetVectorFinalProcedure(string procedure, int driverDutyId, int? index, IDutyParameters dutyParameters)
        {
            // Turns a procedure into numeric text for the parser: operators, numbers and general
            // function names are copied, every other name is replaced by its value from
            // GetVariable, and aggregates over vectors are expanded to one argument per element by
            // calling this method again with each element index. For "a+b" with a = 1 and b = 2 it
            // returns "1+2".
            var finalProcedure = new StringBuilder();
            // isIsNaNfunction lets the name directly inside isNaN(...) be missing, and isNan
            // remembers that name so its later copies, which TransformVal writes twice, are also
            // written as NaN instead of aborting.
            var isIsNaNfunction = false;
            var isNan = string.Empty;

            procedure = procedure.Replace(" ", "");
            procedure = procedure.Replace("\r\n", "");

            // The indexes of the operators.
            var operatorIndex1 = -1;
            var operatorIndex2 = -1;
            var varStart = -1;
            var digitsOperatorIndex = -1;
            int? specialOperatorIndex = null;

            // Converting the val operator to the if operator.
            if (!this.TransformVal(ref procedure))
            {
                // Malformed val or vop calls give an empty result, which every caller treats as
                // unresolved.
                return string.Empty;
            }

            // vop bounds relative to [i] use this call's index; with a null index such bounds fail
            // and the procedure is unresolved.
            if (!this.TransformVop(ref procedure, index))
            {
                return string.Empty;
            }

            for (var i = 0; i < procedure.Length; i++)
            {
                operatorIndex1 = i;
                var character = procedure[i];
                // The first bracket that does not follow a separator marks where the pending name
                // ends.
                if (IsVector(character))
                {
                    if (operatorIndex2 == -1 && varStart != i - 1)
                    {
                        operatorIndex2 = i;
                    }
                }

                // Tests if is operator.
                if (IsOperator(character.ToString()))
                {
                    // A separator right after another is copied unchanged; '[' is excluded so a
                    // bare index such as "[i]" after an operator is still handled below.
                    if (varStart == i - 1 && character != '[')
                    {
                        finalProcedure.Append(character);
                        varStart = i;
                        continue;
                    }

                    // When a bracket was seen, the name ends at the bracket rather than at this
                    // separator.
                    if (operatorIndex2 != -1)
                    {
                        operatorIndex1 = operatorIndex2;
                        operatorIndex2 = -1;
                    }

                    var variable = procedure.Substring(varStart + 1, operatorIndex1 - (varStart != -1 ? varStart + 1 : 0));
                    if (this.IsGeneralFunction(variable))
                    {
                        // Set or cleared by every general function, so only the name right after
                        // isNaN gets the tolerance.
                        isIsNaNfunction = ("isNaN" == variable);
                        if (this.IsVectorSpecialOperator(variable))
                        {
                            finalProcedure.Append(variable);
                            // Position just after the '(' that follows the aggregate name.
                            specialOperatorIndex = i + 1;
                            var initialSpecialOperatorIndex = specialOperatorIndex;
                            // Reads up to the matching ')' or a top-level ',', so in "max(a[i],b)"
                            // only "a[i]" is expanded and ",b)" is copied normally afterwards.
                            var specialOperatorContent = this.GetSpecialOperatorContent(procedure, ref specialOperatorIndex);
                            if (specialOperatorContent.Contains("["))
                            {
                                if (specialOperatorIndex != initialSpecialOperatorIndex)
                                {
                                    // i is placed one before the terminator so the loop's i++
                                    // lands on the ')' or ',', which, being next to varStart, is
                                    // copied as is. For "sum(X[i])+1" the content ends at 7, i
                                    // becomes 7 and the ')' at 8 is copied next.
                                    i = specialOperatorIndex.Value - 2;
                                    varStart = i;
                                }

                                finalProcedure.Append('(');
                                var index2 = 0;
                                // The vector length comes from the name before the first '[' in
                                // the argument.
                                var variableName = this.GetVariableSize(specialOperatorContent);
                                var vectorSize = this.GetSizeFromVariable(variableName, driverDutyId, dutyParameters);
                                // An empty vector gives the aggregate the single argument 0.
                                if (vectorSize == 0)
                                {
                                    finalProcedure.Append(0);
                                    continue;
                                }

                                // For a vector [100, 200] the argument "X[i]" becomes "100,200",
                                // giving "sum(100,200)"; elements whose text is empty are left
                                // out.
                                while (index2 < vectorSize)
                                {
                                    var currentResult = this.GetVectorFinalProcedure(specialOperatorContent, driverDutyId, index2, dutyParameters);
                                    if (!string.IsNullOrEmpty(currentResult) && currentResult != string.Empty)
                                    {
                                        finalProcedure.Append(currentResult);
                                        var j = index2;
                                        if (j < vectorSize - 1)
                                        {
                                            finalProcedure.Append(',');
                                        }
                                    }

                                    index2++;
                                }

                                // A trailing comma remains when the last elements were left out
                                // and is removed; if all were left out the call is empty, and
                                // EvaluateCalculationProcedure turns it into NaN.
                                if (finalProcedure.ToString().EndsWith(","))
                                {
                                    finalProcedure.Length -= 1;
                                }

                                continue;
                            }

                            // Argument without brackets: the '(' is copied and the argument is
                            // processed as ordinary text.
                            finalProcedure.Append(character);
                            varStart = i;
                            continue;
                        }

                        // Other general functions are copied by name; the separator after them is
                        // appended below.
                        finalProcedure.Append(variable);
                    }
                    else if ((varStart + 1) != digitsOperatorIndex)
                    {
                        // Element index for a name followed by brackets: [i] keeps the current
                        // index, index text holding i with -1 or +1 shifts it by one, and a
                        // literal such as [2] selects element 2 whatever the current index.
                        int? variableIndex = index;
                        if (character == '[')
                        {
                            // An unclosed bracket gives a negative length and throws; the
                            // evaluating callers catch this.
                            var indexSubstring = procedure.Substring(i + 1, procedure.IndexOf(']', i) - i - 1);
                            if (indexSubstring.Contains("i"))
                            {
                                if (indexSubstring.Contains("-1"))
                                {
                                    variableIndex = variableIndex - 1;
                                }
                                else if (indexSubstring.Contains("+1"))
                                {
                                    variableIndex = variableIndex + 1;
                                }
                            }
                            else
                            {
                                int indexToAppend;
                                if (int.TryParse(indexSubstring, out indexToAppend))
                                {
                                    variableIndex = indexToAppend;
                                }
                            }
                        }

                        // A bracket with no name before it, such as "[i]*60", writes the index
                        // itself: at index 3 it becomes "3*60", and "[i+2]" becomes 5; only one
                        // digit after the sign is read.
                        if (string.IsNullOrEmpty(variable) && character == '[' && procedure.Length > (i + 2) && procedure[i + 1] == 'i' &&
                            index.HasValue)
                        {
                            if (procedure[i + 2] == ']')
                            {
                                finalProcedure.Append(index);
                            }
                            else if (procedure.Length > (i + 3))
                            {
                                char nextChar = procedure[i + 3];
                                int numberToAdd;
                                if (int.TryParse(nextChar.ToString(), out numberToAdd))
                                {
                                    if (IsDigit(procedure[i + 3].ToString()))
                                    {
                                        if (procedure[i + 2] == '+')
                                        {
                                            finalProcedure.Append(index + numberToAdd);
                                        }
                                        else if (procedure[i + 2] == '-')
                                        {
                                            finalProcedure.Append(index - numberToAdd);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            var variableValue = this.GetVariable(
                                variable,
                                driverDutyId,
                                variableIndex,
                                dutyParameters);
                            // Inside isNaN, or for a later copy of the name that was, a missing
                            // value is written as NaN instead of aborting.
                            if (isIsNaNfunction || isNan == variable)
                            {
                                finalProcedure.Append(variableValue == null ? "NaN" : variableValue.ToString().Replace(',', '.'));
                                isNan = variable;
                                isIsNaNfunction = false;
                            }
                            else
                            {
                                // Any other missing value makes the whole procedure unresolved.
                                if (variableValue == null)
                                {
                                    return string.Empty;
                                }

                                // Decimal commas become points, so values formatted in cultures
                                // that use a comma still read as numbers.
                                finalProcedure.Append(variableValue.ToString().Replace(',', '.'));
                            }
                        }
                    }

                    // The bracket contents were already used as the index, so they are skipped
                    // rather than copied; any other separator is copied.
                    if (character == '[')
                    {
                        var closeIndex = procedure.IndexOf(']', i);
                        i = closeIndex != -1 ? closeIndex : procedure.Length - 1;
                    }
                    else
                    {
                        finalProcedure.Append(character);
                    }

                    varStart = i;
                    digitsOperatorIndex = -1;
                }
                else if (Char.IsDigit(character) || character == '.')
                {
                    var allDigits = true;
                    for (var j = varStart > -1 ? varStart + 1 : 0; j < i + 1; j++)
                    {
                        allDigits &= Char.IsDigit(procedure[j]) || procedure[j] == '.';
                    }

                    if (allDigits)
                    {
                        if (digitsOperatorIndex == -1)
                        {
                            digitsOperatorIndex = i;
                        }

                        varStart = i;
                    }

                    finalProcedure.Append(character);
                }
            }

            // Resolves the name after the last separator; a procedure that is a single name (both
            // markers -1) is handled here too. Unlike names inside the text, a NaN value here also
            // makes the procedure unresolved.
            if (varStart + 1 != procedure.Length)
            {
                if (operatorIndex2 != -1)
                {
                    operatorIndex1 = operatorIndex2 - 1;
                }

                var variable = procedure.Substring(varStart + 1, operatorIndex1 - varStart);
                if (varStart != digitsOperatorIndex || varStart == -1 && digitsOperatorIndex == -1)
                {
                    var variableValue = this.GetVariable(variable, driverDutyId, index, dutyParameters);
                    if (isIsNaNfunction || isNan == variable)
                    {
                        finalProcedure.Append(variableValue == null ? "NaN" : variableValue.ToString().Replace(',', '.'));
                        isNan = variable;
                        isIsNaNfunction = false;
                    }
                    else
                    {
                        if (variableValue == null || Equals(variableValue, double.NaN))
                        {
                            return string.Empty;
                        }

                        finalProcedure.Append(variableValue.ToString().Replace(',', '.'));
                    }
                }
            }

            return finalProcedure.ToString();
        }

        /// <summary>
        ///     Transforms the "vop" operators in if operators.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     True = All right. False = Error occurred.
        /// </returns>
        public bool TransformVop(ref string procedure, int? index)
        {
            // Expands vop(name,start,end,sep) into name[start] sep name[start+1] and so on up to
            // name[end]: "vop(X,0,2,+)" becomes "X[0]+X[1]+X[2]". Bounds may be integers or [i],
            // [i+1], [i-1]. Returns false on a malformed call, with earlier calls already
            // rewritten.
            if (procedure.Contains("vop("))
            {
                var firstIndex = 0;

                firstIndex = procedure.IndexOf("vop(", firstIndex);
                while (firstIndex != -1)
                {
                    int? secondIndex = firstIndex + 4;
                    // The content runs to the matching ')', commas included; an unclosed call
                    // gives empty content and fails the comma test.
                    var operatorContent = this.GetSpecialOperatorContent(procedure, false, ref secondIndex);

                    if (!operatorContent.Contains(","))
                    {
                        return false;
                    }

                    // Empty pieces are dropped, so exactly four non-empty items are required.
                    var vopArray = operatorContent.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    if (vopArray.Length != 4)
                    {
                        return false;
                    }

                    var vopOperator = vopArray[0];
                    var vopStartIndex = vopArray[1];
                    var vopEndIndex = vopArray[2];
                    int vopStartIndexValue;
                    if (!this.GetVopIndex(vopStartIndex, index, out vopStartIndexValue))
                    {
                        return false;
                    }

                    int vopEndIndexValue;
                    if (!this.GetVopIndex(vopEndIndex, index, out vopEndIndexValue))
                    {
                        return false;
                    }

                    var operators = vopArray[3];
                    // Removes "vop(" (4 characters), the content and the closing ')' (1).
                    procedure = procedure.Remove(firstIndex, operatorContent.Length + 5);
                    var newVectorEquation = new System.Text.StringBuilder();
                    for (var i = vopStartIndexValue; i <= vopEndIndexValue; i++)
                    {
                        newVectorEquation.Append(vopOperator);
                        newVectorEquation.Append("[");
                        newVectorEquation.Append(i);
                        newVectorEquation.Append("]");
                        newVectorEquation.Append(operators);
                    }

                    var newVectorEquationString = newVectorEquation.ToString();
                    // The separator written after the last element is cut off.
                    if (newVectorEquationString.EndsWith(operators))
                    {
                        newVectorEquationString = newVectorEquationString.Substring(0, newVectorEquationString.Length - operators.Length);
                    }

                    // A start above the end produces no elements and becomes NaN.
                    if (newVectorEquationString == string.Empty)
                    {
                        newVectorEquationString = "NaN";
                    }

                    procedure = procedure.Insert(firstIndex, newVectorEquationString);
                    // Searches again from the same position, since the inserted text begins there.
                    firstIndex = procedure.IndexOf("vop(", firstIndex);
                }
            }

            return true;
        }

        /// <summary>
        ///     Transforms the "val" operators in if operators.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <returns>
        ///     True = All right. False = Error occurred.
        /// </returns>
        public bool TransformVal(ref string procedure)
        {
            // Rewrites val(expr,default) as if(isNaN(expr),default,expr) so a missing value falls
            // back to the default; the isNaN handling in GetVectorFinalProcedure lets both copies
            // of expr be missing.
            if (procedure.Contains("val("))
            {
                var firstIndex = 0;

                firstIndex = procedure.IndexOf("val(", firstIndex);
                while (firstIndex != -1)
                {
                    int? secondIndex = firstIndex + 4;
                    var operatorContent = this.GetSpecialOperatorContent(procedure, false, ref secondIndex);

                    if (!operatorContent.Contains(","))
                    {
                        return false;
                    }
                    // The last comma splits, so the expression may contain commas:
                    // "val(max(a,b),0)" gives "max(a,b)" and default "0".
                    var lastCommaIndex = operatorContent.LastIndexOf(",");
                    var variable = operatorContent.Substring(0, lastCommaIndex);
                    var vopArray = operatorContent.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    var defaultValue = vopArray[vopArray.Length - 1];
                    // The extra 5 covers "val(" and the closing ')'.
                    procedure = procedure.Remove(firstIndex, operatorContent.Length + 5);
                    procedure = procedure.Insert(firstIndex, string.Format("if(isNaN({0}),{1},{0})", variable, defaultValue));
                    firstIndex = procedure.IndexOf("val(", firstIndex);
                }
            }

            return true;
        }

        /// <summary>
        ///     Gets the index of a "vop" function.
        /// </summary>
        /// <param name="vopIndex">
        ///     The "vop" index.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="outputIndex">
        ///     The output index.
        /// </param>
        /// <returns>
        ///     True = Parsed with success. False = Error.
        /// </returns>
        private bool GetVopIndex(string vopIndex, int? index, out int outputIndex)
        {
            // Relative bounds need the current index; without one the call fails.
            if (vopIndex.Contains("[i"))
            {
                if (index == null)
                {
                    outputIndex = 0;
                    return false;
                }

                outputIndex = index.Value;

                // Only +1 and -1 shift; any other text after "[i" keeps the current index.
                if (vopIndex.Contains("+1]"))
                {
                    outputIndex = outputIndex + 1;
                }

                if (vopIndex.Contains("-1]"))
                {
                    outputIndex = outputIndex - 1;
                }
            }
            else
            {
                // Otherwise the bound must be a plain integer.
                if (!int.TryParse(vopIndex, out outputIndex))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Method to get the variable contained on a variable with vector instance.
        /// </summary>
        /// <param name="specialOperatorContent">
        ///     The special operator content.
        /// </param>
        /// <returns>
        ///     The variable name to calculate it's size.
        /// </returns>
        private string GetVariableSize(string specialOperatorContent)
        {
            // Returns the name before the first '[' by walking back to the nearest IsCharOperator
            // character: "a*X[i]" gives "X". Content without '[' makes IndexOf -1 and Substring
            // throw; the only caller checks for '[' first.
            var vectorOpenerIndex = specialOperatorContent.IndexOf('[');
            var startIndex = 0;
            for (var i = vectorOpenerIndex; i >= 0; i--)
            {
                if (IsCharOperator(specialOperatorContent[i]))
                {
                    startIndex = i + 1;
                    break;
                }
            }

            var variableName = specialOperatorContent.Substring(startIndex, vectorOpenerIndex - startIndex);

            return variableName;
        }

        /// <summary>
        ///     Gets a special operator whole content.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <param name="index">
        ///     The start index.
        /// </param>
        /// <returns>
        ///     The special operator whole content.
        /// </returns>
        private string GetSpecialOperatorContent(string procedure, ref int? index)
        {
            return this.GetSpecialOperatorContent(procedure, true, ref index);
        }

        /// <summary>
        ///     Gets a special operator whole content.
        /// </summary>
        /// <param name="procedure">
        ///     The procedure.
        /// </param>
        /// <param name="isToEndInComma">
        ///     Indicates if the end of the special operator ends in a comma.
        /// </param>
        /// <param name="index">
        ///     The start index.
        /// </param>
        /// <returns>
        ///     The special operator whole content.
        /// </returns>
        private string GetSpecialOperatorContent(string procedure, bool isToEndInComma, ref int? index)
        {
            // countOperators is the parenthesis depth relative to the start position.
            var countOperators = 0;
            if (index == null)
            {
                return string.Empty;
            }

            var startIndex = index.Value;
            // From "sum(a[i]*(b+1))", starting after "sum(", the inner pair raises and lowers the
            // depth and the final ')' at depth 0 ends the content as "a[i]*(b+1)".
            for (var i = startIndex; i < procedure.Length; i++)
            {
                if (procedure[i] == '(')
                {
                    countOperators++;
                    continue;
                }

                if (procedure[i] == ')')
                {
                    if (countOperators == 0)
                    {
                        // index moves just past the terminator so the caller can continue after
                        // it.
                        index = i + 1;
                        return procedure.Substring(startIndex, i - startIndex);
                    }

                    countOperators--;
                    continue;
                }

                // A comma ends the content only at depth 0 and only when isToEndInComma is set.
                if (!isToEndInComma || procedure[i] != ',' || countOperators != 0)
                {
                    continue;
                }

                index = i + 1;
                return procedure.Substring(startIndex, i - startIndex);
            }

            // No terminator: empty content, with index left unchanged.
            return string.Empty;
        }

        /// <summary>
        ///     Gets the size of the vector.
        /// </summary>
        /// <param name="variable">
        ///     The variable name.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     The int.
        /// </returns>
        private int GetSizeFromVariable(string variable, int driverDutyId)
        {
            return this.GetSizeFromVariable(variable, driverDutyId, null);
        }

        /// <summary>
        ///     Gets the Vector size.
        /// </summary>
        /// <param name="variable">
        ///     The variable name.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The int.
        /// </returns>
        private int GetSizeFromVariable(string variable, int driverDutyId, IDutyParameters dutyParameters)
        {
            // Size comes from a fixed Dimension, then from the parameter named as its dimension,
            // then from the length of a list-valued system parameter, and is 0 when none applies.
            variable = variable.Replace(" ", string.Empty);
            if (variable.Contains("[i]"))
            {
                variable = variable.Replace("[i]", string.Empty);
            }
            else if (variable.Contains("[i-1]"))
            {
                variable = variable.Replace("[i-1]", string.Empty);
            }
            else if (variable.Contains("[i+1]"))
            {
                variable = variable.Replace("[i+1]", string.Empty);
            }

            var parameter = _glDocument.Config.GetParameterByName(variable);
            if (parameter != null)
            {
                if (parameter.Dimension != null)
                {
                    return parameter.Dimension.Value;
                }

                if (parameter.DimensionParameter != null)
                {
                    // The dimension parameter's value is read through the stored structure, not
                    // through dutyParameters.
                    var value = this.GetVectorParameterSize(parameter.DimensionParameter.Name, driverDutyId);
                    if (value != null)
                    {
                        return value.Value;
                    }
                }
            }

            var systemParameterValue = this.GetSystemParameterValue(variable, driverDutyId, dutyParameters);
            if (systemParameterValue is List<int>)
            {
                return ((List<int>)systemParameterValue).Count;
            }

            return 0;
        }

        /// <summary>
        ///     Gets a Vector parameter.
        /// </summary>
        /// <param name="vectorParameterName">
        ///     The vector parameter name.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <returns>
        ///     The vector parameter.
        /// </returns>
        private object GetVectorParameter(string vectorParameterName, int driverDutyId)
        {
            return this.GetVectorParameter(vectorParameterName, driverDutyId, null);
        }

        /// <summary>
        ///     Gets a Vector parameter.
        /// </summary>
        /// <param name="vectorParameterName">
        ///     The vector parameter name.
        /// </param>
        /// <param name="driverDutyId">
        ///     The driver duty identifier.
        /// </param>
        /// <param name="dutyParameters">
        ///     The duty parameters.
        /// </param>
        /// <returns>
        ///     The vector parameter.
        /// </returns>
        private object GetVectorParameter(string vectorParameterName, int driverDutyId, DutyParameters dutyParameters)
        {
            // The priority chain comes first; a found entry returns its Value even when null, and
            // system parameters are read only when no entry exists at any level.
            var globalScheduleParameter = this.GetParameterValue(vectorParameterName, null);
            if (globalScheduleParameter != null)
            {
                return globalScheduleParameter.Value;
            }

            return this.GetSystemParameterValue(vectorParameterName, driverDutyId, dutyParameters);
        }

        /// <summary>
        ///     Gets a Vector parameter size.
        /// </summary>
        /// <param name="vectorParameterName">
        ///     The vector parameter name.
        /// </param>
        /// <param name="id">
        ///     The identifier.
        /// </param>
        /// <returns>
        ///     The size.
        /// </returns>
        private int? GetVectorParameterSize(string vectorParameterName, int id)
        {
            // A list gives its length; a double goes through Convert.ToInt32, which rounds to
            // nearest with ties to even (2.5 gives 2, 3.5 gives 4); a boxed int is returned as is,
            // and anything else gives null.
            var obj = this.GetVectorParameter(vectorParameterName, id);
            if (obj is List<int>)
            {
                return ((List<int>)obj).Count;
            }

            if (obj is double)
            {
                return Convert.ToInt32(obj);
            }

            return obj as int?;
        }

        /// <summary>
        ///     Gets the Vehicle Changes.
        /// </summary>
        /// <param name="vehicleDuties">
        ///     The vehicle duties.
        /// </param>
        /// <param name="numberStartVehicleDuties">
        ///     The number start vehicle duties.
        /// </param>
        /// <param name="currentWorkBlock">
        ///     The current work block.
        /// </param>
        /// <param name="numberVehicleChanges">
        ///     The number vehicle changes.
        /// </param>
        /// <param name="tmpNumberVehicleChangesInRun">
        ///     The temporary number vehicle changes in run.
        /// </param>
        private void GetVehicleChanges(List<int> vehicleDuties, ref int numberStartVehicleDuties, WorkBlock currentWorkBlock, ref int numberVehicleChanges, ref int tmpNumberVehicleChangesInRun)
        {
            // vehicleDuties holds the ids of the current vehicle set in its first
            // numberStartVehicleDuties positions, followed by ids picked up since. A change is
            // counted when every vehicle of the current set has left, and the ids still present
            // then become the new set. Blocks with {A}, {A,B}, {B}, {C} count two changes, at {B}
            // and at {C}.
            foreach (var vehicleDuty in currentWorkBlock.VehicleDuties)
            {
                if (!vehicleDuties.Contains(vehicleDuty.Id))
                {
                    vehicleDuties.Add(vehicleDuty.Id);
                }
            }

            // Members of the current set missing from this block.
            var degradedVehicleDuties = new List<int>();
            for (var i = 0; i < numberStartVehicleDuties; i++)
            {
                var vehicleDutyId = vehicleDuties[i];
                var contains = false;

                foreach (var vehicleDuty in currentWorkBlock.VehicleDuties)
                {
                    if (vehicleDuty.Id != vehicleDutyId)
                    {
                        continue;
                    }

                    contains = true;
                    break;
                }

                if (!contains)
                {
                    degradedVehicleDuties.Add(vehicleDutyId);
                }
            }

            // Ids added later but absent from this block are dropped without counting a change.
            var removeVehicleDuties = new List<int>();
            for (var i = numberStartVehicleDuties; i < vehicleDuties.Count; i++)
            {
                var vehicleDutyId = vehicleDuties[i];
                var contains = false;
                foreach (var vehicleDuty in currentWorkBlock.VehicleDuties)
                {
                    if (vehicleDuty.Id != vehicleDutyId)
                    {
                        continue;
                    }

                    contains = true;
                    break;
                }

                if (!contains)
                {
                    removeVehicleDuties.Add(vehicleDutyId);
                }
            }

            foreach (var removeVehicleDuty in removeVehicleDuties)
            {
                vehicleDuties.Remove(removeVehicleDuty);
            }

            if (degradedVehicleDuties.Count > 0)
            {
                foreach (var degradedVehicleDuty in degradedVehicleDuties)
                {
                    vehicleDuties.Remove(degradedVehicleDuty);
                }

                // The whole set has gone: the change is counted for the duty and for the run, and
                // the remaining ids form the new set.
                if (degradedVehicleDuties.Count == numberStartVehicleDuties)
                {
                    numberVehicleChanges++;
                    tmpNumberVehicleChangesInRun++;
                    numberStartVehicleDuties = vehicleDuties.Count;
                }
                else
                {
                    // Only part of the set left: the set shrinks and no change is counted.
                    numberStartVehicleDuties -= degradedVehicleDuties.Count;
                }
            }
        }

        /// <summary>
        ///     Checks if the variable is a time.
        /// </summary>
        /// <param name="parameterName">
        ///     The parameter name.
        /// </param>
        /// <param name="index">
        ///     The index.
        /// </param>
        /// <returns>
        ///     True = Is a time.
        /// </returns>
        private bool IsVariableTime(string parameterName, int? index)
        {
            // Static parameters use IsTime of the entry found through the priority chain and
            // dynamic ones use the definition's IsTime; input parameters, unknown names and static
            // ones without an entry fall back to the system parameter definitions.
            var parameter = this._glDocument.Config.GetParameterByName(parameterName);
            if (parameter != null)
            {
                switch (parameter.UseType)
                {
                    case (int)ParameterType.Static:
                        var scheduleParam = this.GetParameterValue(parameterName, index);
                        if (scheduleParam != null)
                        {
                            return scheduleParam.Parameter.IsTime;
                        }

                        break;
                    case (int)ParameterType.Dynamic:
                        return parameter.IsTime;
                }
            }

            return DutyParameters.IsSystemParameterTime(parameterName);
        }

        /// <summary>
        ///     Opens the branch to validate for circular reference.
        /// </summary>
        /// <param name="parameterName">
        ///     The parameter name.
        /// </param>
        /// <param name="variable">
        ///     The variable.
        /// </param>
        /// <param name="variables">
        ///     The list of variables.
        /// </param>
        /// <returns>
        ///     True = No reference. False = Reference.
        /// </returns>
        private bool OpenBranch(string parameterName, string variable, List<string> variables)
        {
            // Looks up the configuration parameter with exactly this name; unknown names, a null
            // use type, static parameters and other use types end the branch with no cycle.
            foreach (var para in this._glDocument.Config.Parameters)
            {
                if (para.Name != variable)
                {
                    continue;
                }

                var paraUseType = para.UseType;
                if (paraUseType == null)
                {
                    break;
                }

                switch (paraUseType)
                {
                    // Dynamic and validation parameters have procedures, so the name joins the
                    // chain and their procedure is checked recursively.
                    case (int)ParameterType.Dynamic:
                    case (int)ParameterType.Validation:
                        {
                            this.CircularInvalidParameter = variable;
                            variables.Add(variable);
                            return this.CheckCircularReference(parameterName, para.Procedure, variables);
                        }
                    case (int)ParameterType.Static:
                        {
                            return true;
                        }
                }

                break;
            }

            return true;
        }

        /// <summary>
        ///     Validates one driver duty.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <param name="validationParameters">
        ///     The validation parameters.
        /// </param>
        /// <returns>
        ///     The number of rules/validations which failed.
        /// </returns>
        private int ValidateDriverDuty(DriverDuty driverDuty, IEnumerable<Parameter> validationParameters)
        {
            if (driverDuty.IsValidated)
            {
                return -1;
            }

            // The state is reset so messages from an earlier validation are discarded.
            var numberFailedValidations = 0;
            driverDuty.DutyState = States.Green;
            driverDuty.DutyStateContent = new List<string>();
            // GetParameterValue reads these two, so they must belong to this duty before any
            // procedure is evaluated.
            this.DriverDuty = driverDuty;
            this._driverDutyType = driverDuty.DriverDutyType;
            // Meal durations must be in the structure before rules that read them run; this also
            // builds the structure if missing.
            this.LoadMealsTimesStructure(driverDuty);
            var mealsToValidate = driverDuty.DriverDutyType.MealsToValidate;
            var validateFirstLunch = false;
            var validateSecondLunch = false;
            // Any other setting leaves both flags false, so both meal rules are skipped.
            switch (mealsToValidate)
            {
                case (int)MealsValidation.OnlyValidateLunch:
                    validateFirstLunch = true;
                    break;
                case (int)MealsValidation.ValidateBothLunch:
                    validateFirstLunch = true;
                    validateSecondLunch = true;
                    break;
                case (int)MealsValidation.OnlyValidateDinner:
                    validateSecondLunch = true;
                    break;
            }

            foreach (var para in validationParameters)
            {
                // Only rules scoped to the driver duty that carry a message take part.
                if (para.Scope != (int)ParameterScope.DriverDuty || string.IsNullOrEmpty(para.Message))
                {
                    continue;
                }

                string message;
                // Base parameters hold a resource key and are skipped when the key is absent;
                // other parameters hold the message text itself.
                if (para.IsBaseParameter)
                {
                    if (!this._resourceDictionary.Contains(para.Message))
                    {
                        continue;
                    }

                    message = this._resourceDictionary[para.Message].ToString();
                }
                else
                {
                    message = para.Message;
                }

                var procedure = para.Procedure;
                procedure = procedure.Replace(" ", string.Empty);
                procedure = procedure.Replace("\r\n", string.Empty);

                // A rule containing "[i" is evaluated once per element of the vector named before
                // the first "[i": for a three-element vector, "X[i]<=Y" is checked at 0, 1 and 2,
                // and each failing element adds its own message.
                if (procedure.Contains("[i"))
                {
                    var indexOfBracketOpen = procedure.IndexOf("[i");
                    var startIndex = 0;
                    for (var i = indexOfBracketOpen - 1; i > -1; i--)
                    {
                        if (IsOperator(procedure[i].ToString()))
                        {
                            startIndex = i + 1;
                            break;
                        }
                    }

                    var arrayName = procedure.Substring(startIndex, indexOfBracketOpen - startIndex);
                    // The size comes through the priority chain and the stored structure; a null
                    // size skips the rule.
                    var arraySize = this.GetVectorParameterSize(arrayName, driverDuty.Id);
                    if (arraySize != null)
                    {
                        for (var i = 0; i < arraySize; i++)
                        {
                            // These two named rules follow the meal setting read above.
                            if (para.Name == "D_ValidateMinLunchTime" && !validateFirstLunch)
                            {
                                continue;
                            }

                            if (para.Name == "D_ValidateMinDinnerTime" && !validateSecondLunch)
                            {
                                continue;
                            }

                            var passed = this.EvaluateVectorValidationProcedure(i, procedure, driverDuty.Id);
                            if (passed)
                            {
                                continue;
                            }

                            // A failure whose message cannot be completed is neither reported nor
                            // counted and does not turn the duty red.
                            var messageReturned = this.GetMessageResourceReplaced(message, driverDuty.Id, i);
                            if (string.IsNullOrEmpty(messageReturned))
                            {
                                continue;
                            }

                            driverDuty.DutyState = States.Red;
                            driverDuty.DutyStateContent.Add(messageReturned);
                            numberFailedValidations++;
                        }
                    }
                }
                else
                {
                    var result = this.EvaluateValidationProcedure(procedure, driverDuty.Id);
                    if (result)
                    {
                        continue;
                    }

                    var messageReturned = this.GetMessageResourceReplaced(message, driverDuty.Id, null);
                    if (string.IsNullOrEmpty(messageReturned))
                    {
                        continue;
                    }

                    driverDuty.DutyState = States.Red;
                    driverDuty.DutyStateContent.Add(messageReturned);
                    numberFailedValidations++;
                }
            }

            // Travel time problems add messages and set the state red without adding to the
            // returned count.
            this.ValidateCrewTravelTime(driverDuty);
            var dutyState = driverDuty.DutyState;
            var dutyStateContent = driverDuty.DutyStateContent;
            // Locals are passed by ref because C# does not allow properties as ref arguments; the
            // results are copied back afterwards.
            VisualValidation.ValidateWorkBlockAndTripsEdges(this._resourceDictionary, driverDuty.WorkBlocks, ref dutyState, ref dutyStateContent);
            driverDuty.DutyState = dutyState;
            driverDuty.DutyStateContent = dutyStateContent;
            // Built after every check so the summary holds all messages and the final state.
            this.SetDriverDutyValidationWindowState(driverDuty);
            // Later calls skip this duty while IsValidated stays true.
            driverDuty.IsValidated = true;
            return numberFailedValidations;
        }

        /// <summary>
        /// Validates the Crew Travel Time between each work block.
        /// </summary>
        /// <param name="driverDuty"> The driver duty. </param>
        private void ValidateCrewTravelTime(DriverDuty driverDuty)
        {
            // Ordered work blocks by start time.
            for (var i = 1; i < driverDuty.OrderedWorkBlocks.Count; i++)
            {
                // Blocks are compared in start order, each with the one before it.
                var previousWorkBlock = driverDuty.OrderedWorkBlocks[i-1];
                var currentWorkBlock = driverDuty.OrderedWorkBlocks[i];
                var previousWorkBlockNode = previousWorkBlock.EndNode;
                var currentWorkBlockNode = currentWorkBlock.StartNode;
                int? travelTime = null;
                // Only a change of node needs travel; the same node, or a missing node on either
                // side, is not checked.
                if (previousWorkBlockNode != null && currentWorkBlockNode != null && previousWorkBlockNode != currentWorkBlockNode)
                {
                    var hasTravelTimeBetweenNodes = false;
                    var hasEnoughTravelTimeBetweenNodes = false;
                    // The travel time comes from the previous end node's entry for the next start
                    // node.
                    foreach (var crewTravelTime in previousWorkBlockNode.CrewTravelTimes)
                    {
                        if (crewTravelTime.Node == currentWorkBlockNode)
                        {
                            travelTime = crewTravelTime.Duration;
                            // An entry without a duration counts as no connection.
                            if (travelTime == null)
                            {
                                break;
                            }

                            hasTravelTimeBetweenNodes = true;

                            // ReSharper disable once PossibleInvalidOperationException
                            if (currentWorkBlock.StartTime.Value - previousWorkBlock.EndTime.Value < travelTime.Value)
                            {
                                // Example: the previous block ends at 36000 at one node and the
                                // next starts at 36600 at another with travel 900; the 600
                                // available is less than 900, so the not-enough message is added.
                                break;
                            }

                            hasEnoughTravelTimeBetweenNodes = true;
                            break;
                        }
                    }

                    // No entry or no duration: the move is reported as impossible, with both nodes
                    // and times as hh:mm.
                    if (!hasTravelTimeBetweenNodes)
                    {
                        var timeConverter = new IntTimeConverter();
                        var oldTime = timeConverter.ConvertIntToTime(previousWorkBlock.EndTime, "hh:mm");
                        var newTime = timeConverter.ConvertIntToTime(currentWorkBlock.StartTime, "hh:mm");
                        driverDuty.DutyState = States.Red;
                        driverDuty.DutyStateContent.Add(
                            string.Format(
                                this._resourceDictionary["Validation_DriverDutyCrewTravelTimeNotPossible"].ToString(),
                                previousWorkBlockNode.Name,
                                oldTime,
                                currentWorkBlockNode.Name,
                                newTime));
                    }
                    else if (!hasEnoughTravelTimeBetweenNodes)
                    {
                        driverDuty.DutyState = States.Red;
                        var timeConverter = new IntTimeConverter();
                        var oldTime = timeConverter.ConvertIntToTime(previousWorkBlock.EndTime, "hh:mm");
                        var newTime = timeConverter.ConvertIntToTime(currentWorkBlock.StartTime, "hh:mm");
                        var availableTravelTime = timeConverter.ConvertIntToTime(travelTime, "hh:mm");
                        // ReSharper disable once PossibleInvalidOperationException
                        var requiredTravelTime = timeConverter.ConvertIntToTime(
                            currentWorkBlock.StartTime.Value - previousWorkBlock.EndTime.Value,
                            "hh:mm");
                        // The format receives the gap between the blocks first, then the
                        // configured travel duration, then both nodes and times.
                        driverDuty.DutyStateContent.Add(
                            string.Format(
                                this._resourceDictionary["Validation_DriverDutyCrewTravelTimeNotEnoughTime"].ToString(),
                                requiredTravelTime,
                                availableTravelTime,
                                previousWorkBlockNode.Name,
                                oldTime,
                                currentWorkBlockNode.Name,
                                newTime));
                    }
                }
            }
        }

        /// <summary>
        ///     Set the Driver Duty state for the GUI.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        private void SetDriverDutyValidationWindowState(DriverDuty driverDuty)
        {
            // standardValidationState stays true only for green and decides whether the error list
            // is appended.
            var standardValidationState = true;

            string colorValidation;
            switch (driverDuty.DutyState)
            {
                case States.Green:
                    colorValidation = Application.Current.Resources["Validation_Green"].ToString();
                    break;
                case States.Yellow:
                    colorValidation = Application.Current.Resources["Validation_Yellow"].ToString();
                    standardValidationState = false;
                    break;
                case States.Red:
                    colorValidation = Application.Current.Resources["Validation_Red"].ToString();
                    standardValidationState = false;
                    break;
                // Any other state throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            driverDuty.DutyValidationWindowStateText = colorValidation;
            var validationText = new StringBuilder();
            // The summary starts with the duty type's name, followed by duration figures formatted
            // as hh:mm.
            validationText.AppendLine(string.Format("{0}: {1}", Application.Current.Resources["elementTypeName_DriverDutyType"], driverDuty.DriverDutyType.Name));
            validationText.AppendLine(string.Empty);
            validationText.AppendLine(Application.Current.Resources["ValidationWindow_Data"].ToString());

            var driverDutyParameters = driverDuty.Parameters;
            var conv = new IntTimeConverter();
            // Work block time is the sum of run durations minus the small interruptions: runs 7200
            // and 10800 with one 600 interruption give 17400.
            validationText.AppendLine(
                string.Format(
                    "{0} {1}",
                    Application.Current.Resources["ValidationWindow_WorkBlocksDuration"],
                    conv.ConvertIntToTime(
                        (driverDutyParameters.D_RunsDurations.Sum() - driverDutyParameters.D_SmallInterruptionsDurations.Sum()), "hh:mm")));
            validationText.AppendLine(
                string.Format(
                    "{0} {1}",
                    Application.Current.Resources["ValidationWindow_Amplitude"],
                    conv.ConvertIntToTime(
                        (int?)this.GetVariable("D_Amplitude", driverDuty.Id, null), "hh:mm")));

            validationText.AppendLine(Application.Current.Resources["ValidationWindow_RunDurations"].ToString());
            foreach (var time in driverDutyParameters.D_RunsDurations)
            {
                validationText.AppendFormat("  {0}", conv.ConvertIntToTime(time, "hh:mm"));
            }

            validationText.AppendLine(string.Empty);

            validationText.AppendLine(Application.Current.Resources["ValidationWindow_BreakDurations"].ToString());
            foreach (var time in driverDutyParameters.D_BreaksDurations)
            {
                validationText.AppendFormat("  {0}", conv.ConvertIntToTime(time, "hh:mm"));
            }

            validationText.AppendLine(string.Empty);

            validationText.AppendLine(
                string.Format(
                    "{0} {1}",
                    Application.Current.Resources["ValidationWindow_NormalWorkTime"],
                    conv.ConvertIntToTime((int?)this.GetVariable("D_NormalWorkTime", driverDuty.Id, null), "hh:mm")));

            var overtimeWorkTime = this.GetVariable("D_OvertimeWorkTime", driverDuty.Id, null);
            // Lifted comparison: a null value is not greater than 0, so missing and zero values
            // both omit the line.
            if (overtimeWorkTime > 0)
            {
                validationText.AppendLine(
                    string.Format(
                        "{0} {1}",
                        Application.Current.Resources["ValidationWindow_OvertimeWorkTime"],
                        conv.ConvertIntToTime((int?)overtimeWorkTime, "hh:mm")));
            }

            var nightNormalWorkTime = this.GetVariable("D_NightNormalWorkTime", driverDuty.Id, null);
            if (nightNormalWorkTime > 0)
            {
                validationText.AppendLine(
                    string.Format(
                        "{0} {1}",
                        Application.Current.Resources["ValidationWindow_NightNormalWorkTime"],
                        conv.ConvertIntToTime((int?)nightNormalWorkTime, "hh:mm")));
            }

            var nightOvertimeWorkTime = this.GetVariable("D_NightOvertimeWorkTime", driverDuty.Id, null);
            if (nightOvertimeWorkTime > 0)
            {
                validationText.AppendLine(
                    string.Format(
                        "{0} {1}",
                        Application.Current.Resources["ValidationWindow_NightOvertimeWorkTime"],
                        conv.ConvertIntToTime((int?)nightOvertimeWorkTime, "hh:mm")));
            }

            // Non-green duties get their messages appended, one per line.
            if (!standardValidationState)
            {
                validationText.AppendLine(string.Empty);
                validationText.AppendLine(Application.Current.Resources["ValidationWindow_Validation"].ToString());

                var validationErrors = new StringBuilder();
                if (driverDuty.DutyStateContent != null)
                {
                    foreach (var validationError in driverDuty.DutyStateContent)
                    {
                        validationErrors.AppendLine(validationError);
                    }
                }

                validationText.AppendLine(validationErrors.ToString());
            }

            driverDuty.DutyValidationWindowStateContent = validationText.ToString();
        }

        /// <summary>
        ///     Loads the Meals times structure.
        /// </summary>
        /// <param name="driverDuty">
        ///     The driver duty.
        /// </param>
        /// <param name="parameters">
        ///     The parameters.
        /// </param>
        private void LoadMealsTimesStructure(DriverDuty driverDuty, DutyParameters parameters)
        {
            // -1 marks a meal window limit that is not configured, which GetMealsInAllHours treats
            // as absent.
            var firstMealStartTimeValue = -1;
            var firstMealEndTimeValue = -1;
            var secondMealStartTimeValue = -1;
            var secondMealEndTimeValue = -1;

            // Read through the priority chain without an index, so a duty or duty-type value
            // overrides the schedule.
            var firstMealStartTime = this.GetParameterValue("G_FirstMealStartTime", null);
            if (firstMealStartTime != null && firstMealStartTime.Value != null)
            {
                firstMealStartTimeValue = Convert.ToInt32(firstMealStartTime.Value);
            }

            var firstMealEndTime = this.GetParameterValue("G_FirstMealEndTime", null);
            if (firstMealEndTime != null && firstMealEndTime.Value != null)
            {
                firstMealEndTimeValue = Convert.ToInt32(firstMealEndTime.Value);
            }

            var secondMealStartTime = this.GetParameterValue("G_SecondMealStartTime", null);
            if (secondMealStartTime != null && secondMealStartTime.Value != null)
            {
                secondMealStartTimeValue = Convert.ToInt32(secondMealStartTime.Value);
            }

            var secondMealEndTime = this.GetParameterValue("G_SecondMealEndTime", null);
            if (secondMealEndTime != null && secondMealEndTime.Value != null)
            {
                secondMealEndTimeValue = Convert.ToInt32(secondMealEndTime.Value);
            }

            // Duty span from the first block start to the last block end;
            // LoadDriverDutyValidationStructure does not set these when the duty has no blocks.
            var workBlocksStartTime = parameters.D_WorkBlocksStartTime;
            var workBlocksEndTime = parameters.D_WorkBlocksEndTime;
            var minMealTime = this.GetParameterValue("T_MinMealTime", null);
            var minMealTimeValue = 0;
            if (minMealTime != null)
            {
                // An entry with a null Value gives 0, as Convert.ToInt32 does for a null object.
                minMealTimeValue = Convert.ToInt32(minMealTime.Value);
            }

            var lunchDurations = new List<int>();
            var dinnerDurations = new List<int>();
            var meals = this.GetMealsInAllHours(
                driverDuty,
                this._numberHours,
                firstMealStartTimeValue,
                firstMealEndTimeValue,
                secondMealStartTimeValue,
                secondMealEndTimeValue,
                minMealTimeValue,
                workBlocksStartTime,
                workBlocksEndTime,
                ref lunchDurations,
                ref dinnerDurations);
            // Sorting by Number interleaves lunches (odd) and dinners (even) by day.
            var mealsDurations = meals.OrderBy(mealParameter => mealParameter.Number).Select(mealParameter => mealParameter.EndTime - mealParameter.StartTime).ToList();
            parameters.D_MealsDurations = mealsDurations;

            parameters.D_LunchDurations = lunchDurations;
            parameters.D_DinnerDurations = dinnerDurations;
        }

        /// <summary>
        ///     Loads the driver duty validation structure into the dictionary.
        /// </summary>
        private void LoadDriverDutiesValidationStructure()
        {
            // Only duties without a structure are built, so calling this again loads new duties
            // only.
            var driverDuties = _glDocument.Schedule.DriverDuties;
            // DriverDuty is switched to each duty while its structure is built, since parameter
            // lookups read it, and restored afterwards; _driverDutyType is left at the last built
            // duty's type.
            var previousDriverDuty = this.DriverDuty;
            foreach (var driverDuty in driverDuties.Where(driverDuty => !_driverDutiesParameters.ContainsKey(driverDuty.Id)))
            {
                this.DriverDuty = driverDuty;
                _driverDutiesParameters.Add(driverDuty.Id, this.LoadDriverDutyValidationStructure(driverDuty));
                this.LoadDynamicParameterIntoParametersListForReportPurposes(driverDuty);
            }

            this.DriverDuty = previousDriverDuty;
        }

        /// <summary>
        /// Loads the driver duty Driving duration, Normal work time, Overtime work time, Night normal work time and Night overtime work time.
        /// </summary>
        /// <param name="driverDuty"> The driver duty. </param>
        private void LoadDynamicParameterIntoParametersListForReportPurposes(DriverDuty driverDuty)
        {
            // Values are truncated to int and stored on the duty, and a null result leaves the
            // existing value; these calls also fill the cache for this duty.
            var drivingDuration = this.GetVariable("D_DrivingDuration", driverDuty.Id, null);
            if (drivingDuration != null)
            {
                driverDuty.Parameters.D_DriveTime = (int)drivingDuration.Value;
            }

            var normalWorkTime = this.GetVariable("D_NormalWorkTime", driverDuty.Id, null);
            if (normalWorkTime != null)
            {
                driverDuty.Parameters.D_NormalWorkTime = (int)normalWorkTime.Value;
            }

            var overtimeWorkTime = this.GetVariable("D_OvertimeWorkTime", driverDuty.Id, null);
            if (overtimeWorkTime != null)
            {
                driverDuty.Parameters.D_OvertimeWorkTime = (int)overtimeWorkTime.Value;
            }

            var nightNormalWorkTime = this.GetVariable("D_NightNormalWorkTime", driverDuty.Id, null);
            if (nightNormalWorkTime != null)
            {
                driverDuty.Parameters.D_NightNormalWorkTime = (int)nightNormalWorkTime.Value;
            }

            var nightOvertimeWorkTime = this.GetVariable("D_NightOvertimeWorkTime", driverDuty.Id, null);
            if (nightOvertimeWorkTime != null)
            {
                driverDuty.Parameters.D_NightOvertimeWorkTime = (int)nightOvertimeWorkTime.Value;
            }
        }

        /// <summary>
        ///     Loads the driver duty validation structure.
        /// </summary>
        /// <param name="driverDuty">
        ///     The Driver Duty.
        /// </param>
        /// <returns>
        ///     The DutyParameters.
        /// </returns>
        private DutyParameters LoadDriverDutyValidationStructure(DriverDuty driverDuty)
        {
            // Set first because the overtime calculation below reads the duty type's parameter
            // values.
            this._driverDutyType = driverDuty.DriverDutyType;

            var parameters = new DutyParameters();

            var numberRuns = 0;
            var runsStartTimes = new List<int>();
            var runsEndTimes = new List<int>();
            var runsDurations = new List<int>();
            var breaksDurations = new List<int>();
            var numberSmallInterruptions = 0;
            var numberSmallInterruptionsByRun = new List<int>();
            var numberVehicleChanges = 0;
            var numberVehicleChangesByRun = new List<int>();
            var numberStartVehicleDuties = 0;
            var vehicleDutiesIds = new List<int>();
            // Splits the ordered work blocks into runs, separated by gaps longer than the small
            // interruption maximum, and portions, separated by any gap. With maximum 60 and blocks
            // 0-100, 150-300, 1000-1200: the 50 gap is a small interruption and the 700 gap a
            // break, giving runs [300, 200], breaks [700], interruptions [50] and portions 0-100
            // and 150-300 in run 1 and 1000-1200 in run 2.
            var workBlocks = driverDuty.OrderedWorkBlocks;
            var workBlockSize = workBlocks.Count;
            var smallInterruptionsDurations = new List<int>();
            int? commercialDistance = 0;
            int? emptyDistance = 0;
            var tripsStartTimes = new List<int>();
            var tripsEndTimes = new List<int>();
            var commercialTripsStartTime = new List<int>();
            var commercialTripsEndTime = new List<int>();
            var emptyTripsStartTime = new List<int>();
            var emptyTripsEndTime = new List<int>();
            var tripsPortions = new List<int>();
            var tripsRuns = new List<int>();
            var portionsStartTimes = new List<int>();
            var portionsEndTimes = new List<int>();
            var portionsRuns = new List<int>();
            var vehiclePortionsStartTimes = new List<int>();
            var vehiclePortionsEndTimes = new List<int>();
            var vehiclePortionsRuns = new List<int>();
            // Accumulated work time used to find where overtime starts.
            var driveTimeAccumulated = 0;

            // A duty without blocks keeps every list empty and every count zero, and its start,
            // end and overtime start are not set.
            if (workBlockSize > 0)
            {
                var portionNumber = 1;
                var runNumber = 1;
                var previousWorkBlock = workBlocks[0];
                // Trips of the first block belong to portion 1 and run 1.
                ValidationStructureUtils.CalculateDistancesAndTimes(
                    previousWorkBlock,
                    ref commercialDistance,
                    ref emptyDistance,
                    ref tripsStartTimes,
                    ref tripsEndTimes,
                    ref commercialTripsStartTime,
                    ref commercialTripsEndTime,
                    ref emptyTripsStartTime,
                    ref emptyTripsEndTime,
                    ref tripsPortions,
                    ref tripsRuns,
                    portionNumber,
                    runNumber);

                // The first block's vehicles form the initial vehicle set for change counting.
                foreach (var vehicleDuty in previousWorkBlock.VehicleDuties)
                {
                    vehicleDutiesIds.Add(vehicleDuty.Id);
                    numberStartVehicleDuties++;
                }

                if (workBlockSize > 1)
                {
                    // Reads all work blocks and splits them in runs, portions and small interruptions.
                    var maxSmallInterruptionParameter = this.GetParameterValue("T_MaxDurationSmallInterruption", null);
                    double? maxSmallInterruptionDuration;
                    if (maxSmallInterruptionParameter != null)
                    {
                        // The entry's value, or its parameter's default when empty; with no entry
                        // the maximum is 0, so every gap starts a new run and no small
                        // interruptions are recorded.
                        maxSmallInterruptionDuration = maxSmallInterruptionParameter.Value ?? maxSmallInterruptionParameter.Parameter.DefaultValue;
                    }
                    else
                    {
                        maxSmallInterruptionDuration = 0;
                    }

                    var runStartTime = previousWorkBlock.StartTime;
                    portionsStartTimes.Add(runStartTime.Value);
                    portionsRuns.Add(runNumber);
                    if (previousWorkBlock.VehicleDuties.Count > 0)
                    {
                        vehiclePortionsStartTimes.Add(runStartTime.Value);
                        vehiclePortionsRuns.Add(runNumber);
                    }

                    runsStartTimes.Add(runStartTime.Value);
                    var smallInterruptionsInRun = 0;
                    var vehicleChangesInRun = 0;
                    for (var i = 1; i < workBlockSize; i++)
                    {
                        var workBlock = workBlocks[i];
                        var isNewRun = false;
                        // Nullable arithmetic makes the test false when a time is null. A gap is a
                        // break only when longer than the maximum; a gap exactly equal to it stays
                        // a small interruption.
                        if (workBlock.StartTime - maxSmallInterruptionDuration > previousWorkBlock.EndTime)
                        {
                            breaksDurations.Add(workBlock.StartTime.Value - previousWorkBlock.EndTime.Value);
                            var runEndTime = previousWorkBlock.EndTime.Value;
                            runsEndTimes.Add(runEndTime);
                            portionsEndTimes.Add(runEndTime);
                            if (previousWorkBlock.VehicleDuties.Count > 0)
                            {
                                vehiclePortionsEndTimes.Add(runEndTime);
                            }

                            // A run spans from its first block start to its last block end, small
                            // interruptions included.
                            runsDurations.Add((previousWorkBlock.EndTime - runStartTime).Value);
                            numberRuns++;
                            runStartTime = workBlock.StartTime;
                            runsStartTimes.Add(runStartTime.Value);
                            portionsStartTimes.Add(runStartTime.Value);
                            // The next run's first portion gets the next run number; runNumber
                            // itself increases only after vehicle changes are counted.
                            portionsRuns.Add(runNumber + 1);
                            if (workBlock.VehicleDuties.Count > 0)
                            {
                                vehiclePortionsStartTimes.Add(runStartTime.Value);
                                vehiclePortionsRuns.Add(runNumber + 1);
                            }

                            // Per-run counters are stored and reset here, before the new run
                            // accumulates.
                            numberSmallInterruptionsByRun.Add(smallInterruptionsInRun);
                            smallInterruptionsInRun = 0;
                            numberVehicleChangesByRun.Add(vehicleChangesInRun);
                            vehicleChangesInRun = 0;
                            isNewRun = true;
                        }

                        // A gap that is not a break is a small interruption: it ends one portion
                        // and starts another in the same run. Touching blocks stay in the same
                        // portion.
                        if (!isNewRun && workBlock.StartTime > previousWorkBlock.EndTime)
                        {
                            var portionEndTime = previousWorkBlock.EndTime.Value;
                            portionsEndTimes.Add(portionEndTime);
                            if (previousWorkBlock.VehicleDuties.Count > 0)
                            {
                                vehiclePortionsEndTimes.Add(portionEndTime);
                            }

                            portionsStartTimes.Add(workBlock.StartTime.Value);
                            portionsRuns.Add(runNumber);
                            if (workBlock.VehicleDuties.Count > 0)
                            {
                                vehiclePortionsStartTimes.Add(workBlock.StartTime.Value);
                                vehiclePortionsRuns.Add(runNumber);
                            }

                            smallInterruptionsDurations.Add((workBlock.StartTime - previousWorkBlock.EndTime).Value);
                            numberSmallInterruptions++;
                            smallInterruptionsInRun++;
                            portionNumber++;
                        }

                        // Called after the per-run reset, so a change at the first block of a new
                        // run counts for that run.
                        this.GetVehicleChanges(vehicleDutiesIds, ref numberStartVehicleDuties, workBlock, ref numberVehicleChanges, ref vehicleChangesInRun);
                        previousWorkBlock = workBlock;
                        // Run and portion numbers advance before the trip call below so this
                        // block's trips carry the numbers of the run and portion they belong to.
                        if (isNewRun)
                        {
                            runNumber++;
                            portionNumber++;
                        }

                        ValidationStructureUtils.CalculateDistancesAndTimes(
                            workBlock,
                            ref commercialDistance,
                            ref emptyDistance,
                            ref tripsStartTimes,
                            ref tripsEndTimes,
                            ref commercialTripsStartTime,
                            ref commercialTripsEndTime,
                            ref emptyTripsStartTime,
                            ref emptyTripsEndTime,
                            ref tripsPortions,
                            ref tripsRuns,
                            portionNumber,
                            runNumber);
                    }

                    // The last run's counters and end are closed after the loop.
                    numberSmallInterruptionsByRun.Add(smallInterruptionsInRun);
                    numberVehicleChangesByRun.Add(vehicleChangesInRun);
                    var lastEndTime = workBlocks[workBlockSize - 1].EndTime.Value;
                    runsDurations.Add((lastEndTime - runStartTime).Value);
                    numberRuns++;
                    runsEndTimes.Add(lastEndTime);
                    portionsEndTimes.Add(lastEndTime);
                    if (previousWorkBlock.VehicleDuties.Count > 0)
                    {
                        vehiclePortionsEndTimes.Add(lastEndTime);
                    }
                }
                else
                {
                    // A single block forms one run and one portion.
                    numberRuns = 1;
                    var startTime = previousWorkBlock.StartTime.Value;
                    var endTime = previousWorkBlock.EndTime.Value;
                    runsDurations.Add(endTime - startTime);
                    runsStartTimes.Add(startTime);
                    runsEndTimes.Add(endTime);
                    portionsStartTimes.Add(startTime);
                    portionsEndTimes.Add(endTime);
                    portionsRuns.Add(runNumber);
                    if (previousWorkBlock.VehicleDuties.Count > 0)
                    {
                        vehiclePortionsStartTimes.Add(startTime);
                        vehiclePortionsEndTimes.Add(endTime);
                        vehiclePortionsRuns.Add(runNumber);
                    }
                }

                parameters.D_WorkBlocksStartTime = workBlocks[0].StartTime.Value;
                parameters.D_WorkBlocksEndTime = workBlocks[workBlockSize - 1].EndTime.Value;

                // The limit comes only from the duty type's values; when absent or empty it stays
                // int.MaxValue and no overtime start is set.
                var maxDriveTime = int.MaxValue;
                foreach (var parameterValue in this._driverDutyType.ParametersValues)
                {
                    if (parameterValue.Parameter.Name == "T_MaxNormalWorkTime")
                    {
                        if (parameterValue.Value == null)
                        {
                            break;
                        }

                        maxDriveTime = Convert.ToInt32(parameterValue.Value);
                        break;
                    }
                }

                var foundOvertimeWorkBlock = false;
                foreach (var workBlock in workBlocks)
                {
                    var currentWorkBlockDuration = workBlock.Duration;
                    // The first block crossing the limit sets the overtime start at its start plus
                    // the remaining allowance: limit 28800, a first block of 18000 and a second of
                    // 14400 starting at 40000 leave 10800, so overtime starts at 50800. Later
                    // blocks are ignored.
                    if (driveTimeAccumulated + currentWorkBlockDuration > maxDriveTime && !foundOvertimeWorkBlock)
                    {
                        var initialDuration = maxDriveTime - driveTimeAccumulated;
                        driveTimeAccumulated = maxDriveTime;
                        parameters.D_OvertimeWorkTimeStartTime = workBlock.StartTime.Value + initialDuration;
                        foundOvertimeWorkBlock = true;
                    }

                    if (!foundOvertimeWorkBlock)
                    {
                        driveTimeAccumulated += currentWorkBlockDuration;
                    }
                }
            }

            // Written whether or not the duty had blocks.
            parameters.D_SmallInterruptionsDurations = smallInterruptionsDurations;
            parameters.D_NumberSmallInterruptions = numberSmallInterruptions;
            parameters.D_NumberSmallInterruptionsByRun = numberSmallInterruptionsByRun;
            parameters.D_NumberVehicleChanges = numberVehicleChanges;
            parameters.D_NumberVehicleChangesByRun = numberVehicleChangesByRun;
            parameters.D_NumberRuns = numberRuns;
            parameters.D_RunsDurations = runsDurations;
            parameters.D_RunsStartTimes = runsStartTimes;
            parameters.D_RunsEndTimes = runsEndTimes;
            parameters.D_BreaksDurations = breaksDurations;
            parameters.D_CommercialDistance = commercialDistance;
            parameters.D_EmptyDistance = emptyDistance;
            parameters.D_TripsStartTimes = tripsStartTimes;
            parameters.D_TripsEndTimes = tripsEndTimes;
            parameters.D_CommercialTripsStartTimes = commercialTripsStartTime;
            parameters.D_CommercialTripsEndTimes = commercialTripsEndTime;
            parameters.D_EmptyTripsStartTimes = emptyTripsStartTime;
            parameters.D_EmptyTripsEndTimes = emptyTripsEndTime;
            parameters.D_TripsPortions = tripsPortions;
            parameters.D_TripsRuns = tripsRuns;
            parameters.D_PortionsStartTimes = portionsStartTimes;
            parameters.D_PortionsEndTimes = portionsEndTimes;
            parameters.D_PortionsRuns = portionsRuns;
            parameters.D_VehiclePortionsStartTimes = vehiclePortionsStartTimes;
            parameters.D_VehiclePortionsEndTimes = vehiclePortionsEndTimes;
            parameters.D_VehiclePortionsRuns = vehiclePortionsRuns;
            // The same instance is stored on the duty and returned into _driverDutiesParameters,
            // so later changes such as meal durations are seen through both.
            driverDuty.Parameters = parameters;
            return parameters;
        }

        #endregion Private Methods
    }
}
