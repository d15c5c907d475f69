/*
 * Holds one vehicle's duty figures as nullable scalars and integer lists. It reads them back by
 * property name through GetParameter and builds the catalogue of Parameter definitions that
 * describe them. The same string names tie the lookup, the time check and the catalogue together,
 * but the catalogue adds an "[i]" suffix to the eight list-valued names. Catalogue titles come
 * from the running WPF application's resource dictionary, so GetSystemParameters needs
 * Application.Current to be set and every title key to be present, or the ToString call on a
 * missing entry throws.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;


namespace LanvoLor.Domain.Config
{
    public class VehicleDutyParameters: IDutyParameters
    {
        /// <summary>
        /// Nullable, so an unset distance stays null, and GetParameter returns a null reference for
        /// it rather than a boxed zero.
        /// </summary>
        public int? V_CommercialDistance { get; set; }

        public int? V_EmptyDistance { get; set; }

        /// <summary>
        /// The list properties have no initializer, so each is null until a caller assigns it.
        /// GetParameter hands back this same list instance.
        /// </summary>
        public List<int> V_TripsStartTimes { get; set; }

        public List<int> V_TripsEndTimes { get; set; }

        public List<int> V_CommercialTripsStartTimes { get; set; }

        public List<int> V_CommercialTripsEndTimes { get; set; }

        public List<int> V_EmptyTripsStartTimes { get; set; }

        public List<int> V_EmptyTripsEndTimes { get; set; }

        public List<int> V_TripsPortions { get; set; }

        public List<int> V_TripsRuns { get; set; }

        public double? V_EnergySourceCost { get; set; }

        public double? V_FixedCost { get; set; }

        public double? V_Consumption { get; set; }

        public double? V_Emissions { get; set; }

        public int? V_WorkTime { get; set; }



        /// <summary>
        /// Matching is exact and case-sensitive. An unknown name falls to default and returns null,
        /// which is the same result as a known scalar that is unset, so a null result does not say
        /// which case happened. A set nullable comes back boxed as its underlying type: V_WorkTime
        /// = 90 returns a boxed int 90.
        /// </summary>
        public object GetParameter(string variable)
        {
            switch(variable)
            {
                case "V_CommercialDistance":
                    return V_CommercialDistance;
                case "V_EmptyDistance":
                    return V_EmptyDistance;
                case "V_TripsStartTimes":
                    return V_TripsStartTimes;
                case "V_TripsEndTimes":
                    return V_TripsEndTimes;
                case "V_CommercialTripsStartTimes":
                    return V_CommercialTripsStartTimes;
                case "V_CommercialTripsEndTimes":
                    return V_CommercialTripsEndTimes;
                case "V_EmptyTripsStartTimes":
                    return V_EmptyTripsStartTimes;
                case "V_EmptyTripsEndTimes":
                    return V_EmptyTripsEndTimes;
                case "V_TripsPortions":
                    return V_TripsPortions;
                case "V_TripsRuns":
                    return V_TripsRuns;
                case "V_EnergySourceCost":
                    return V_EnergySourceCost;
                case "V_FixedCost":
                    return V_FixedCost;
                case "V_WorkTime":
                    return V_WorkTime;
                case "V_Emissions":
                    return V_Emissions;
                case "V_Consumption":
                    return V_Consumption;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Checks only bare names. "V_TripsStartTimes[i]", as the catalogue spells it, returns
        /// false. V_TripsPortions and V_TripsRuns are lists but are not times, so they also return
        /// false.
        /// </summary>
        public static bool IsSystemParameterTime(string parameterName)
        {
            switch (parameterName)
            {
                case "V_TripsStartTimes":
                case "V_TripsEndTimes":
                case "V_CommercialTripsStartTimes":
                case "V_CommercialTripsEndTimes":
                case "V_EmptyTripsStartTimes":
                case "V_EmptyTripsEndTimes":
                case "V_WorkTime":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same as asking for the full catalogue with isForMetrics = false.
        /// </summary>
        public static List<Parameter> GetSystemParameters()
        {
            return GetSystemParameters(false);
        }

        /// <summary>
        /// With isForMetrics false the list holds 15 entries: 2 distances, the 8 indexed per-trip
        /// lists, then 5 other scalars. With true, the 8 indexed entries are skipped, leaving 7.
        /// Entries keep this insertion order.
        /// </summary>
        public static List<Parameter> GetSystemParameters(bool isForMetrics)
        {
            var list = new List<Parameter>();

            // Only the two distance entries use a Description value that differs from the name,
            // with the "Description" suffix added. The other entries reuse the name.
            list.Add(new Parameter(0) {Name = "V_CommercialDistance", Title = Application.Current.Resources["V_CommercialDistance"].ToString(), Description = "V_CommercialDistanceDescription" });
            list.Add(new Parameter(0) {Name = "V_EmptyDistance", Title = Application.Current.Resources["V_EmptyDistance"].ToString(), Description = "V_EmptyDistanceDescription" });

            if (!isForMetrics)
            {
                // Name carries the "[i]" marker, while Title is looked up under the bare name.
                // IsTime = true matches IsSystemParameterTime for the same bare name.
                list.Add(new Parameter(0) {Name = "V_TripsStartTimes[i]", Title = Application.Current.Resources["V_TripsStartTimes"].ToString(), Description = "V_TripsStartTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_TripsEndTimes[i]", Title = Application.Current.Resources["V_TripsEndTimes"].ToString(), Description = "V_TripsEndTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_CommercialTripsStartTimes[i]", Title = Application.Current.Resources["V_CommercialTripsStartTimes"].ToString(), Description = "V_CommercialTripsStartTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_CommercialTripsEndTimes[i]", Title = Application.Current.Resources["V_CommercialTripsEndTimes"].ToString(), Description = "V_CommercialTripsEndTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_EmptyTripsStartTimes[i]", Title = Application.Current.Resources["V_EmptyTripsStartTimes"].ToString(), Description = "V_EmptyTripsStartTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_EmptyTripsEndTimes[i]", Title = Application.Current.Resources["V_EmptyTripsEndTimes"].ToString(), Description = "V_EmptyTripsEndTimes", IsTime = true });
            }

            if (!isForMetrics)
            {
                // Portions and runs are indexed per trip like the times, but IsTime is false, as
                // in IsSystemParameterTime.
                list.Add(new Parameter(0) {Name = "V_TripsPortions[i]", Title = Application.Current.Resources["V_TripsPortions"].ToString(), Description = "V_TripsPortions", IsTime = false });
            }

            if (!isForMetrics)
            {
                list.Add(new Parameter(0) {Name = "V_TripsRuns[i]", Title = Application.Current.Resources["V_TripsRuns"].ToString(), Description = "V_TripsRuns", IsTime = false });
            }

            list.Add(new Parameter(0) {Name = "V_EnergySourceCost", Title = Application.Current.Resources["V_EnergySourceCost"].ToString(), Description = "V_EnergySourceCost", IsTime = false });
            list.Add(new Parameter(0) {Name = "V_FixedCost", Title = Application.Current.Resources["V_FixedCost"].ToString(), Description = "V_FixedCost", IsTime = false });

            // V_WorkTime is the only scalar flagged IsTime, which matches the only scalar case in
            // IsSystemParameterTime.
            list.Add(new Parameter(0) {Name = "V_WorkTime", Title = Application.Current.Resources["V_WorkTime"].ToString(), Description = "V_WorkTime", IsTime = true });
            list.Add(new Parameter(0) { Name = "V_Emissions", Title = Application.Current.Resources["V_Emissions"].ToString(), Description = "V_Emissions", IsTime = false });
            list.Add(new Parameter(0) { Name = "V_Consumption", Title = Application.Current.Resources["V_Consumption"].ToString(), Description = "V_Consumption", IsTime = false });

            return list;
        }
    }
}
