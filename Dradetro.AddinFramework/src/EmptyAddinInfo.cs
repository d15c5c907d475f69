/*
 * A placeholder registry entry that AddinManager.LoadAddin, and so Add, returns when no
 * instantiated type derives from Addin; AddinInfo.Empty also yields a new one on each call.
 */
using System;
using System.Reflection;

namespace Dradetro.AddinFramework
{
  public class EmptyAddinInfo : IAddinInfo
  {
    #region IAddinInfo Members

    public IAddin AddinInstance
    {
      // A new EmptyAddin is created on every read, so two reads never return the same object.
      get { return new EmptyAddin(); }
    }

    public Assembly AssemblyFile
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public string Id
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public string InstallFolder
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public string Name
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public bool Remove
    {
        get
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        set
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }

    #endregion
  }
}
