/*
 * Defines a contract for looking up a parameter value by variable name.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;

namespace LanvoLor.Domain.Config
{
    public interface IDutyParameters
    {
        /// <summary>
        /// The result is an untyped object, so callers must cast it.
        /// </summary>
        object GetParameter(string variable);
    }
}
