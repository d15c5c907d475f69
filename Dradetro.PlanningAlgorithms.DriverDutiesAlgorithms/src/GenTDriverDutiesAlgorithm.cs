/*
 * Adapts an HtxSchedule to the PlanningAlgorithm base class. The constructor sets the group and a
 * localized window label and description. Generate either fetches an existing solution by index or
 * runs generation, and returns null if generation throws. Break and Clean pass through to the
 * schedule; Clean also disposes it and deletes a relative TempGenT directory.
 */
using System.Configuration;
using System.IO;
using System.Threading;

namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms
{
    using Dradetro.PlanningAlgorithmIntegration.Base;
    using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain;

    public class GenTDriverDutiesAlgorithm : PlanningAlgorithm
    {
        public GenTDriverDutiesAlgorithm()
            : base("Driver Duties Algorithm: GenT", "Driver Duties Algorithm: GenT", "Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms", true)
        {
            base.AlgorithmGroupName = "Driver";
            
            // The appSettings "culture" key wins; only when it is absent does the thread's UI
            // culture decide, so a configured "en-US" gives English even on a pt-PT machine.
            string culture = ConfigurationManager.AppSettings.Get("culture");
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture.ToString();
            }

            // Exact, case-sensitive match: "pt-BR" or "pt" fall through to English.
            if (culture.Equals("pt-PT"))
            {
                base.AlgorithmWindowLabel = ("Algoritmo de Serviço de Tripulante: GenT");
                base.Description = "Gerar serviços de tripulante usando o algoritmo GenT";
                return;
            }

            base.AlgorithmWindowLabel = ("Driver Duties Algorithm: GenT");
            base.Description = "Generate driver duties using the GenT algorithm";   
        }

        public override object Generate(object input)
        {
            HtxSchedule htxs = (HtxSchedule)input;
            
            // A nonzero SolutionIndex retrieves that solution instead of generating; only index 0
            // triggers a run.
            if(htxs.SolutionIndex != 0)
            {
                htxs.GetHorarioOut(htxs.SolutionIndex);
                return htxs;
            }
            
            try
            {
                // After the first successful run IsContinueRunning is set to true, so every later
                // generation receives true.
                htxs.GenerateSolution(htxs.IsContinueRunning);
            }
            catch
            {
                // Any exception becomes a null result, and IsContinueRunning is left unchanged.
                return null;
            }                  
            
            htxs.IsContinueRunning = true;
            return htxs;
        }

        public override void Break(object input)
        {
            HtxSchedule htxs = (HtxSchedule)input;
            htxs.Break();
        }

        public override void Clean(object input)
        {
            HtxSchedule htxs = (HtxSchedule)input;
            htxs.Clean();
            htxs.Dispose();
            
            try
            {
                // The path resolves against the process's current directory; a missing directory
                // or failed delete is silently ignored.
                Directory.Delete(@"TempGenT", true);
            }
            catch{}
        }
    }
}
