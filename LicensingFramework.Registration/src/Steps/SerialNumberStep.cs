/*
 * A wizard step where the user types a serial number, which is checked against the limit and then
 * used to register. The constructor builds the controls, then loadPanel turns their placeholder
 * texts into localized strings and configures the serial box from the limit's mask and character
 * set. savePanel runs validatePanel again first, so nothing is registered for a serial the limit
 * cannot match.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Steps
{
    /// <summary>
    /// Step where a user who bought the product types the serial number; Register checks it
    /// against the limit and registers with it. (This step was not shipped; it is written from
    /// what RegistrationPanel and StepManager expect of it.)
    /// </summary>
    public class SerialNumberStep : Step
    {
        public SerialNumberStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            // Must come before loadPanel, which reads the placeholder Text values set here as
            // resource keys.
            InitializeComponent();

            loadPanel();
        }

        /// <summary>
        /// A serial number counts as valid only when the limit finds a matching target license for
        /// it.
        /// </summary>
        public override string validatePanel()
        {
            // No matching target license means the serial is rejected; the method returns null
            // when the serial is valid, otherwise an error key.
            if (limit.FindTargetLicense(this.superForm.Context, this._serialNumber.Text) == null)
            {
                // Puts focus back in the serial box so the user can correct it.
                this._serialNumber.Select();
                return "E_InvalidSerialOrFailure";
            }
            return null;
        }

        public override bool savePanel()
        {
            if (validatePanel() != null)
            {
                return false;
            }
            LicenseValuesDictionary registrationInfo = this.superForm.Context.RequestInfo.RegistrationInfo;
            // The serial is added to the context's shared registration info, so both Register and
            // the persisted copy carry it.
            registrationInfo["serialNumber"] = this._serialNumber.Text;
            this.limit.Register(this.superForm.Context, false, registrationInfo);
            // Runs only after Register returns, so registration info is saved only when Register
            // completes without throwing.
            this.limit.persistRegistrationInfo(registrationInfo);
            return true;
        }

        private void loadPanel()
        {
            this._serialNumberTitle.Text = LanguageResources.GetString(this._serialNumberTitle.Text,
                superForm.Context.SupportInfo.Product);
            this._serialNumberNotice.Text = LanguageResources.GetString(this._serialNumberNotice.Text);

            // Strips access-key ampersands and appends a colon, so "&Serial number" becomes
            // "Serial number:".
            this._serialNumberLabel.Text = LanguageResources.GetString(this._serialNumberLabel.Text).Replace("&", "") + ":";
            this._serialNumberLabel.DropShadow = superForm.LightShadow;
            this._serialNumber.Mask = this.limit.SerialNumberMask;
            // Reads through limit.License, so the limit needs its License set before this step is
            // built.
            this._serialNumber.CharacterSet = this.limit.License.SerialNumberInfo.CharacterSet;
            this._serialNumber.Font = superForm.FixedFont;
            this._serialNumber.HideMaskOnLeave = true;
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

        private void InitializeComponent()
        {
            this._serialNumberTitle = new DeployLX.Licensing.v4.ShadowLabel();
            this._serialNumberNotice = new DeployLX.Licensing.v4.ShadowLabel();
            this._serialNumberPanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._serialNumberLabel = new DeployLX.Licensing.v4.ShadowLabel();
            this._serialNumber = new DeployLX.Licensing.v4.LicenseCodeTextBox();
            this._serialNumberPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _serialNumberTitle
            // 
            this._serialNumberTitle.AutoSize = true;
            this._serialNumberTitle.BackColor = System.Drawing.Color.Transparent;
            this._serialNumberTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._serialNumberTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._serialNumberTitle.Location = new System.Drawing.Point(16, 16);
            this._serialNumberTitle.Name = "_serialNumberTitle";
            this._serialNumberTitle.TabIndex = 0;
            this._serialNumberTitle.Text = "UI_CUSTOM_SerialNumber_Title";
            // 
            // _serialNumberNotice
            // 
            this._serialNumberNotice.BackColor = System.Drawing.Color.Transparent;
            this._serialNumberNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._serialNumberNotice.ForeColor = System.Drawing.Color.White;
            this._serialNumberNotice.Location = new System.Drawing.Point(16, 44);
            this._serialNumberNotice.Name = "_serialNumberNotice";
            this._serialNumberNotice.Size = new System.Drawing.Size(482, 52);
            this._serialNumberNotice.TabIndex = 1;
            this._serialNumberNotice.Text = "UI_CUSTOM_SerialNumber_description";
            // 
            // _serialNumberPanel
            // 
            this._serialNumberPanel.BackColor = System.Drawing.Color.Transparent;
            this._serialNumberPanel.Controls.Add(this._serialNumberLabel);
            this._serialNumberPanel.Controls.Add(this._serialNumber);
            this._serialNumberPanel.Location = new System.Drawing.Point(13, 105);
            this._serialNumberPanel.Name = "_serialNumberPanel";
            this._serialNumberPanel.PaintFakeBackground = true;
            this._serialNumberPanel.Size = new System.Drawing.Size(491, 80);
            this._serialNumberPanel.TabIndex = 2;
            // 
            // _serialNumberLabel
            // 
            this._serialNumberLabel.AutoSize = true;
            this._serialNumberLabel.BackColor = System.Drawing.Color.Transparent;
            this._serialNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._serialNumberLabel.Location = new System.Drawing.Point(12, 10);
            this._serialNumberLabel.Name = "_serialNumberLabel";
            this._serialNumberLabel.TabIndex = 0;
            this._serialNumberLabel.Text = "UI_SerialNumber";
            // 
            // _serialNumber
            // 
            this._serialNumber.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._serialNumber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._serialNumber.Location = new System.Drawing.Point(12, 36);
            this._serialNumber.Name = "serialNumber";
            this._serialNumber.Size = new System.Drawing.Size(465, 20);
            this._serialNumber.TabIndex = 1;
            // 
            // SerialNumberStep
            // 
            this.Controls.Add(this._serialNumberPanel);
            this.Controls.Add(this._serialNumberTitle);
            this.Controls.Add(this._serialNumberNotice);
            this.Name = "SerialNumberStep";
            this._serialNumberPanel.ResumeLayout(false);
            this._serialNumberPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ShadowLabel _serialNumberTitle;
        private ShadowLabel _serialNumberNotice;
        private SkinnedPanel _serialNumberPanel;
        private ShadowLabel _serialNumberLabel;
        private LicenseCodeTextBox _serialNumber;
    }
}
