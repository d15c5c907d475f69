using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.BusinessLogic.Config
{
    /// <summary>
    /// Business rules for the dynamic parameters of the document's configuration: edit, copy,
    /// delete and whether a parameter, or one of its enumerators, is in use.
    /// </summary>
    public class ParameterAction : IAction<Parameter>
    {
        public ParameterAction(GlDocument glDocument) : base(glDocument)
        {
        }

        public ParameterAction() : base(null)
        {
        }

        /// <summary>
        /// An id above the last one issued means a new parameter, created in the configuration and
        /// filled; otherwise the parameter with that id is overwritten.
        /// </summary>
        public override bool Edit(Parameter newParameter)
        {
            if (newParameter.Id > _glDocument.World.GetLastId(typeof(Parameter).Name))
            {
                Copy(newParameter, _glDocument.Config.CreateParameter());
            }
            else
            {
                Parameter parameter = _glDocument.Config.GetParameter(newParameter.Id);
                if (parameter != null)
                    Copy(newParameter, parameter);
            }

            return true;
        }

        public override object Delete(IEnumerable<Parameter> parameters)
        {
            return Delete(parameters, null);
        }

        /// <summary>
        /// Returns the first parameter the configuration refused to remove, false if the changes
        /// are not confirmed, or null on success.
        /// </summary>
        public override object Delete(IEnumerable<Parameter> parameters, object parent)
        {
            foreach (Parameter parameter in parameters)
            {
                if (!_glDocument.Config.RemoveParameter(parameter))
                {
                    return parameter;
                }
            }

            if (!ConfirmChanges(true))
            {
                return false;
            }

            return null;
        }

        public override bool Equal(Parameter parameter1, Parameter parameter2)
        {
            return parameter1.Id == parameter2.Id
                && parameter1.Name == parameter2.Name
                && parameter1.Title == parameter2.Title
                && parameter1.Description == parameter2.Description
                && parameter1.UseType == parameter2.UseType
                && parameter1.Dimension == parameter2.Dimension
                && parameter1.DimensionParameter == parameter2.DimensionParameter
                && parameter1.DimensionParameterDelta == parameter2.DimensionParameterDelta
                && parameter1.Min == parameter2.Min
                && parameter1.Max == parameter2.Max
                && parameter1.DefaultValue == parameter2.DefaultValue
                && parameter1.Procedure == parameter2.Procedure
                && parameter1.Scope == parameter2.Scope
                && parameter1.IsTime == parameter2.IsTime
                && parameter1.IsBaseParameter == parameter2.IsBaseParameter
                && parameter1.Message == parameter2.Message
                && parameter1.Group == parameter2.Group
                && parameter1.Notes == parameter2.Notes
                && parameter1.IsHidden == parameter2.IsHidden;
        }

        /// <summary>
        /// The copy keeps the id and is flagged IsCopy, so it is not a new parameter for Edit.
        /// </summary>
        public override Parameter Copy(Parameter parameter)
        {
            var parameterToReturn = new Parameter(parameter.Id) { IsCopy = true };
            Copy(parameter, parameterToReturn);
            return parameterToReturn;
        }

        public override void Copy(Parameter parameterOriginal, Parameter parameterToUpdate)
        {
            parameterToUpdate.Name = parameterOriginal.Name;
            parameterToUpdate.Title = parameterOriginal.Title;
            parameterToUpdate.Description = parameterOriginal.Description;
            parameterToUpdate.UseType = parameterOriginal.UseType;
            parameterToUpdate.Dimension = parameterOriginal.Dimension;
            parameterToUpdate.DimensionParameter = parameterOriginal.DimensionParameter;
            parameterToUpdate.DimensionParameterDelta = parameterOriginal.DimensionParameterDelta;
            parameterToUpdate.Min = parameterOriginal.Min;
            parameterToUpdate.Max = parameterOriginal.Max;
            parameterToUpdate.DefaultValue = parameterOriginal.DefaultValue;
            parameterToUpdate.Procedure = parameterOriginal.Procedure;
            parameterToUpdate.Scope = parameterOriginal.Scope;
            parameterToUpdate.IsTime = parameterOriginal.IsTime;
            parameterToUpdate.IsBaseParameter = parameterOriginal.IsBaseParameter;
            parameterToUpdate.Message = parameterOriginal.Message;
            parameterToUpdate.Group = parameterOriginal.Group;
            parameterToUpdate.Notes = parameterOriginal.Notes;
            parameterToUpdate.IsHidden = parameterOriginal.IsHidden;
        }

        /// <summary>
        /// A count of 1 is the configuration's own reference, so only a greater count (a parameter
        /// value or another parameter's dimension pointing at it) means it is in use.
        /// </summary>
        public override bool IsUsed(Parameter parameter)
        {
            return parameter.RefCount > 1;
        }

        /// <summary>
        /// An enumerator is in use when a value of the parameter (global, duty type, duty, vehicle
        /// type or vehicle duty) holds the enumerator's value.
        /// </summary>
        public bool IsUsed(Parameter parameter, ParameterEnumerator parameterEnumerator)
        {
            var parametersValues = new List<ParameterValue>(_glDocument.Schedule.GetParametersValues(parameter));
            foreach (DriverDutyType driverDutyType in _glDocument.Schedule.DriverDutyTypes)
                parametersValues.AddRange(driverDutyType.GetParametersValues(parameter));
            foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
                parametersValues.AddRange(driverDuty.GetParametersValues(parameter));
            foreach (VehicleDuty vehicleDuty in _glDocument.Schedule.VehicleDuties)
                parametersValues.AddRange(vehicleDuty.GetParametersValues(parameter));
            foreach (Domain.Network.VehicleType vehicleType in _glDocument.Network.VehicleTypes)
                parametersValues.AddRange(vehicleType.GetParametersValues(parameter));

            return parametersValues.Any(parameterValue => parameterValue.Value == parameterEnumerator.Value);
        }
    }
}
