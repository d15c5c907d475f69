/*
 * Turns validation output from three sources into localized message text and a list of field
 * labels: an ErrorProvider, Enterprise Library ValidationResults, or a FieldError list. Every
 * message and field name is looked up as a key in a resource dictionary, and a missing key
 * produces a "not found" text that contains the key. A comma-separated message is split into
 * several keys, each placed on its own line. The two void overloads append their text to
 * previousErrors by reference.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using System.Text;
using System;

namespace LanvoLor.GUI.Forms
{
    public class MessageErrors
    {

        /// <summary>
        /// Runs validation and focuses the first invalid element when validation fails. Field
        /// labels are added without a duplicate check, unlike in the other overloads.
        /// </summary>
        public static string GetMessageErrors(ResourceDictionary dictionary, ErrorProvider errorProvider, ref List<string> fieldsWithErrors)
        {
            StringBuilder message = new StringBuilder();
            bool isValid = errorProvider.Validate();
            if (!isValid)
                errorProvider.GetFirstInvalidElement().Focus();
            Dictionary<string, object> errors = errorProvider.FieldsWithErrors;
            foreach (var error in errors)
                fieldsWithErrors.Add(GetFieldName(error.Value, error.Key, dictionary));
            List<string> errorList = errorProvider.ErrorMessages;
            foreach (var error in errorList)
                AddErrorMessage(error, dictionary, message);
            return message.ToString();
        }

        /// <summary>
        /// Adds the combined formatted message first, then one label per field named in each result
        /// key. A key containing "Count" is cut at that point, so "StopsCount" becomes "Stops". A
        /// comma-separated key yields several fields, and duplicate labels are skipped.
        /// </summary>
        public static void GetMessageErrors(ResourceDictionary dictionary, ValidationResults results, ref List<string> fieldsWithErrors, ref string previousErrors)
        {
            StringBuilder message = new StringBuilder();
            AddErrorMessage(EnterpriseValidationRule.FormatErrorMessage(results), dictionary, message);

            foreach (ValidationResult result in results)
            {
                string path = result.Key;
                if (result.Key.Contains("Count"))
                    path = result.Key.Substring(0, path.IndexOf("Count"));

                string[] lsFields = path.Split(",".ToCharArray());

                foreach (var field in lsFields)
                {
                    string fieldName = GetFieldName(result.Target, field, dictionary);

                    if (!fieldsWithErrors.Contains(fieldName))
                        fieldsWithErrors.Add(fieldName);
                }
            }
            previousErrors = previousErrors + message;
        }

        /// <summary>
        /// Each field name is looked up directly as a resource key instead of going through
        /// GetFieldName. The FieldError is passed along so that final messages get their extra
        /// information formatted in.
        /// </summary>
        public static void GetMessageErrors(ResourceDictionary dictionary, List<FieldError> fieldErrors, ref List<string> fieldsWithErrors, ref string previousErrors)
        {
            StringBuilder message = new StringBuilder();
            foreach (FieldError fieldError in fieldErrors)
            {
                AddErrorMessage(fieldError.ErrorMessage, dictionary, message, fieldError);
                string fieldName = GetResource(fieldError.FieldName, dictionary);
                if (!fieldsWithErrors.Contains(fieldName))
                    fieldsWithErrors.Add(fieldName);
            }
            previousErrors = previousErrors + message;
        }

        private static void AddErrorMessage(string error, IDictionary dictionary, StringBuilder message)
        {
            AddErrorMessage(error, dictionary, message, null);
        }

        /// <summary>
        /// Null or empty text adds nothing, and empty pieces between commas are dropped. Example:
        /// "ErrA,ErrB" adds two lines. For a final message, the resolved resource text is used as a
        /// format string with ExtraInformation as {0}.
        /// </summary>
        private static void AddErrorMessage(string error, IDictionary dictionary, StringBuilder message, FieldError fieldError)
        {
            if (!string.IsNullOrEmpty(error))
            {
                string errorMessage;
                string[] errorsSplit = error.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var err in errorsSplit)
                {
                    errorMessage = string.Empty;
                    if (fieldError != null && fieldError.IsFinalErrorMessage)
                    {
                        errorMessage = GetResource(err, dictionary);
                        errorMessage = string.Format(errorMessage, fieldError.ExtraInformation);
                    }
                    else
                    {
                        errorMessage = GetResource(err, dictionary);
                    }
                    message.AppendLine(errorMessage);
                }
            }
        }

        /// <summary>
        /// For a GLElement, the path is matched against its element type's field names and that
        /// field's label key is resolved; no match returns an empty string. For any other object,
        /// the key is the text after the last dot of ToString plus "_" plus the path: "X.Y.Trip"
        /// with "Name" gives "Trip_Name".
        /// </summary>
        internal static string GetFieldName(object source, string path, IDictionary dictionary)
        {
            string fieldName;
            if (source is GLElement)
            {
                GLElement ent = (GLElement)source;
                foreach (var fld in ent.ElementType.Fields)
                    if (fld.Name == path)
                    {
                        fieldName = GetResource(fld.LabelKey, dictionary);
                        return fieldName;
                    }
            }
            else
            {
                string resourceErrorName = source.ToString().Substring(source.ToString().LastIndexOf('.') + 1) + "_" + path;
                return GetResource(resourceErrorName, dictionary);
            }
            return string.Empty;
        }

        /// <summary>
        /// An empty name returns empty text rather than a not-found message.
        /// </summary>
        internal static string GetResource(string resourceErrorName, IDictionary dictionary)
        {
            if (resourceErrorName != string.Empty)
            {
                return (dictionary.Contains(resourceErrorName) ? (string)dictionary[resourceErrorName] : string.Format("ERROR MESSAGE NOT FOUND: {0}", resourceErrorName));
            }
            return string.Empty;
        }
    }
}
