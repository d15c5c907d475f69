/*
 * Holds a field name and its error message as two settable strings, both initially null.
 */
namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class FieldError
    {
        public FieldError() { }

        public string FieldName
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
