// Stand-in for the Validation Application Block's ValidationResults: the failures one validation run found.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    using System.Collections;
    using System.Collections.Generic;

    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public void AddResult(ValidationResult validationResult)
        {
            _results.Add(validationResult);
        }

        /// <summary>True when no failure was added.</summary>
        public bool IsValid
        {
            get { return _results.Count == 0; }
        }

        public int Count
        {
            get { return _results.Count; }
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
