namespace LanvoLor.GUI
{
    using LanvoLor.Domain.Schedule;
    using System.Collections.Generic;

    /// <summary>
    /// CommandParameter for Update workblocks
    /// </summary>
    public class UpdateVehicleDutyWorkBlocks
    {
        /// <summary>
        /// Plain settable carrier passed as a command parameter. Nothing here checks the id or the
        /// lists, so either list may be null or empty.
        /// </summary>
        public int VehicleDutyId { get; set; }//The VehicleDuty in which to update the workblocks on
        public List<int> DriverDutyIds { get; set; }//If any drivers, that workblocks needs to be synced against
        public List<WorkBlock> WorkBlocks { get; set; }//The WorkBlocks as a list containing anything that needs to be used to update the workblocks
    }
}
