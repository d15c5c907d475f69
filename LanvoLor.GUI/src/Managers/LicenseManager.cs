using System;
using System.Linq;
using LanvoLor.Domain;

namespace LanvoLor.GUI.Managers
{
    /// <summary>
    /// What the licence's edition allows in the main window. Dynamic parameters (the parameters a
    /// user defines, as opposed to the base parameters the program creates) come with the
    /// editions that also get every add-in: Trial, Academic, Professional and Advanced; not with
    /// Standard, nor without a licence.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// True when the licence includes dynamic parameters, so their ribbon controls are shown.
        /// </summary>
        public static bool CheckVersionDynamicParametersButton()
        {
            switch (LicenseHelper.Helper.Type)
            {
                case LicenseHelper.LicenseType.Trial:
                case LicenseHelper.LicenseType.Academic:
                case LicenseHelper.LicenseType.Professional:
                case LicenseHelper.LicenseType.Advanced:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the licence does not include dynamic parameters: a document that holds
        /// any is refused (throws), and the caller's load fails as for a bad file.
        /// </summary>
        public static void CheckVersionExistingDynamicParameters(GlWorld glWorld)
        {
            if (glWorld.GlDocument.Config.Parameters.Any(parameter => !parameter.IsBaseParameter))
                throw new InvalidOperationException("The document holds dynamic parameters, which the licence does not include.");
        }

        public static void CheckVersionExistingDynamicParameters(GlElements glElements)
        {
            CheckVersionExistingDynamicParameters(glElements.GlWorld);
        }
    }
}
