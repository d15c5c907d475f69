/*
 * Wraps one instance of a native scheduling object held in the BSched library. The constructor
 * creates it from a schedule id, GenerateSolution runs the native member function on that pointer,
 * and Dispose or the finalizer deletes it. ConfigureAlgorithmLibrariesForGL preloads two libraries
 * from the Addin folder, so it has to run before the first native call for the preload to take
 * effect.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain
{
    public class BusSchedBasicAlgorithm : IDisposable
    {
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern int LoadLibrary(string libraryName);
        
        /// <summary>
        /// ThisCall passes the pointer argument as the hidden object pointer of the native member
        /// function.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll", EntryPoint = "?BusSchedBasicGenerateSolution@BusSchedBasicAlgorithm@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
        private static extern IntPtr BusSchedBasicGenerateSolution(IntPtr _this);

        [DllImport("Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll", EntryPoint = "CreateBusSchedBasicAlgorithm")]
        private static extern IntPtr CreateBusSchedBasicAlgorithm(string scheduleId);


        [DllImport("Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll", EntryPoint = "DeleteBusSchedBasicAlgorithm")]
        private static extern void DeleteBusSchedBasicAlgorithm(IntPtr instance);

        /// <summary>
        /// Zero means that no native instance is held, either because none was created or because
        /// it has been deleted.
        /// </summary>
        private IntPtr _this = IntPtr.Zero;

        public BusSchedBasicAlgorithm(string scheduleId)
        {
            _this = CreateBusSchedBasicAlgorithm(scheduleId);
        }

        public void GenerateSolution()
        {
            // The returned pointer is not read, so any results stay on the native side.
            IntPtr returnValue = BusSchedBasicGenerateSolution(_this);
        }

        #region Dispose methods
        public static void ConfigureAlgorithmLibrariesForGL()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"Addin\Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms\");
            sb.Append(@"Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.dll");

            // Loading by this relative path lets later DllImport calls bind to the module already
            // in the process. The result is not checked, so a failed load goes unnoticed here.
            LoadLibrary(sb.ToString());

            StringBuilder sb1 = new StringBuilder();
            sb1.Append(@"Addin\Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms\");
            sb1.Append(@"Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll");
            LoadLibrary(sb1.ToString());
        }

        // Finalizer
        ~BusSchedBasicAlgorithm()
        {
            Dispose(true);
        }

        // Dispose pattern - implementation of IDisposable
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the pointer after deletion means that repeated calls delete the native
            // object only once.
            if (_this != System.IntPtr.Zero)
            {
                DeleteBusSchedBasicAlgorithm(_this);
                _this = System.IntPtr.Zero;
            }

            if (disposing)
            {
                // Tell the GC that the Finalize process no longer needs
                // to be run for this object.
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
