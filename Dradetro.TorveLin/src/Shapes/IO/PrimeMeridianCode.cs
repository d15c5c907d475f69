namespace Dradetro.TorveLin.Shapes.IO {
    /// <summary>
    /// Enumerates the codes for the predefined prime meridians.
    /// </summary>
    public enum PrimeMeridianCode : ushort {
        /// <summary>
        /// Bern.
        /// </summary>
        PM_Bern = 8907,
        /// <summary>
        /// Bogota.
        /// </summary>
        PM_Bogota = 8904,
        /// <summary>
        /// Brussels.
        /// </summary>
        PM_Brussels = 8910,
        /// <summary>
        /// Ferro.
        /// </summary>
        PM_Ferro = 8909,
        /// <summary>
        /// Greenwich.
        /// </summary>
        PM_Greenwich = 8901,
        /// <summary>
        /// Jakarta.
        /// </summary>
        PM_Jakarta = 8908,
        /// <summary>
        /// Lisbon.
        /// </summary>
        PM_Lisbon = 8902,
        /// <summary>
        /// Madrid.
        /// </summary>
        PM_Madrid = 8905,
        /// <summary>
        /// Paris.
        /// </summary>
        PM_Paris = 8903,
        /// <summary>
        /// Rome.
        /// </summary>
        PM_Rome = 8906,
        /// <summary>
        /// Stockholm.
        /// </summary>
        PM_Stockholm = 8911,
        /// <summary>
        /// User-defined.
        /// </summary>
        UserDefined = 32767
    }
}
