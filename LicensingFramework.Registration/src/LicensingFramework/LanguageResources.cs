using System.Windows.Forms;
using DeployLX.Licensing.v4;

namespace LicensingFramework
{
    /// <summary>
    /// Static front for the shared string resources; the private constructor keeps it from being
    /// instantiated.
    /// </summary>
    public class LanguageResources
    {
        private LanguageResources() { }

        /// <summary>
        /// One instance is shared by every caller and built the first time this class is used.
        /// </summary>
        private readonly static StaticResources _sr = new StaticResources("DeployLX.Licensing.v4");

        /// <summary>
        /// The System.Resources.ResourceManager for the active external language resources
        /// </summary>
        public static StaticResources Resources
        {
            get { return _sr; }
        }

        /// <summary>
        /// Convenience method that gets the active external resource string and substitutes any arguments
        /// by calling String.Format.
        /// </summary>
        /// <param name="name">The name of the resource to find.</param>
        /// <param name="args">The arguments to pass to String.Format in order to fill any arguments in the
        /// resource string.</param>
        /// <returns>The localized string, or the value of name if no match is found.</returns>
        public static string GetString(string name, params object[] args)
        {
            // When no resource matches, the name itself comes back, so designer text that is a
            // plain word rather than a key still shows. Arguments fill the format slots, for
            // example the product name in a title.
            return _sr.GetString(name, true, args);
        }


        /// <summary>
        /// Convenience method that gets all appropriate properties of an object and calls GetString with
        /// their value, setting the property with the result.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="includeChildren"></param>
        public static void LocalizeObject(object root, bool includeChildren, params object[] args)
        {
            // Rewrites the object's resource-key values in place, optionally walking its children,
            // with the same arguments for each string.
            _sr.LocalizeObject(root, true, includeChildren, args);
        }

        /// <summary>
        /// Convenience method that gets all appropriate properties of a control and calls GetString with
        /// their value, setting the property with the result.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="includeChildren"></param>
        public static void LocalizeControl(Control root, bool includeChildren, params object[] args)
        {
            // Same as LocalizeObject, but walks a control tree.
            _sr.LocalizeControl(root, true, includeChildren, args);
        }
    }
}
