/*
 * Plain pair of one DriverDuty and one WorkBlock, with no checks.
 */
namespace LanvoLor.Domain.Schedule 
{
    public class DriverDutyWorkBlock
    {
        #region Properties

        public DriverDuty DriverDuty { get; set; }
        public WorkBlock WorkBlock { get; set; }
        #endregion
    }
}
