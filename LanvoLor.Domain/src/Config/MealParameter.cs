/*
 * Plain carrier for a meal's start time, end time and number, with no validation and no
 * field-store backing.
 */
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Config
{
    public class MealParameter
    {
        public int StartTime { get; set; }

        public int EndTime { get; set; }
 
        public int Number { get; set; } 
    }
}
