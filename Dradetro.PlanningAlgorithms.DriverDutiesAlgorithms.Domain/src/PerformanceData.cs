/*
 * Holds nine whole-number run metrics in one mutable object, all starting at zero, which callers
 * fill in and read back through plain get/set properties. No member computes, checks or links any
 * value to another, so consistency between fields rests entirely on the callers.
 */
namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain
{
    public class PerformanceData
    {
        /// <summary>
        /// Every field is set to zero, so a new instance reports zero for all nine metrics until a
        /// setter is called.
        /// </summary>
        public PerformanceData()
        {
            _generationNo = 0;
            _runNo = 0;
            _execTime = 0;
            _reinitNo = 0;
            _currEntropy = 0;
            _avgEntropy = 0;
            _temperature = 0;
            _maxDist = 0;
            _nonDomNo = 0;

        }

        #region Properties
        /// <summary>
        /// Setters accept any int, including negatives, with no range check or change notification.
        /// </summary>
        public int GenerationNo
        {
            get { return _generationNo; }
            set { _generationNo = value; }

        }

        public int RunNo
        {
            get { return _runNo; }
            set { _runNo = value; }

        }

        public int ExecTime
        {
            get { return _execTime; }
            set { _execTime = value; }

        }

        public int ReinitNo
        {
            get { return _reinitNo; }
            set { _reinitNo = value; }

        }

        public int CurrEntropy
        {
            get { return _currEntropy; }
            set { _currEntropy = value; }

        }

        public int AvgEntropy
        {
            get { return _avgEntropy; }
            set { _avgEntropy = value; }

        }

        public int Temperature
        {
            get { return _temperature; }
            set { _temperature = value; }

        }

        public int MaxDist
        {
            get { return _maxDist; }
            set { _maxDist = value; }
        }

        public int NonDomNo
        {
            get { return _nonDomNo; }
            set { _nonDomNo = value; }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Backing storage for the properties above; each field is used only by its own property.
        /// </summary>
        private int _generationNo;
        private int _runNo;
        private int _execTime;
        private int _reinitNo;
        private int _currEntropy;
        private int _avgEntropy;
        private int _temperature;
        private int _maxDist;
        private int _nonDomNo;
        #endregion
    }
}
