/*
 * The contract for an entry in AddinManager's registry; Remove is its only writable member, a flag
 * read by GetAll and Shutdown.
 */
using System.Reflection;

namespace Dradetro.AddinFramework
{
    public interface IAddinInfo
    {
      IAddin AddinInstance
      {
        get;
      }

      Assembly AssemblyFile
      {
        get;
      }

      string Id
      {
        get;
      }      

      string InstallFolder
      {
        get;
      }      

      string Name
      {
        get;
      }      
       
      bool Remove
      {
          get;
          set;
      }
    }
}
