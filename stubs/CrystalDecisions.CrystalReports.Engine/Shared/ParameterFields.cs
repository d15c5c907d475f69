// Stand-in for the report engine's shared parameter types: named report parameters and their values.
namespace CrystalDecisions.Shared
{
    using System.Collections.ObjectModel;

    public interface IParameterField
    {
        string Name { get; }

        ParameterValues CurrentValues { get; }
    }

    public class ParameterField : IParameterField
    {
        private readonly ParameterValues _currentValues = new ParameterValues();

        public string Name { get; set; }

        public ParameterValues CurrentValues
        {
            get { return _currentValues; }
        }
    }

    public class ParameterFields : Collection<ParameterField>
    {
    }

    public abstract class ParameterValue
    {
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
    }

    public class ParameterValues : Collection<ParameterValue>
    {
    }
}
