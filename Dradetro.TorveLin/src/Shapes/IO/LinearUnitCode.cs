namespace Dradetro.TorveLin.Shapes.IO {
    /// <summary>
    /// Enumerates the codes for the predefined linear units.
    /// </summary>
    public enum LinearUnitCode : ushort {
        /// <summary>
        /// Chain (Benoit).
        /// </summary>
        Linear_Chain_Benoit = 9010,
        /// <summary>
        /// Chain (Sears).
        /// </summary>
        Linear_Chain_Sears = 9011,
        /// <summary>
        /// Chain (US Survey).
        /// </summary>
        Linear_Chain_US_Survey = 9033,
        /// <summary>
        /// Fathom.
        /// </summary>
        Linear_Fathom = 9014,
        /// <summary>
        /// Foot.
        /// </summary>
        Linear_Foot = 9002,
        /// <summary>
        /// Foot (British).
        /// </summary>
        Linear_Foot_British = 9041,
        /// <summary>
        /// Foot (Clarke).
        /// </summary>
        Linear_Foot_Clarke = 9005,
        /// <summary>
        /// Foot (Indian).
        /// </summary>
        Linear_Foot_Indian = 9006,
        /// <summary>
        /// Foot (Modified American).
        /// </summary>
        Linear_Foot_Modified_American = 9004,
        /// <summary>
        /// Foot (Sears).
        /// </summary>
        Linear_Foot_Sears = 9032,
        /// <summary>
        /// Foot (US Survey).
        /// </summary>
        Linear_Foot_US_Survey = 9003,
        /// <summary>
        /// Gold Coast foot.
        /// </summary>
        Linear_Gold_Coast_Foot = 9094,
        /// <summary>
        /// Kilometer.
        /// </summary>
        Linear_Kilometer = 9036,
        /// <summary>
        /// Link.
        /// </summary>
        Linear_Link = 9098,
        /// <summary>
        /// Link (Benoit).
        /// </summary>
        Linear_Link_Benoit = 9008,
        /// <summary>
        /// Link (Clark).
        /// </summary>
        Linear_Link_Clark = 9039,
        /// <summary>
        /// Link (Sears).
        /// </summary>
        Linear_Link_Sears = 9009,
        /// <summary>
        /// Link (US Survey).
        /// </summary>
        Linear_Link_US_Survey = 9034,
        /// <summary>
        /// Meter.
        /// </summary>
        Linear_Meter = 9001,
        /// <summary>
        /// Meter (German Legal).
        /// </summary>
        Linear_Meter_German_Legal = 9031,
        /// <summary>
        /// Miles (Nautical, International).
        /// </summary>
        Linear_Mile_International_Nautical = 9015,
        /// <summary>
        /// Miles (Nautical).
        /// </summary>
        Linear_Mile_Nautical = 9030,
        /// <summary>
        /// Miles (US Survey).
        /// </summary>
        Linear_Mile_US_Survey = 9035,
        /// <summary>
        /// Yard (British).
        /// </summary>
        Linear_Yard_British = 9040,
        /// <summary>
        /// Yards (Indian).
        /// </summary>
        Linear_Yard_Indian = 9084,
        /// <summary>
        /// Yards (Sears).
        /// </summary>
        Linear_Yard_Sears = 9012,
        /// <summary>
        /// User-defined.
        /// </summary>
        UserDefined = 32767
    }
}
