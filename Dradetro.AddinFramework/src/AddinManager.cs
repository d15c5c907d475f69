/*
 * Installs, loads, updates and queues removal of add-ins shipped as zip packages, keeping every
 * loaded add-in in one static dictionary keyed by IAddinInfo. Add unpacks a package into the temp
 * folder, rejects it if it collides with a loaded add-in, copies it into the add-in folder and
 * loads the assemblies its configuration file names. Update and Remove only stage work, and
 * Initialize applies removals, then updates, before loading every installed folder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Microsoft.Win32;
using Dradetro.AddinFramework.Exception;

namespace Dradetro.AddinFramework
{
    public class AddinManager
    {
        #region Fields

        private const string ZIP_EXTENSION = ".zip";

        /// <summary>
        /// Keys are AddinInfo objects compared by reference, so the same add-in loaded twice gets
        /// two entries; the value is the concrete type GetAll matches against.
        /// </summary>
        private static IDictionary<IAddinInfo, System.Type> _addins = new Dictionary<IAddinInfo,System.Type>(); 
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Add, install and load addin in to our AddinEngine
        /// </summary>
        public static IAddinInfo Add(IList<System.Type> addinTypes, string addinLocation)
        {
          IAddinInfo _addin = AddinInfo.Empty;

          // Unpacks to TempFolder\<package name without extension>: Reports.zip goes to
          // TempFolder\Reports, and that folder name becomes the install folder name.
          string _tempFolder = AddinManager.Unzip(addinLocation, AddinConfig.GetInstance().TempFolder);

          if (AddinManager.AddinAlreadyExists(_tempFolder))
          {
            System.IO.Directory.Delete(_tempFolder, true);

            // The temp copy is removed before throwing, so a rejected package leaves nothing
            // behind under TempFolder.
            throw new AddinAlreadyExistException(addinLocation);
          }

          string _finalLocation = AddinManager.CopyToFinalLocation(_tempFolder);

          // Types are read from the installed copy, not the temp copy, so the loaded assemblies
          // come from the folder that remains after the temp folder is deleted.
          IList<System.Type> _addinTypes = AddinManager.GetAddinTypes(addinTypes, _finalLocation);

          System.IO.DirectoryInfo _instalFolder = new DirectoryInfo(_finalLocation);

          _addin = LoadAddin(_addinTypes, _instalFolder.Name);

          System.IO.Directory.Delete(_tempFolder, true);

          return _addin;
        }

        public static bool Remove(Addin addin)
        {
            // Only sets the flag. The add-in stays loaded and on disk until Shutdown records it
            // and the next Initialize deletes it, and the result is true even when no Id matches.
            foreach (AddinInfo _info in _addins.Keys)
            {
                if (_info.Id.Equals(addin.Id))
                {
                    _info.Remove = true;                                
                }
            }

            return true;
        }

        public static bool Update(IList<System.Type> addinTypes, string addinLocation)
        {
            // Unpacks into UpdateFolder\<package name>; nothing is replaced until the next
            // Initialize copies it over the installed folder of the same name.
            AddinManager.Unzip(addinLocation, AddinConfig.GetInstance().UpdateFolder);            

            return true;
        }
                    
        public static IList<T> GetAll<T>(System.Type addinType)
        {            
            IList<T> _result = new List<T>();
            foreach (AddinInfo _info in _addins.Keys)
            {
                // A type matches when it derives from addinType or implements an interface with
                // the same simple Name; the cast to T throws InvalidCastException if a matching
                // instance is not a T.
                if ((_addins[_info].IsSubclassOf(addinType) ||
                     _addins[_info].GetInterface(addinType.Name) != null) &&
                     !_info.Remove)
                {
                    _result.Add((T)_info.AddinInstance);
                }
            }

            return _result;
        }

        public static bool Initialize()
        {
            // Removals run first so deleted folders are never loaded, and updates run before
            // loading so the new files are the ones loaded. UdpateAddins also deletes the update
            // folder, which would otherwise be scanned as an add-in.
            AddinManager.RemoveAddins();
     
            AddinManager.UdpateAddins();

            AddinManager.StartAllAvailableAddins();

            return true;
        }
        #endregion

        #region Private Methods


        private static void StartAllAvailableAddins()
        {
            DirectoryInfo _addinFolder = new DirectoryInfo(AddinConfig.GetInstance().AddinFolder);

            foreach (DirectoryInfo _installedAddinFolder in _addinFolder.GetDirectories())
            {
                // The temp folder lives inside the add-in folder, so it is skipped; the test is an
                // exact string match against TempFolder.
                if (!_installedAddinFolder.FullName.Equals(AddinConfig.GetInstance().TempFolder))
                {
                    LoadAddin(_installedAddinFolder.FullName);
                }
            }
        }

        private static void LoadAddin(string addinLocation)
        {
            IList<System.Type> _baseAddinTypes = new List<System.Type>();

            // At startup every exported type implementing or deriving from IAddin is a candidate,
            // whatever base types the caller of Add asked for.
            _baseAddinTypes.Add(typeof(IAddin));

            DirectoryInfo _info = new DirectoryInfo(addinLocation);

            AddinManager.LoadAddin(GetAddinTypes(_baseAddinTypes, addinLocation), _info.Name);
        }

        private static void UdpateAddins()
        {
            DirectoryInfo _updateFolder = new DirectoryInfo(AddinConfig.GetInstance().UpdateFolder);

            if (_updateFolder.Exists)
            {
                foreach (DirectoryInfo _info in _updateFolder.GetDirectories())
                {
                    string _name = _info.FullName.Replace(Path.DirectorySeparatorChar+AddinConfig.GetInstance().UpdateFolderTag, "");

                    // The old folder is deleted first because CopyAddin does not overwrite
                    // existing files; Directory.Delete throws if that add-in is not installed.
                    Directory.Delete(_name, true);                   

                    AddinManager.CopyAddin(_info.FullName, _name);                    
                }
                Directory.Delete(_updateFolder.FullName,true);
            }
        }

        private static void RemoveAddins()
        {
            // Opened writable because the queued value is deleted below; a missing key means
            // nothing was queued.
            RegistryKey _key = Registry.CurrentUser.OpenSubKey(AddinConfig.FRAMEWORK_KEY,true);            

            if (_key != null)
            {
                string _addins = (string)_key.GetValue(AddinConfig.ADDINS_TO_REMOVE_KEY, string.Empty);

                if (!_addins.Equals(string.Empty))
                {
                    // The value is deleted before any folder, so the list is consumed even if a
                    // deletion below throws.
                    _key.DeleteValue(AddinConfig.ADDINS_TO_REMOVE_KEY);

                    string[] _arrayOfAddins = _addins.Split(';');

                    foreach (string _addin in _arrayOfAddins)
                    {
                        AddinConfig.GetInstance().DeleteByName(_addin);
                    }
                }

                _key.Close();
            }
        }

        private static IAddinInfo LoadAddin(IList<System.Type> addins, string installFolder)
        {
          IAddinInfo _info = new EmptyAddinInfo();

            foreach (System.Type _type in addins)
            {
                // Needs a public parameterless constructor; a type that implements IAddin without
                // deriving from Addin is created and then discarded.
                object _object = Activator.CreateInstance(_type);

                if(_object is Addin)
                {
                    _info=new AddinInfo(_object as Addin, installFolder);
                    _addins.Add(_info, _type);              
                }              
            }

            return _info;
        }

        private static IList<System.Type> GetAddinTypes(IList<System.Type> addinTypes, string addinLocation)
        {
            IList<System.Type> _foundAddinTypes = new List<System.Type>();
           
            // The configuration file must sit at the folder root, or the StreamReader constructor
            // throws FileNotFoundException.
            StreamReader _reader = new StreamReader(Path.Combine(addinLocation, AddinConfig.GetInstance().ConfigFileName));

            while (!_reader.EndOfStream)
            {
                string _namespace = _reader.ReadLine();                 

                if (_namespace.Contains( AddinConfig.GetInstance().AddinTag))
                {
                    // The text left after removing the tag is a path relative to the add-in
                    // folder: "addin:Reports.dll" gives <folder>\Reports.dll.
                    string _assemblyPath = Path.Combine(addinLocation, _namespace.Replace(AddinConfig.GetInstance().AddinTag, ""));

                    // Paths that resolve outside the add-in folder, such as ones with ".."
                    // segments, are skipped instead of loaded.
                    if (!AddinManager.IsInsideFolder(addinLocation, _assemblyPath))
                    {
                        continue;
                    }

                    Assembly _assembly =
                        Assembly.LoadFrom(_assemblyPath);                        
                    
                    System.Type[] _types = _assembly.GetExportedTypes();

                    foreach (System.Type _type in _types)
                    {
                        foreach (System.Type _addinType in addinTypes)
                        {                                                                            
                            // Interfaces are matched by full name here, while GetAll matches by
                            // simple name; the break below adds a type only once.
                            Type _interfaceFound= _type.GetInterface(_addinType.FullName);
                            
                            if (_interfaceFound != null || _type.IsSubclassOf(_addinType))
                            {                                                                                                                                                
                                _foundAddinTypes.Add(_type);
                                break;
                            }
                                
                        }

                    }
                }                
            }

            _reader.Close();

            return _foundAddinTypes;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string _base = Path.GetFullPath(folder);

            // The trailing separator keeps a sibling such as <AddinFolder>\Reports2 from passing
            // as inside <AddinFolder>\Reports; the folder itself also fails the test.
            if (!_base.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                _base += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(_base, StringComparison.OrdinalIgnoreCase);
        }

        private static string CopyToFinalLocation(string tempFolder)
        {
            string _finalLocation;            
            DirectoryInfo _tempFolderInfo= new DirectoryInfo(tempFolder);

            _finalLocation = Path.Combine(AddinConfig.GetInstance().AddinFolder,_tempFolderInfo.Name);

            AddinManager.CopyAddin(tempFolder,_finalLocation);
            
            return _finalLocation;
        }

        /// <summary>
        /// A recursive copy. File.Copy without overwrite throws IOException when a destination file
        /// already exists, so destFolder must be new or cleared.
        /// </summary>
        private static void CopyAddin(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))                
                Directory.CreateDirectory(destFolder);

            string[] _files = Directory.GetFiles(sourceFolder);

            foreach (string s in _files)
            {
                string _fileName = Path.GetFileName(s);
                string _destFile = Path.Combine(destFolder, _fileName);
                File.Copy(s, _destFile);
            }

            string[] _folders = Directory.GetDirectories(sourceFolder);

            foreach (string s in _folders)
            {
                string _folderName = Path.GetFileName(s);
                string _destFolder = Path.Combine(destFolder, _folderName);
                AddinManager.CopyAddin(s, _destFolder);
            }
        }

        private static bool AddinAlreadyExists(string tempFolder)
        {
            bool _exist = false;

            StreamReader _reader = new StreamReader(Path.Combine(tempFolder, AddinConfig.GetInstance().ConfigFileName));

            while (!_reader.EndOfStream)
            {
                string _namespace = _reader.ReadLine();

                if (_namespace.Contains(AddinConfig.GetInstance().AddinTag))
                {
                    _namespace = _namespace.Replace(AddinConfig.GetInstance().AddinTag, "");
                    // Strips the tag and the last four characters, which are taken to be the
                    // extension, so "addin:Reports.dll" gives "Reports". Any loaded install folder
                    // whose name contains that text collides, including "MyReports".
                    _namespace = _namespace.Substring(0, _namespace.Length - 4).Trim();
                    foreach (AddinInfo _info in _addins.Keys)
                    {
                        if (_info.InstallFolder.Contains(_namespace))
                        {
                            _exist = true;
                            break;
                        }
                    }
                }
            }
            _reader.Close();

            return _exist;
        }

        private static string Unzip(string addinLocation, string locationToUnzip)
        {
            FileInfo _file = new FileInfo(addinLocation);

            string _unzipLocation = Path.Combine(locationToUnzip, Path.GetFileNameWithoutExtension(_file.FullName));

            // The package is copied into its own target folder as <name>.zip and extracted from
            // that copy; the empty FastZip filter extracts every entry.
            string _zipAddin = Path.Combine(_unzipLocation, Path.GetFileNameWithoutExtension(_file.FullName) + ZIP_EXTENSION);

            // Create the addin folder += addin name.
            Directory.CreateDirectory(_unzipLocation);

            // Copy the zip addin
            File.Copy(addinLocation, _zipAddin);

            FastZip _fz = new FastZip();

            _fz.ExtractZip(_zipAddin, _unzipLocation, "");            

            // delete the zip.
            File.Delete(_zipAddin);

            return _unzipLocation;
        }

        public static void Shutdown()
        {
            string _removableAddins = string.Empty;

            // Builds a ';'-joined list of flagged install folder names, such as "Reports;Charts",
            // which RemoveAddins splits at the next Initialize.
            foreach (AddinInfo _info in _addins.Keys)
            {
                if (_info.Remove)
                {
                    if( !_removableAddins.Equals(string.Empty))
                    {
                        _removableAddins += ";";
                    }

                    _removableAddins += _info.InstallFolder;
                }                    
            }

            // The registry is touched only when something is flagged, and SetValue replaces any
            // list still pending rather than appending to it.
            if (!_removableAddins.Equals(string.Empty))
            {
                RegistryKey _key = Registry.CurrentUser.OpenSubKey(AddinConfig.FRAMEWORK_KEY, true);

                if (_key == null)
                {
                    _key = Registry.CurrentUser.CreateSubKey(AddinConfig.FRAMEWORK_KEY);
                }

                _key.SetValue(AddinConfig.ADDINS_TO_REMOVE_KEY,_removableAddins,RegistryValueKind.String);

                _key.Close();
            }
        }
        #endregion
    }
}
