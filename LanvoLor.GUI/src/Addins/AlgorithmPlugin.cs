using System.Collections.Generic;
using Dradetro.AddinFramework;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;


namespace LanvoLor.GUI.Addins
{
    public class AlgorithmPlugin : IAlgorithmPlugin
    {
        private IList<IPlanningAlgorithm> _planningAlgorithm;
        private IList<IPlanningAlgorithmAdapter> _planningAlgorithmAdapter;

        public AlgorithmPlugin()
        {
            _planningAlgorithm = new List<IPlanningAlgorithm>();
            _planningAlgorithmAdapter = new List<IPlanningAlgorithmAdapter>();
        }

        #region IAlgorithmPlugin Members

        /// <summary>
        /// List of IPlanningAlgorithm instances
        /// </summary>
        public IList<IPlanningAlgorithm> Algorithms
        {
            get { return _planningAlgorithm; }
            set { _planningAlgorithm = value; }
        }

        /// <summary>
        /// List of IPlanningAlgorithmAdapter instances
        /// </summary>
        public IList<IPlanningAlgorithmAdapter> Adapters
        {
            get { return _planningAlgorithmAdapter; }
            set { _planningAlgorithmAdapter = value; }
        }

        /// <summary>
        /// Initializes the plugin and loads the planning algorithms allowed by the license and the adapters.
        /// </summary>
        public void Initialize()
        {
            AddinManager.Initialize();

            // The manager can return several add-ins with the same Name; only the first one seen
            // for each name is kept, and only if the licence check passes.
            _planningAlgorithm = AddinManager.GetAll<IPlanningAlgorithm>(typeof(IPlanningAlgorithm));
            LicenseHelper licenseHelper = LicenseHelper.Helper;
            LicenseHelper.LicenseType licenseType = licenseHelper.Type;
            
            List<string> alreadyLoadedAddins = new List<string>();
            IList<IPlanningAlgorithm> filteredPlanningAlgorithm = new List<IPlanningAlgorithm>();
            foreach (IPlanningAlgorithm currentPlanningAlgorithm in _planningAlgorithm)
            {
                if (!alreadyLoadedAddins.Contains(currentPlanningAlgorithm.Name) &&     // Check if is a duplicate addin
                    CheckAddinByLicenseType(licenseType, currentPlanningAlgorithm.Name))// Check if license allow the addin
                {
                    alreadyLoadedAddins.Add(currentPlanningAlgorithm.Name);
                    filteredPlanningAlgorithm.Add(currentPlanningAlgorithm);
                }
            }
            _planningAlgorithm = filteredPlanningAlgorithm;

            // Adapters are not filtered by licence or by duplicate name, unlike the algorithms.
            _planningAlgorithmAdapter = AddinManager.GetAll<IPlanningAlgorithmAdapter>(typeof(IPlanningAlgorithmAdapter));
        }

        /// <summary>
        /// A true result from the licence switch wins outright; otherwise the plugin config file
        /// decides. Unknown names and licence types fall through to the config file.
        /// </summary>
        private bool CheckAddinByLicenseType(LicenseHelper.LicenseType licenseType, string addInName)
        {
            bool check = false;

            switch (licenseType)
            {
                // For Standard licences these names set check to false, which it already is, so
                // they still reach the config-file check.
                case LicenseHelper.LicenseType.Standard:
                    switch (addInName)
                    {
                        case "Vehicle Duties Algorithm: Basic":
                        case "Driver Duties Algorithm: GenT":
                        case "Vehicle Duties Algorithm: Ant Colony System": check = false; break;
                    }
                    break;
                // These licence types accept the three named algorithms without consulting the
                // config file.
                case LicenseHelper.LicenseType.Trial: case LicenseHelper.LicenseType.Academic: case LicenseHelper.LicenseType.Professional: case LicenseHelper.LicenseType.Advanced:
                    switch (addInName)
                    {
                        case "Vehicle Duties Algorithm: Basic":                 // Genetic  - Vehicle Duties
                        case "Driver Duties Algorithm: GenT":                   // GenT     - Driver Duties
                        case "Vehicle Duties Algorithm: Ant Colony System":     // AntC     - Vehicle Duties mTSP
                            check = true;
                            break;
                    }
                    break;
            }
           
            if (check)
            {
                return true;
            }

            return PluginConfigFile.CheckConfigFile(addInName);
        }

        /// <summary>
        /// Shuts down the plugin.
        /// </summary>
        public void Shutdown()
        {
            AddinManager.Shutdown();
        }

        /// <summary>
        /// Sets each planning algorithm adapter parameters based on an input dictionary.
        /// </summary>
        /// <param name="addInParameters">A dictionary in which each key represents a planning algorithm and each value a key representing a "search space > parameter > value" sequence.</param>
        public void SyncParameters(Dictionary<string, string> addInParameters)
        {
            foreach (IPlanningAlgorithmAdapter curPlanningAlgorithmAdapter in _planningAlgorithmAdapter)
            {
                string addInName = curPlanningAlgorithmAdapter.Name;
                if (addInParameters.ContainsKey(addInName))
                {
                    curPlanningAlgorithmAdapter.StringToConfiguration(addInParameters[addInName]);
                }
            }
        }

        /// <summary>
        /// Populates a dictionary with the parameters of the current planning algorithms.
        /// </summary>
        /// <returns>A dictionary in which each key represents a planning algorithm and each value a key representing a "search space > parameter > value" sequence.</returns>
        public Dictionary<string, string> GetParameters()
        {
            Dictionary<string, string> addInParameters = new Dictionary<string, string>();
            foreach (IPlanningAlgorithmAdapter curPlanningAlgorithmAdapter in _planningAlgorithmAdapter)
            {
                // The cast to Addin assumes every adapter is also an Addin; otherwise it throws
                // InvalidCastException. Only active adapters are exported.
                if (((Addin)curPlanningAlgorithmAdapter).IsActive)
                {
                    string addInName = curPlanningAlgorithmAdapter.Name;
                    // When several active adapters share a name, the last one enumerated sets the
                    // stored value.
                    if (addInParameters.ContainsKey(addInName))
                    {
                        addInParameters[addInName] = curPlanningAlgorithmAdapter.ConfigurationToString();
                    }
                    else
                    {
                        addInParameters.Add(addInName, curPlanningAlgorithmAdapter.ConfigurationToString());
                    }
                }
            }
            return addInParameters;
        }
        public void ResetParemeters()
        {
            foreach (IPlanningAlgorithmAdapter curPlanningAlgorithmAdapter in _planningAlgorithmAdapter)
            {
                curPlanningAlgorithmAdapter.ResetParemeters();
            }
        }
        #endregion
    }
}
