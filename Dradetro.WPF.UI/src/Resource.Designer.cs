namespace Dradetro.WPF.UI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dradetro.WPF.UI.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value cannot be converted.
        /// </summary>
        internal static string CannotConvert {
            get {
                return ResourceManager.GetString("CannotConvert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The text must have at least {0} and at most {1} characters.
        /// </summary>
        internal static string TextMoreAndLess {
            get {
                return ResourceManager.GetString("TextMoreAndLess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value must be bigger than or equal to {0}.
        /// </summary>
        internal static string ValueBigger {
            get {
                return ResourceManager.GetString("ValueBigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A value must be set.
        /// </summary>
        internal static string ValueSet {
            get {
                return ResourceManager.GetString("ValueSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value must be smaller than or equal to {0}.
        /// </summary>
        internal static string ValueSmaller {
            get {
                return ResourceManager.GetString("ValueSmaller", resourceCulture);
            }
        }
    }
}
