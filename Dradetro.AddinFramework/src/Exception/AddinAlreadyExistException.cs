/*
 * Thrown by AddinManager.Add when a package collides with a loaded add-in; AddinName holds the
 * package path that Add received.
 */
using System;

namespace Dradetro.AddinFramework.Exception
{
  public class AddinAlreadyExistException: ApplicationException
  {  
    private string _addinName;

    public AddinAlreadyExistException(string addinName)
    {
      this._addinName = addinName;
    }
   
    public string AddinName
    {
      get { return this._addinName; }
      set { this._addinName = value; }
    }
  }
}
