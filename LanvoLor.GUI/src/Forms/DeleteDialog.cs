/*
 * Generic delete confirmation in which T is the business action that checks and deletes items of
 * type TK. Show splits the chosen items into those the action reports as in use and those free to
 * delete. It builds its messages from resource keys the caller supplies, then asks for
 * confirmation or reports that nothing can be deleted. Only the free items are deleted. It returns
 * true only when Delete ran and returned no item, and any exception is shown through GistErrors
 * and yields false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using Dradetro.FieldValues.Base;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using Dradetro.FieldValues.Gui;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms
{
    /// <summary>
    /// Delete dialog windows
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    public class DeleteDialog<T, TK> where T : LanvoLor.BusinessLogic.IAction<TK>, new() where TK : class
    {
        /// <summary>
        /// Show
        /// </summary>
        /// <param name="window"></param>
        /// <param name="fvListView"></param>
        /// <param name="glDocument"></param>
        /// <param name="parent"></param>
        /// <param name="title"></param>
        /// <param name="nameField"></param>
        /// <param name="selectAny"></param>
        /// <param name="cannotDeleteOne"></param>
        /// <param name="cannotDeleteMany"></param>
        /// <param name="questionDeleteOthers"></param>
        /// <param name="questionDeleteOne"></param>
        /// <param name="questionDeleteMany"></param>
        /// <returns></returns>
        public bool Show(Window window, FVListView fvListView, GlDocument glDocument, object parent, string title,
            string nameField, string selectAny, string cannotDeleteOne, string cannotDeleteMany,
            string questionDeleteOthers, string questionDeleteOne, string questionDeleteMany)
        {
            // Passes the list view's current selection, so that selection is what gets checked and
            // deleted.
            return Show(window, fvListView.SelectedItems, glDocument, parent, title, nameField, selectAny, cannotDeleteOne,
                cannotDeleteMany, questionDeleteOthers, questionDeleteOne, questionDeleteMany);
        }

        /// <summary>
        /// Show
        /// </summary>
        /// <param name="window"></param>
        /// <param name="elements"></param>
        /// <param name="glDocument"></param>
        /// <param name="parent"></param>
        /// <param name="title"></param>
        /// <param name="nameField"></param>
        /// <param name="selectAny"></param>
        /// <param name="cannotDeleteOne"></param>
        /// <param name="cannotDeleteMany"></param>
        /// <param name="questionDeleteOthers"></param>
        /// <param name="questionDeleteOne"></param>
        /// <param name="questionDeleteMany"></param>
        /// <returns></returns>
        public bool Show(Window window, IList elements, GlDocument glDocument, object parent, string title,
            string nameField, string selectAny, string cannotDeleteOne, string cannotDeleteMany,
            string questionDeleteOthers, string questionDeleteOne, string questionDeleteMany)
        {
            // With nothing selected, the selectAny resource is shown and no action object is
            // created.
            if (elements.Count == 0)
            {
                Messages.ShowError(window, title, Application.Current.Resources[selectAny].ToString());
                return false;
            }

            try
            {
                // The document is handed to the action before IsUsed and Delete, the only calls
                // made on it here.
                var action = new T {_glDocument = glDocument};

                var msg = new StringBuilder();
                var listToDelete = new List<TK>();
                var listNotToDelete = new List<TK>();
                // Each element is cast to TK, and one of another type throws into the catch below
                // before anything is deleted.
                foreach (TK item in elements)
                {
                    if (action.IsUsed(item))
                        listNotToDelete.Add(item);
                    else
                        listToDelete.Add(item);
                }

                bool confirmed;
                // Used items never reach Delete; their names are collected for the message, one
                // per line.
                if (listNotToDelete.Count > 0)
                {
                    //Message
                    string name = null;
                    foreach (var t in listNotToDelete)
                    {
                        // nameField must name a public property of TK with a non-null value,
                        // otherwise GetProperty or ToString throws and the catch reports it.
                        var property = typeof (TK).GetProperty(nameField);
                        var value = property.GetValue(t, null);
                        if (name == null)
                            name = value.ToString();
                        // AppendLine(string.Empty) puts a newline before each name, so the details
                        // text starts with one, and Substring(2) below drops that leading carriage
                        // return and line feed.
                        msg.AppendLine(string.Empty);
                        msg.AppendLine(value.ToString());
                    }
                    // One used item gets its name formatted into the cannotDeleteOne text, while
                    // several get the cannotDeleteMany text. For example, with A and B used and C
                    // free, the user sees the many-text plus the questionDeleteOthers question,
                    // with A and B listed in the details.
                    var message = (listNotToDelete.Count > 1 ? Application.Current.Resources[cannotDeleteMany].ToString() :
                        string.Format(Application.Current.Resources[cannotDeleteOne].ToString(), name));
                    message += "\n";
                    //---Some elements are used and cannot be deleted: ask whether to delete the others
                    if (listToDelete.Count > 0)
                    {
                        message += Application.Current.Resources[questionDeleteOthers].ToString();
                        if (listNotToDelete.Count == 1)
                            confirmed = Messages.ShowYesNo(window, title, message);
                        else
                            confirmed = Messages.ShowYesNoWithDetails(window, title, message, msg.ToString().Substring(2));
                    }
                    else
                    {
                        //---The elements are all used and cannot be deleted.
                        if (listNotToDelete.Count == 1)
                            Messages.ShowError(window, title, string.Format(Application.Current.Resources[cannotDeleteOne].ToString(), name));
                        else
                            Messages.ShowErrorWithDetails(window, title, message, msg.ToString());
                        // Nothing is free to delete, so the user only sees an error and Delete is
                        // never called.
                        return false;
                    }
                }
                else
                {
                    // No item is used, so the question text depends only on whether one or several
                    // duties are about to go.
                    msg.AppendLine(listToDelete.Count == 1 ? Application.Current.Resources[questionDeleteOne].ToString() : 
                        Application.Current.Resources[questionDeleteMany].ToString());
                    //Ask for the delete confirm
                    confirmed = Messages.ShowYesNo(window, title, msg.ToString());
                }

                if (confirmed)
                {
                    // A non-null parent selects the two-argument Delete overload;
                    // DriverDutiesWindow passes null.
                    var value = parent != null
                        ? action.Delete(listToDelete, parent)
                        : action.Delete(listToDelete);
                    // A non-null result is an item Delete did not remove. The exception thrown
                    // here is caught just below, so the formatted cannotDeleteOne text reaches the
                    // user through GistErrors and Show returns false.
                    if (value != null)
                    {
                        var property = typeof (TK).GetProperty(nameField);
                        var name = property.GetValue(value, null);
                        throw new Exception(string.Format(Application.Current.Resources[cannotDeleteOne].ToString(), name));
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every exception from the steps above ends here, and Show then returns false.
                GistErrors.GenericError(window, ex);
            }

            return false;
        }
    }
}
