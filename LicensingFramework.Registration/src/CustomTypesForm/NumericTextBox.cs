/*
 * A digits-only text box for custom registration forms. It loads its text from a license values
 * dictionary under a given key and writes the text back under the same key. When the text is empty
 * or holds anything but digits, validation leaves a localized message in ErrorMsg.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DeployLX.Licensing.v4;

using System.Text.RegularExpressions;

namespace LicensingFramework.Registration.CustomTypesForm {
    public class NumericTextBox : TextBox, IOPTCustomControl, ICustomFormControl {

        private string errorMsg;
        public string ErrorMsg {
            get { return errorMsg; }
            set { errorMsg = value; }
        }

        private string invalidNumber = "UI_CUSTOM_InvalidNumberError";

        public NumericTextBox() { }

        public void InitializeFields(string prefix, LicenseValuesDictionary values) {
            // The font grows by one point relative to the current font on every call.
            this.Font = new Font(this.Font.FontFamily, this.Font.Size + 1, this.Font.Style);
            this.Text = values[prefix];
        }

        public void AddValues(string prefix, LicenseValuesDictionary values) {
            values[prefix] = this.Text;
        }

        /// <summary>
        /// validates that only numbers were included in the textbox field
        /// </summary>
        public bool ValidateField(string field) {
            // First, check if field is empty
            if (this.Text == null || this.Text.Trim().Equals("")) {
                // Whitespace-only text counts as empty. The message is the localized
                // invalid-number text with the field's localized label in single quotes, looked up
                // as "UI_CUSTOM_" plus the field name.
                errorMsg = LanguageResources.GetString(invalidNumber, "'" + LanguageResources.GetString("UI_CUSTOM_" + field)  + "'");
                return false;
            }

            // Then, check that the field contains only numbers
            Regex r = new Regex(@"^[0-9]*$");
            // The pattern is anchored at both ends, so any sign, decimal point or space fails:
            // "12a" and "12 " fail, while "0042" passes.
            if (!r.IsMatch(Text)) {
                errorMsg = LanguageResources.GetString(invalidNumber, "'" + LanguageResources.GetString("UI_CUSTOM_" + field) + "'");
                return false;
            }

            // Cleared on success so an earlier failure's message is not reported again.
            errorMsg = null;
            return true;
        }

    }
}
