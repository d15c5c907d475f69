using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bennedik.Validation.Integration.WPFa;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.FieldValues;
using LanvoLor.BusinessLogic.Validation;


namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// Creates messages of type string with all the error messages.
    /// </summary>
    public class MessageErrors
    {
        /// <summary>
        /// Gets the message errors.
        /// </summary>
        /// <param name="dictionary">The dictionary with the names of the fields and its descriptions.</param>
        /// <param name="errorProvider">The error provider.</param>
        /// <param name="fieldsWithErrors">All the fields with errors are stored here.</param>
        public static string GetMessageErrors(ResourceDictionary dictionary, ErrorProvider errorProvider, ref List<string> fieldsWithErrors)
        {
            var sb = new StringBuilder();
           
            // Validation runs first so that FieldsWithErrors and ErrorMessages below reflect the
            // current values.
            bool valid = errorProvider.Validate();
            if (!valid)
            {
                // Focus moves to the first invalid control so the user lands on the first thing to
                // correct.
                errorProvider.GetFirstInvalidElement().Focus();
            }

            Dictionary<string, object> errorList = errorProvider.FieldsWithErrors;
            foreach (KeyValuePair<string, object> item in errorList)
            {
               // Unlike the overloads below, this does not skip duplicates and can add empty names
               // for sources that are not AlgorithmParameters.
               fieldsWithErrors.Add(GetFieldName(item.Value,item.Key, dictionary));
            }

            List<string> errors = errorProvider.ErrorMessages;

            foreach (string error in errors)
            {
                AddErrorMessage(error, dictionary, sb);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Gets the message errors.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="results">The results.</param>
        /// <param name="fieldsWithErrors">All the fields with errors are stored here.</param>
        /// <param name="previousErrors">The previous errors.</param>
        public static void GetMessageErrors(ResourceDictionary dictionary, ValidationResults results, ref List<string> fieldsWithErrors, ref string previousErrors)
        {
            var sb = new StringBuilder();

            foreach (Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult result in results)
            {
                AddErrorMessage(result.Message, dictionary, sb);
                
                string key = result.Key;

                // Keys such as "TripsCount" are trimmed to "Trips" so that a count rule maps to
                // the field it counts.
                if (result.Key.Contains("Count"))
                {
                    key = result.Key.Substring(0, key.IndexOf("Count"));
                }

                string fieldName = GetFieldName(result.Target, key, dictionary);
                if (!fieldsWithErrors.Contains(fieldName))
                    fieldsWithErrors.Add(fieldName);

            }
            // The new messages are appended to the errors the caller already holds instead of
            // replacing them.
            previousErrors += sb.ToString();
        }

        public static void GetMessageErrors(ResourceDictionary dictionary, List<FieldError> fieldErrors, ref List<string> fieldsWithErrors, ref string previousErrors)
        {
            var sb = new StringBuilder();

            foreach (FieldError fieldError in fieldErrors)
            {
                AddErrorMessage(fieldError.ErrorMessage, dictionary, sb);

                string fieldName = GetResource(fieldError.FieldName, dictionary);
               
                if (!fieldsWithErrors.Contains(fieldName))
                    fieldsWithErrors.Add(fieldName);

            }
            previousErrors += sb.ToString();
        }

        /// <summary>
        /// Adds the error message.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="message">The message.</param>
        private static void AddErrorMessage(string error, IDictionary dictionary, StringBuilder message)
        {
            if (!string.IsNullOrEmpty(error))
            {
                // One error text can hold several comma-separated resource keys; each becomes its
                // own line.
                string[] arr = error.Split((",").ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in arr)
                {
                    string message2 = GetResource(s, dictionary);
                    message.AppendLine(message2);
                }
            }
        }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="path">The path.</param>
        /// <param name="dictionary">The dictionary.</param>
        private static string GetFieldName(object source, string path, IDictionary dictionary)
        {
            // Only AlgorithmParameters targets are resolved, through the shared EntityType field
            // list; any other source or unmatched path gives an empty name.
            if (source is AlgorithmParameters)
            {
                foreach (IField field in AlgorithmParameters.EntityType.Fields)
                {
                    if (field.Name == path)
                        return GetResource(field.LabelKey, dictionary);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        /// <param name="resourceErrorName">Name of the resource error.</param>
        /// <param name="dictionary">The dictionary.</param>
        private static string GetResource(string resourceErrorName, IDictionary dictionary)
        {

            // An empty key gives an empty line rather than a not-found message; a null key passes
            // this check and reaches Contains.
            if (resourceErrorName != string.Empty)
            {
            if (!dictionary.Contains(resourceErrorName))
            {
                // A missing key is shown with a marker text instead of throwing, so the
                // untranslated key stays visible to the user.
                return string.Format("ERROR MESSAGE NOT FOUND: {0}", resourceErrorName);
            }
            return (string)dictionary[resourceErrorName];
                    }
            return string.Empty;

        }
    }
}
