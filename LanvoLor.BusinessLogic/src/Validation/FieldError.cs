/*
 * Carries one field's validation error: its name, message, a final-message flag and extra strings.
 */
namespace LanvoLor.BusinessLogic.Validation
{
	public class FieldError
	{
		public string FieldName { get; set; }
		public string ErrorMessage { get; set; }
		public bool IsFinalErrorMessage { get; set; }
		public string[] ExtraInformation { get; set; }
	}
}
