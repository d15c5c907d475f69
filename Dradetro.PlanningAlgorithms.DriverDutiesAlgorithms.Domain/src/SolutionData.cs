/*
 * Turns a list of nine integers into one run's result figures. Counts, cost, rate and run number
 * stay integers, and the three duration entries become hh:mm:ss text through ConvertIntToTime. The
 * list order fixes which figure each entry becomes. After construction every property can still be
 * overwritten directly.
 */
using System.Collections.Generic;

namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain
{
    public class SolutionData
    {
        private int _uncoveredWorkBlockNo;
        private int _dutiesNo;
        private string _uncoveredWorkBlockDur;
        private int _solutionCost;
        private int _leftoversNo;
        private int _coveredScheduleRate;
        private string _avgDutyDuration;
        private string _avgLeftoversDuration;
        private int _runNo;

        public SolutionData(List<int> data)
        {
            // A list whose length is not exactly nine is ignored silently: integer figures stay 0
            // and duration strings stay null. A null list throws when Count is read.
            if (data.Count == 9)
            {
                UncoveredWorkBlockNo = data[0];
                DutiesNo = data[1];
                // Entries 2, 6 and 7 are taken as seconds.
                UncoveredWorkBlockDur = ConvertIntToTime(data[2]);
                SolutionCost = data[3];
                LeftoversNo = data[4];
                CoveredScheduleRate = data[5];
                AvgDutyDuration = ConvertIntToTime(data[6]);
                AvgLeftoversDuration = ConvertIntToTime(data[7]);
                RunNo = data[8];
            }
        }

        private static string ConvertIntToTime(int? intTime)
        {
            int sec;
            int min;
            int hur;
            // Null or negative seconds give "-" instead of a time.
            if (intTime == null || intTime < 0) return "-";

            sec = (intTime % 60) ?? 0;
            hur = (intTime / 3600) ?? 0;
            // Minutes are total minutes less whole hours. For example, 3725 gives sec 5, hur 1 and
            // min 62-60=2, so "01:02:05". Hours are not capped at 24, and d2 only pads to at least
            // two digits.
            min = ((intTime / 60) - (hur * 60)) ?? 0;
            return string.Format("{0}:{1}:{2}", hur.ToString("d2"), min.ToString("d2"), sec.ToString("d2"));
        }

        public int UncoveredWorkBlockNo
        {
            get { return _uncoveredWorkBlockNo; }
            set { _uncoveredWorkBlockNo = value; }
        }

        public int DutiesNo
        {
            get { return _dutiesNo; }
            set { _dutiesNo = value; }
        }

        public string UncoveredWorkBlockDur
        {
            get { return _uncoveredWorkBlockDur; }
            set { _uncoveredWorkBlockDur = value; }
        }

        public int SolutionCost
        {
            get { return _solutionCost; }
            set { _solutionCost = value; }
        }

        public int LeftoversNo
        {
            get { return _leftoversNo; }
            set { _leftoversNo = value; }
        }

        public int CoveredScheduleRate
        {
            get { return _coveredScheduleRate; }
            set { _coveredScheduleRate = value; }
        }

        public string AvgDutyDuration
        {
            get { return _avgDutyDuration; }
            set { _avgDutyDuration = value; }
        }

        public string AvgLeftoversDuration
        {
            get { return _avgLeftoversDuration; }
            set { _avgLeftoversDuration = value; }
        }

        public int RunNo
        {
            get { return _runNo; }
            set { _runNo = value; }
        }
    }
}
