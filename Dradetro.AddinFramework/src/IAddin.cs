/*
 * The contract every add-in exposes; at startup AddinManager finds installed types by this
 * interface, and IsEmpty tells the placeholder add-in from a real one.
 */
using System;

namespace Dradetro.AddinFramework
{
    public interface IAddin
    {
        #region Public Properties

        string Name
        {
            get;
            set;
        }

        string Id
        {
          get;
        }

        string Description
        {
            get;
            set;
        }

        string Version
        {
          get;
        }

        bool IsEmpty
        {
          get;       
        }

        bool IsActive
        {
            get;
            set;
        }
        #endregion                        
    }
}
