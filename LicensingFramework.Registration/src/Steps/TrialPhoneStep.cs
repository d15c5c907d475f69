/*
 * Phone trial page that lists the registration details already gathered (name, organization and
 * each custom field), the machine code, and a serial-number box. These rows are stacked vertically
 * in a panel that grows with each row. validatePanel checks the entered serial against the limit.
 * savePanel writes the serial into the request's registration info, registers through the limit
 * and persists that info. refreshData copies the current registration values into the labels that
 * loadPanel created, so it depends on loadPanel having run.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Steps
{
    public class TrialPhoneStep : Step
    {
        /// <summary>
        /// Y offset in pixels inside _regControlsPanel where AddDisplayField places the next row;
        /// it starts at 0 and only grows.
        /// </summary>
        private int nextFieldTop;
        /// <summary>
        /// Maps each custom field name to its display label so refreshData can update it; keys are
        /// set by indexer, so a repeated name keeps the last label.
        /// </summary>
        private Dictionary<string, Control> customFields;

        public TrialPhoneStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            nextFieldTop = 0;
            customFields = new Dictionary<string, Control>();

            InitializeComponent();

            loadPanel();
        }

        public override string validatePanel()
        {
            SecureLicense licenseTarget;

            // A null target license means the entered serial matched no license for this limit,
            // which becomes the returned error resource key.
            licenseTarget = limit.FindTargetLicense(this.superForm.Context,
                this._serialNumber.Text);

            if (licenseTarget == null)
            {
                return "E_InvalidSerialOrFailure";
            }
            return null;
        }

        public override bool savePanel()
        {
            LicenseValuesDictionary registrationInfo;

            // Re-validating here means Register and persistence run only for a serial that found a
            // target license.
            if (validatePanel() != null)
            {
                return false;
            }
            // The serial goes into the shared registration info before Register, so both the
            // registration call and the persisted copy include it.
            registrationInfo = this.superForm.Context.RequestInfo.RegistrationInfo;
            registrationInfo["serialNumber"] = this._serialNumber.Text;
            this.limit.Register(this.superForm.Context,
                false, registrationInfo);
            this.limit.persistRegistrationInfo(registrationInfo);

            return true;
        }

        public override void refreshData()
        {
            LicenseValuesDictionary registrationInfo;
            registrationInfo = this.superForm.Context.RequestInfo.RegistrationInfo;

            this._name.Text = registrationInfo["name"];
            this._organization.Text = registrationInfo["organization"];
            
            // Indexing customFields throws KeyNotFoundException for any name not present when
            // loadPanel ran; the cast holds because loadPanel stores only ShadowLabels.
            foreach (CustomRegistrationField field in this.limit.CustomFields)
            {
                ((ShadowLabel)customFields[field.Name]).Text = registrationInfo[field.Name];
            }
        }

        private void loadPanel()
        {
            // The product name and the localized phone number are passed as arguments to the title
            // and notice strings.
            this._trialPhoneTitle.Text = LanguageResources.GetString(this._trialPhoneTitle.Text,
                superForm.Context.SupportInfo.Product);

            this._trialPhoneNotice.Text = LanguageResources.GetString(this._trialPhoneNotice.Text,
                LanguageResources.GetString("UI_CUSTOM_PhoneNumberValue"));

            this._name = new ShadowLabel();
            this._name.DropShadow = superForm.LightShadow;
            AddDisplayField(this._name, "name", "UI_Name", false);

            this._organization = new ShadowLabel();
            this._organization.DropShadow = superForm.LightShadow;
            AddDisplayField(this._organization, "organization", "UI_Organization", false);

            // Display keys are the field's DisplayName prefixed with UI_CUSTOM_, while the label
            // is stored under the field's Name for refreshData.
            foreach (CustomRegistrationField customField in this.limit.CustomFields)
            {
                ShadowLabel customFieldLabel = new ShadowLabel();
                customFieldLabel.DropShadow = superForm.LightShadow;
                customFields[customField.Name] =
                    AddDisplayField(customFieldLabel, customField.Name, "UI_CUSTOM_" + customField.DisplayName, false);
            }

            {
                ShadowLabel machineHash = new ShadowLabel();
                machineHash.DropShadow = superForm.LightShadow;
                AddDisplayField(machineHash, "machineHash", "UI_MachineCode", false);
                // The machine code is set once here from the default profile's hash; refreshData
                // never changes it.
                machineHash.Text = MachineProfile.GetDefaultProfile().Hash;
                machineHash.Font = superForm.FixedFont;
                // An extra 10 pixels separates the read-only rows from the serial entry.
                nextFieldTop += 10;

                this._serialNumber = new LicenseCodeTextBox();
                // The mask and character set come from the limit and its license, so typed input
                // follows the serial format.
                this._serialNumber.Mask = this.limit.SerialNumberMask;
                this._serialNumber.CharacterSet = this.limit.License.SerialNumberInfo.CharacterSet;
                this._serialNumber.Font = superForm.FixedFont;
                this._serialNumber.Text = "";
                this._serialNumber.HideMaskOnLeave = true;
                AddDisplayField(this._serialNumber, "serialNumber", "UI_SerialNumber", true);
                this._serialNumber.Select();
            }
        }

        private Control AddDisplayField(Control ctrl, string field, string displayName, bool required)
        {
            // With a null displayName no caption is added and the control takes the current row
            // directly.
            if (displayName != null)
            {
                ShadowLabel label = new ShadowLabel();
                // Ampersands are stripped and a colon appended; the caption is drawn 2 points
                // larger than its default font.
                label.Text = LanguageResources.GetString(displayName).Replace("&", "") + ":";
                label.AutoSize = true;
                label.Location = new Point(0, this.nextFieldTop);
                label.BackColor = System.Drawing.Color.Transparent;
                label.DropShadow = superForm.LightShadow;
                label.Font = new Font(label.Font.FontFamily, label.Font.Size + 2, label.Font.Style);
                _regControlsPanel.Controls.Add(label);

                nextFieldTop += label.Height;

                if (required)
                {
                    BufferedPictureBox validationPic = new BufferedPictureBox();

                    validationPic.Image = Images.Required_png;
                    // The 8x8 marker sits 2 pixels right of the caption and is centered on it
                    // vertically: a caption at top 30 with height 20 gives top (20-8)/2+30 = 36.
                    validationPic.SetBounds(label.Right + 2, (label.Height - 8) / 2 + label.Top, 8, 8);
                    validationPic.BackColor = System.Drawing.Color.Transparent;
                    _regControlsPanel.Controls.Add(validationPic);
                }
            }
            ctrl.SetBounds(0, this.nextFieldTop, this._regControlsPanel.Width, ctrl.Height);
            ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ctrl.Name = field;
            // Controls still using this step's font switch to the form's font; ones given a font
            // earlier, such as the serial box's FixedFont, keep theirs.
            if (ctrl.Font == this.Font)
            {
                ctrl.Font = superForm.Font;
            }
            _regControlsPanel.Controls.Add(ctrl);

            // Example: starting at 0 with a 20-pixel caption and a 20-pixel control, the caption
            // is at 0, the control at 20, and the next row starts at 42.
            this.nextFieldTop += ctrl.Height + 2;

            // The outer panel is resized after every row to fit all rows plus 32 pixels; in the
            // example above it becomes 74 high.
            this._trialPhonePanel.Height = this.nextFieldTop + 32;

            return ctrl;
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialPhoneStep));
            this._trialPhoneTitle = new DeployLX.Licensing.v4.ShadowLabel();
            this._trialPhoneNotice = new DeployLX.Licensing.v4.ShadowLabel();
            this._trialPhonePanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._regControlsPanel = new DeployLX.Licensing.v4.BufferedPanel();
            this._trialPhonePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _trialPhoneTitle
            // 
            this._trialPhoneTitle.AutoSize = true;
            this._trialPhoneTitle.BackColor = System.Drawing.Color.Transparent;
            this._trialPhoneTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialPhoneTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._trialPhoneTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._trialPhoneTitle.Location = new System.Drawing.Point(16, 16);
            this._trialPhoneTitle.Name = "_trialPhoneTitle";
            this._trialPhoneTitle.Size = new System.Drawing.Size(273, 24);
            this._trialPhoneTitle.TabIndex = 0;
            this._trialPhoneTitle.Text = "UI_CUSTOM_TrialPhone_Title";
            this._trialPhoneTitle.Url = null;
            this._trialPhoneTitle.UseMediumFont = false;
            // 
            // _trialPhoneNotice
            // 
            this._trialPhoneNotice.BackColor = System.Drawing.Color.Transparent;
            this._trialPhoneNotice.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialPhoneNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._trialPhoneNotice.ForeColor = System.Drawing.Color.White;
            this._trialPhoneNotice.Location = new System.Drawing.Point(16, 44);
            this._trialPhoneNotice.Name = "_trialPhoneNotice";
            this._trialPhoneNotice.Size = new System.Drawing.Size(482, 52);
            this._trialPhoneNotice.TabIndex = 13;
            this._trialPhoneNotice.Text = "UI_CUSTOM_TrialPhone_description";
            this._trialPhoneNotice.Url = null;
            this._trialPhoneNotice.UseMediumFont = true;
            // 
            // _trialPhonePanel
            // 
            this._trialPhonePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._trialPhonePanel.BackColor = System.Drawing.Color.Transparent;
            this._trialPhonePanel.BackgroundImageLayout = ImageLayout.None;
            this._trialPhonePanel.Controls.Add(this._regControlsPanel);
            this._trialPhonePanel.Location = new System.Drawing.Point(19, 109);
            this._trialPhonePanel.Name = "_trialPhonePanel";
            this._trialPhonePanel.PaintFakeBackground = true;
            this._trialPhonePanel.Size = new System.Drawing.Size(491, 30);
            this._trialPhonePanel.TabIndex = 0;
            // 
            // _regControlsPanel
            // 
            this._regControlsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._regControlsPanel.BackgroundImageLayout = ImageLayout.None;
            this._regControlsPanel.Location = new System.Drawing.Point(13, 13);
            this._regControlsPanel.Name = "_regControlsPanel";
            this._regControlsPanel.Size = new System.Drawing.Size(462, 0);
            this._regControlsPanel.TabIndex = 2;
            // 
            // TrialPhoneStep
            // 
            this.Controls.Add(this._trialPhonePanel);
            this.Controls.Add(this._trialPhoneTitle);
            this.Controls.Add(this._trialPhoneNotice);
            this.Name = "TrialPhoneStep";
            this._trialPhonePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ShadowLabel _name;
        private ShadowLabel _organization;
        private ShadowLabel _trialPhoneTitle;
        private ShadowLabel _trialPhoneNotice;
        private SkinnedPanel _trialPhonePanel;
        private BufferedPanel _regControlsPanel;
        private LicenseCodeTextBox _serialNumber;

    }
}
