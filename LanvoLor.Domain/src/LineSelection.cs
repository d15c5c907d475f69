using System.Collections.Generic;
using LanvoLor.Domain.Network;

namespace LanvoLor.Domain
{
    /// <summary>
    /// Выбор маршрутов
    /// </summary>
    public class LineSelection : List<Line>
    {
        /// <summary>
        ///Признак того, отбираются ли рейсы в этих маршрутах
        /// </summary>
        public bool HasEmptyTrips { get; set; }
    }
}
