/*
 * Carries seven integer figures about a planning problem, such as counts, durations and a density,
 * as plain read/write properties with no checks or derived values. Any caller can set them in any
 * order.
 */
namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain
{
    public class ProblemData
    {
        private int _generatedDutiesNo;
        private int _workblockNo;
        private int _density;
        private int _totalDuration;
        private int _actualWBNo;
        private int _actualTotalDuration;
        private int _problemLeftOvDur;


        /// <summary>
        /// Every figure starts at zero, so a property that was never set reads as 0 and gives no
        /// sign that it is unknown.
        /// </summary>
        public ProblemData()
        {
            _generatedDutiesNo = 0;
            _workblockNo = 0;
            _density = 0;
            _totalDuration = 0;
            _actualWBNo = 0;
            _actualTotalDuration = 0;
            _problemLeftOvDur = 0;
        }


        public int GeneratedDutiesNo
        {
            get { return _generatedDutiesNo; }
            set { _generatedDutiesNo = value; }
        }

        public int WorkblockNo
        {
            get { return _workblockNo; }
            set { _workblockNo = value; }
        }

        public int Density
        {
            get { return _density; }
            set { _density = value; }
        }

        public int TotalDuration
        {
            get { return _totalDuration; }
            set { _totalDuration = value; }
        }

        public int ActualWBNo
        {
            get { return _actualWBNo; }
            set { _actualWBNo = value; }
        }

        public int ActualTotalDuration
        {
            get { return _actualTotalDuration; }
            set { _actualTotalDuration = value; }
        }

        /// <summary>
        /// Stored as given. Nothing here ties it to TotalDuration or ActualTotalDuration, so
        /// callers must keep any relation between them.
        /// </summary>
        public int ProblemLeftOvDur
        {
            get { return _problemLeftOvDur; }
            set { _problemLeftOvDur = value; }
        }
    }
}
