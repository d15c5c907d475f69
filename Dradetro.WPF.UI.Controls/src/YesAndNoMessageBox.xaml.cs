/*
 * Enumerates answer choices, each pinned to an explicit integer from zero to five.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dradetro.WPF.UI.Controls
{
    #region Type of Yes and No Message Box
    public enum TypesOfYesAndNo
    {
        /// <summary>
        /// Being zero, None is the default value of any unassigned variable of this type.
        /// </summary>
        None = 0,
        Yes = 1,
        No = 2,
        YesToAll = 3,
        NoToAll = 4,
        Cancel = 5
    }
    #endregion
}
