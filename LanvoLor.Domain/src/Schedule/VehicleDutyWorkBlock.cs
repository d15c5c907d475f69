/*
 * Plain pair of one VehicleDuty and one WorkBlock, with no checks.
 */
namespace LanvoLor.Domain.Schedule
{
    public class VehicleDutyWorkBlock
    {
        #region Properties

        public VehicleDuty VehicleDuty { get; set; }
        public WorkBlock WorkBlock { get; set; }
        #endregion
    }
}
