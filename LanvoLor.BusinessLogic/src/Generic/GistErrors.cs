/*
 * Reports an exception to the Enterprise Library log and, optionally, to the user. Every
 * GenericError overload ends in the four-argument form. That form calls LogError first and then
 * may open an error dialog, whose details are the message chain that LogError returns. LogError
 * builds its entry from ReadException's recursive walk plus stack traces. The static Resources
 * dictionary must be set before a GistException is read or a dialog is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Logging;

using Dradetro.WPF.UI.Controls;

namespace LanvoLor.BusinessLogic.Generic
{
    public static class GistErrors
    {
        /// <summary>
        /// Looked up by key for the dialog title, the dialog text and each GistException's
        /// MessageKey; every value is cast to String.
        /// </summary>
        public static ResourceDictionary Resources;

        #region Public Static Methods

        /// <summary>
        /// Mostra mensagem de erro genérico e grava log
        /// </summary>
        public static void GenericError(Window owner, Exception e)
        {
            GenericError(owner, e, null);
        }

        /// <summary>
        /// Mostra mensagem de erro genérico e grava log
        /// </summary>
        public static void GenericError(Window owner, Exception e, Exception originalException)
        {
            // The dialog is shown by default; only the overloads with a bool can suppress it.
            GenericError(owner, e, originalException, true);
        }

        public static void GenericError(Window owner, Exception e, bool isShowMessage)
        {
            GenericError(owner, e, null, isShowMessage);
        }

        public static void GenericError(Window owner, Exception e, Exception originalException, bool isShowMessage)
        {
            // Logging runs before the dialog and whatever the value of isShowMessage.
            String description = LogError(e, originalException);

            if (isShowMessage)
            {
                Messages.ShowErrorWithDetails(owner,
                    (String)Resources["genericErrorTitle"],
                    (String)Resources["genericErrorMessage"],
                    description);
            }
        }

        /// <summary>
        /// Lê os dados da exceção e escreve em log de erros        
        /// </summary>
        public static String LogError(Exception e)
        {
            return LogError(e, null);
        }

        public static String LogError(Exception e, Exception originalException)
        {
            String messages = ReadException(e);

            // The outer Message appears twice: once at the head of ReadException's chain and again
            // just before the stack trace.
            StringBuilder description = new StringBuilder(
                String.Format("{0}\n{1}\nStackTrace:{2}\n", messages, e.Message, e.StackTrace));

            // Only the original exception's top-level Message and StackTrace are added; its inner
            // exceptions are not walked.
            if (originalException != null)
            {
                description.AppendLine("_Original Exception:");
                description.AppendLine(String.Format("Message: {0}", originalException.Message));
                description.AppendLine(String.Format("StackTrace: {0}", originalException.StackTrace));

            }

            Logger.Write(description);

            // Returns the message chain alone, so the dialog details never include stack traces.
            return messages;
        }

        /// <summary>
        /// Lê mensagens de exceção recursivamente
        /// </summary>
        private static String ReadException(Exception e)
        {
            StringBuilder sb = new StringBuilder();

            if (e is GistException)
            {
                sb.AppendLine((String)Resources[((GistException)e).MessageKey]);
            }
            else
            {
                sb.AppendLine(e.Message);
            }

            if (e.InnerException != null)
            {
                // Each inner exception adds a blank line and then its own text; for example, an
                // outer "A" with an inner "B" yields A, an empty line, then B.
                sb.AppendFormat("\n{0}", ReadException(e.InnerException));
            }

            return sb.ToString();
        } 
        #endregion
    }
}
