/*
 * A registry entry pairing a live add-in instance with the name of the folder it was installed
 * into; Id, Name and AssemblyFile are read through that instance.
 */
using System.Reflection;

namespace Dradetro.AddinFramework
{
  public class AddinInfo : IAddinInfo
  {       
    #region Fields

    private IAddin _addin;
        private string _installFolder;
        /// <summary>
        /// Set by AddinManager.Remove; flagged entries are left out of GetAll, and Shutdown writes
        /// them out for deletion at the next Initialize.
        /// </summary>
        private bool _remove = false;

    #endregion

    public AddinInfo(IAddin addin, string installFolder)
    {
        _addin=addin;
        _installFolder = installFolder;
    }

    public string Id
    {
      get { return _addin.Id; }
    }

    public Assembly AssemblyFile
    {
      get { return this._addin.GetType().Assembly; }
    }

    public string Name
    {
      get { return this._addin.Name; }
    }

    public bool Remove
    {
        get { return this._remove; }
        set { this._remove = value; }
    }

    public IAddin AddinInstance
    {
        get { return this._addin; }
    }

    public string InstallFolder
    {
        get { return this._installFolder; }
    }

    public static IAddinInfo Empty
    {
        get { return new EmptyAddinInfo(); }
    }    
  }
}
