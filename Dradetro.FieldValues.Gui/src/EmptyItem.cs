/*
 * Holds a name and sorts itself against any object by comparing Name with that object's ToString
 * text.
 */
using System;

namespace Dradetro.FieldValues.Gui
{
    public class EmptyItem: IComparable
    {
        public String Name
        {
            get;
            set;
        }

        #region IComparable Members

        int IComparable.CompareTo(object obj)
        {
            return String.Compare(this.Name, obj.ToString());
        }

        #endregion
    }
}
