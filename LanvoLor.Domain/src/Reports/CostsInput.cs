using System.Collections.Generic;
using LanvoLor.Domain.Schedule;
using Dradetro.FieldValues.Base;

namespace LanvoLor.Domain.Reports
{
    /// <summary>
    /// Clase que contiene los datos de entrada para los calculos del CostReport
    /// </summary>
    public class CostsInput
    {
        /// <summary>
        /// Inputs are held as given; nothing here checks them or fills defaults, so null lists
        /// reach the report calculation unchanged.
        /// </summary>
        public GlDocument GlDocument { get; set; }
        public int NumberHours { get; set; }
        public List<SelectedDuty> SelectedDriverDuties { get; set; }
        public List<SelectedParameter> SelectedDriverDutiesParameters { get; set; }
        public List<SelectedDuty> SelectedVehicleDuties { get; set; }
        public List<SelectedParameter> SelectedVehicleDutiesParameters { get; set; }  
    }
}
