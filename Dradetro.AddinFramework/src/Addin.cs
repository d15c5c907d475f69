/*
 * Base class every loadable add-in derives from: AddinManager creates exported subclasses through
 * their parameterless constructor and registers only instances of this type. The Id is fixed when
 * the object is built. Name, Description and IsActive stay writable, and Empty supplies one shared
 * placeholder instance.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Dradetro.AddinFramework
{
    [DataContract(Namespace = "Dradetro.AddinFramework",
                   Name = "Addin")]   
    public abstract class Addin : IAddin
    {
        private string _name = string.Empty;
        private string _description = string.Empty;
        protected bool _isEmpty = false;
        private string _id = string.Empty;

        private bool _isActive = true;
        
        #region Constructors

        private Addin()
        {
          
        }

        public Addin(string name, string description, string addinNamespace)
            : this(name, description, addinNamespace, true)
        {            
        }

        public Addin(string name, string description, string addinNamespace, bool isActive)
        {
            this._name = name;
            this._description = description;
            this._isEmpty = false;
            // Id is the namespace and the name, upper-cased and joined by a dot: "My.Tools" and
            // "Reports" give "MY.TOOLS.REPORTS". Later changes to Name leave it unchanged, and a
            // null name or namespace throws here.
            this._id = addinNamespace.ToUpperInvariant() + "." + name.ToUpperInvariant();
            this._isActive = isActive;
        } 
        #endregion

        #region Public Properties

        public string Name
        {
          get { return this._name; }
          set { this._name = value; }
        }

        public string Id
        {
          get { return this._id; }
        }

        public string Description
        {
          get { return this._description; }
          set { this._description = value; }
        }

        public string Version
        {
          // Reads the version of the assembly that declares the concrete subclass, not the version
          // of this framework's assembly.
          get{ return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public bool IsEmpty
        {
          get { return this._isEmpty; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public static Addin Empty
        {
            get { return _empty; }
        } 
        #endregion

        private static Addin _empty = new EmptyAddin();                
    }
}
