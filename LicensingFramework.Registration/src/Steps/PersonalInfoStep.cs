/*
 * Builds and reads the personal-information page of a registration wizard. The constructor lays
 * out the designer controls. Then loadPanel stacks a name box, an organization box and one control
 * per custom field of the limit into an inner scrolling panel, each prefilled from the context's
 * registration dictionary. Every custom control carries its CustomRegistrationField in Tag, and
 * validatePanel and GetRegistrationInfo use that tag to find the control and decide how to read
 * it. savePanel runs validation first and persists the collected values only when it passes.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;


using DeployLX.Licensing.v4;
using LicensingFramework.Registration.CustomTypesForm;


namespace LicensingFramework.Registration.Steps
{
    public class PersonalInfoStep : Step
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        private TextBox _name;
        private TextBox _organization;
        private ShadowLabel _registerTitle;
        private ShadowLabel _registrationNotice;
        /// <summary>
        /// Outer skinned frame whose height grows with the stacked fields up to a cap; the options
        /// notice is placed below it.
        /// </summary>
        SkinnedPanel _registrationPanel;

        /// <summary>
        /// Inner scrolling panel that owns every field label, marker and input; validation and
        /// value collection walk its Controls.
        /// </summary>
        BufferedPanel _regControlsPanel;

        /// <summary>
        /// Y offset inside _regControlsPanel where the next label or control goes; each added item
        /// pushes it down.
        /// </summary>
        int nextFieldTop = 0;
        private ShadowLabel _optionsInfo;

        public PersonalInfoStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            // Must come first, because loadPanel reads and repositions the controls this creates.
            InitializeComponent();

            loadPanel();
        }

        public void loadPanel()
        {
            // Dictionary shared through the context; its existing values prefill the fields, and
            // GetRegistrationInfo writes back into this same instance.
            LicenseValuesDictionary registrationInfo = superForm.Context.RequestInfo.RegistrationInfo;

            // The designer sets each label's Text to a resource key, which is swapped here for its
            // localized string with the product as argument.
            _registerTitle.Text = LanguageResources.GetString(_registerTitle.Text, superForm.Context.SupportInfo.Product);
            _registrationNotice.Text = LanguageResources.GetString(_registrationNotice.Text, superForm.Context.SupportInfo.Product);
            _optionsInfo.Text = LanguageResources.GetString(_optionsInfo.Text, LanguageResources.GetString("UI_CUSTOM_GetTrial"), LanguageResources.GetString("UI_CUSTOM_Register"));
            _optionsInfo.Image = Images.Notice_png;

            _regControlsPanel.AutoScroll = true;

            _name = new TextBox();
            _name.Text = registrationInfo["name"];
            // Fields are stacked in call order, so name and organization sit above all custom
            // fields.
            AddRegistrationField(_name, "name", "UI_Name", limit.RequiredFields.Contains("Name"));
	
            _organization = new TextBox();
            _organization.Text = registrationInfo["organization"];
            AddRegistrationField(_organization, "organization", "UI_Organization", limit.RequiredFields.Contains("Organization"));

            foreach (CustomRegistrationField field in limit.CustomFields)
            {
                AddCustomField(field);
            }

            // Placed only after every field is added, because each addition can change the
            // registration panel height; it ends 10 pixels below the panel.
            _optionsInfo.Location = new Point(_optionsInfo.Location.X, _registrationPanel.Location.Y + _registrationPanel.Size.Height + 10);
        }

        /// <summary>
        /// Appends an optional localized label, an optional required marker and the control at
        /// nextFieldTop, stretches the control to the panel width, then resizes the outer panel to
        /// fit.
        /// </summary>
        private void AddRegistrationField(Control ctrl, string field, string displayName, bool required)
        {
            // A null displayName, used for checkboxes and section breaks, skips both the label and
            // the required marker.
            if (displayName != null)
            {   // Add field label
                ShadowLabel fieldName = new ShadowLabel();
                fieldName.Text = LanguageResources.GetString(displayName);
                fieldName.AutoSize = true;
                fieldName.Location = new Point(0, nextFieldTop);
                fieldName.BackColor = Color.Transparent;
                fieldName.DropShadow = superForm.LightShadow;
                _regControlsPanel.Controls.Add(fieldName);
                nextFieldTop += fieldName.Height + 3;

                if (required)
                {
                    BufferedPictureBox requiredImage = new BufferedPictureBox();
                    requiredImage.Image = Images.Required_png;
                    // The 8x8 marker sits 2 pixels right of the label, vertically centered: a
                    // 16-pixel label at top 40 gives y = (16 - 8) / 2 + 40 = 44.
                    requiredImage.SetBounds(fieldName.Right + 2, (fieldName.Height - 8) / 2 + fieldName.Top, 8, 8);
                    requiredImage.BackColor = Color.Transparent;
                    _regControlsPanel.Controls.Add(requiredImage);
                }
            }

            ctrl.SetBounds(0, nextFieldTop, _regControlsPanel.Width, ctrl.Height);
            ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // The field key becomes the control name.
            ctrl.Name = field;
            // A font equal to the step's own font is treated as unset and replaced by the field
            // font; controls given another font keep it.
            if (ctrl.Font == this.Font)
            {
                ctrl.Font = superForm.FieldFont;
            }
            _regControlsPanel.Controls.Add(ctrl);
            // Labels advance the offset by their height plus 3, controls by their height plus 2.
            nextFieldTop += ctrl.Height + 2;

            // Outer height is the content height plus 32, capped at 247: an offset of 100 gives
            // 132, and any offset above 215 gives 247, after which the inner panel scrolls.
            _registrationPanel.Height = Math.Min(nextFieldTop + 32, 247);
        }

        /// <summary>
        /// Creates the control for one custom field, prefilled from the registration dictionary
        /// under the field name, and adds it with a label keyed "UI_CUSTOM_" plus the display name.
        /// </summary>
        protected void AddCustomField(CustomRegistrationField field)
        {
            Control ctrl = null;
            switch (field.FieldType)
            {
                case CustomFieldType.String :
                    {
                        TextBox text = new TextBox();
                        text.Font = superForm.FieldFont;
                        ctrl = text;
                        ctrl.Text = superForm.Context.RequestInfo.RegistrationInfo[field.Name];
                    }
                    break;
                case CustomFieldType.MultilineString :
                    {
                        TextBox text = new TextBox();
                        text.Font = superForm.FieldFont;
                        text.Multiline = true;
                        // Makes the box four text lines tall.
                        text.Height = text.Font.Height * 4;
                        text.AcceptsReturn = true;
                        text.ScrollBars = ScrollBars.Vertical;
                        ctrl = text;
                        ctrl.Text = superForm.Context.RequestInfo.RegistrationInfo[field.Name];
                    }
                    break;
                case CustomFieldType.Password :
                    {
                        TextBox text = new TextBox();
                        text.PasswordChar = '●';
                        text.Font = superForm.FieldFont;
                        ctrl = text;
                        ctrl.Text = superForm.Context.RequestInfo.RegistrationInfo[field.Name];
                    }
                    break;
                case CustomFieldType.Boolean :
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.Text = field.DisplayName;
                        checkBox.Font = superForm.MediumFont;
                        checkBox.BackColor = Color.Transparent;
                        checkBox.Tag = field;
                        // Checked when the stored value is "true" in any case, so the "True" or
                        // "False" written by GetRegistrationInfo reads back correctly.
                        checkBox.Checked = string.Equals(superForm.Context.RequestInfo.RegistrationInfo[field.Name], "true", StringComparison.OrdinalIgnoreCase);
                        AddRegistrationField(checkBox, field.Name, null, limit.RequiredFields.Contains(field.Name));

                        return; // This one doesn't need a label
                    }
                case CustomFieldType.Break :
                    {
                        ShadowLabel label = new ShadowLabel();
                        label.Text = field.DisplayName;
                        label.Font = superForm.HeaderFont;
                        label.Height = 24;
                        label.TextAlign = ContentAlignment.BottomLeft;
                        // Section heading, added as a bare tagged control with no label and never
                        // marked required.
                        AddRegistrationField(label, field.Name, null, false);

                        return; // This one doesn't need a label
                    }
                case CustomFieldType.Custom :
                    {
                        // The type is looked up by name and built through its parameterless
                        // constructor; a missing name, an unknown type, or a type that is not both
                        // an ICustomFormControl and a Control throws SecureLicenseException with
                        // E_CannotCreateCustomControl.
                        Type eType = (field.CustomTypeName == null || field.CustomTypeName.Length == 0) ? null : TypeHelper.FindType(field.CustomTypeName, false);
                        if (eType == null)
                        {
                            throw new SecureLicenseException("E_CannotCreateCustomControl", field.Name);
                        }
                        ICustomFormControl customControl = Activator.CreateInstance(eType) as ICustomFormControl;
                        if (customControl == null)
                        {
                            throw new SecureLicenseException("E_CannotCreateCustomControl", field.Name);
                        }
                        ctrl = customControl as Control;
                        if (ctrl == null)
                        {
                            throw new SecureLicenseException("E_CannotCreateCustomControl", field.Name);
                        }
                        ctrl.Font = superForm.MediumFont;
                        // The custom control fills itself from the dictionary.
                        customControl.InitializeFields(field.Name, superForm.Context.RequestInfo.RegistrationInfo);
                    }
                    break;
                case CustomFieldType.Hidden :
                        // Hidden fields get no control, so validation and value collection never
                        // see them.
                        return; // No controls needed
            }
            // The tag marks the control as a custom field for validatePanel and
            // GetRegistrationInfo.
            ctrl.Tag = field;
            AddRegistrationField(ctrl, field.Name, "UI_CUSTOM_" + field.DisplayName, limit.RequiredFields.Contains(field.Name));
        }

        /// <summary>
        /// Returns null when every required field is filled; otherwise it focuses the first empty
        /// field in stacking order and returns that field's message.
        /// </summary>
        public override string validatePanel()
        {
            // Name and organization carry no tag, so they are checked here by key instead of in
            // the loop below.
            if (limit.RequiredFields.Contains("name") && _name.Text.Trim().Length == 0)
            {
                _name.Select();
                return LanguageResources.GetString("UI_FieldRequiredNotice", LanguageResources.GetString("UI_Name"));
            }
			
            if (limit.RequiredFields.Contains("organization") && _organization.Text.Trim().Length == 0)
            {
                _organization.Select();
                return LanguageResources.GetString("UI_FieldRequiredNotice", LanguageResources.GetString("UI_Organization"));
            }

            // Untagged controls such as labels and markers are skipped; a Break is tagged but
            // stays valid.
            foreach (Control ctrl in _regControlsPanel.Controls)
            {
                CustomRegistrationField field = ctrl.Tag as CustomRegistrationField;

                if (field != null && limit.RequiredFields.Contains(field.Name))
                {
                    bool valid = true;
                    switch (field.FieldType)
                    {
                        case CustomFieldType.String:
                        case CustomFieldType.MultilineString:
                        case CustomFieldType.Password:
                            valid = ((TextBox)ctrl).Text.Trim().Length > 0;
                            break;
                        case CustomFieldType.Boolean:
                            valid = ((CheckBox)ctrl).Checked;
                            break;
                        case CustomFieldType.Custom:
                            ICustomFormControl customControl = ctrl as ICustomFormControl;
                            // Custom controls decide their own validity.
                            valid = customControl.ValidateField(field.Name);
                            break;
                        case CustomFieldType.Break:
                        case CustomFieldType.Hidden:
                            break;
                    }

                    if (!valid)
                    {
                        ctrl.Select();
                        // Controls implementing IOPTCustomControl supply their own error text;
                        // others get the generic notice with the localized display name.
                        if (ctrl is IOPTCustomControl)
                        {
                            return ((IOPTCustomControl)ctrl).ErrorMsg;
                        }
                        else
                        {
                            return LanguageResources.GetString("UI_FieldRequiredNotice", LanguageResources.GetString(field.DisplayName));
                        }
                    }
                }
            }

            return null;
        }

        public override bool savePanel()
        {
            // Validation runs again here, so a page with a missing required value returns false
            // and is never persisted.
            if (validatePanel() != null)
            {
                return false;
            }

            limit.persistRegistrationInfo(GetRegistrationInfo());

            return true;
        }

        /// <summary>
        /// Copies every input back into the context's dictionary in place and returns it. Text is
        /// stored as typed, untrimmed, and booleans as "True" or "False". Custom controls add their
        /// own entries, while breaks and hidden fields write nothing.
        /// </summary>
        public LicenseValuesDictionary GetRegistrationInfo()
        {
            LicenseValuesDictionary registrationInfo = superForm.Context.RequestInfo.RegistrationInfo;

            registrationInfo["name"] = _name.Text;
            registrationInfo["organization"] = _organization.Text;

            foreach (Control ctrl in _regControlsPanel.Controls)
            {
                CustomRegistrationField field = ctrl.Tag as CustomRegistrationField;

                if (field != null)
                {
                    switch (field.FieldType)
                    {
                        case CustomFieldType.Break:
                        case CustomFieldType.Hidden:
                            break;
                        case CustomFieldType.String:
                        case CustomFieldType.MultilineString:
                        case CustomFieldType.Password:
                            registrationInfo[field.Name] = ((TextBox)ctrl).Text;
                            break;
                        case CustomFieldType.Boolean:
                            registrationInfo[field.Name] = ((CheckBox)ctrl).Checked.ToString();
                            break;
                        case CustomFieldType.Custom:
                            ICustomFormControl customControl = ctrl as ICustomFormControl;
                            customControl.AddValues(field.Name, registrationInfo);
                            break;
                    }
                }
            }

            return registrationInfo;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PersonalInfoStep));
            this._registerTitle = new DeployLX.Licensing.v4.ShadowLabel();
            this._registrationNotice = new DeployLX.Licensing.v4.ShadowLabel();
            this._optionsInfo = new DeployLX.Licensing.v4.ShadowLabel();
            this._registrationPanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._regControlsPanel = new DeployLX.Licensing.v4.BufferedPanel();
            this._registrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _registerTitle
            // 
            this._registerTitle.AutoSize = true;
            this._registerTitle.BackColor = System.Drawing.Color.Transparent;
            this._registerTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this._registerTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._registerTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._registerTitle.Location = new System.Drawing.Point(16, 16);
            this._registerTitle.Name = "_registerTitle";
            this._registerTitle.Size = new System.Drawing.Size(177, 24);
            this._registerTitle.TabIndex = 0;
            this._registerTitle.Text = "UI_RegistrationTitle";
            this._registerTitle.Url = null;
            this._registerTitle.UseMediumFont = false;
            // 
            // _registrationNotice
            // 
            this._registrationNotice.BackColor = System.Drawing.Color.Transparent;
            this._registrationNotice.Cursor = System.Windows.Forms.Cursors.Default;
            this._registrationNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._registrationNotice.ForeColor = System.Drawing.Color.White;
            this._registrationNotice.Location = new System.Drawing.Point(16, 44);
            this._registrationNotice.Name = "_registrationNotice";
            this._registrationNotice.Size = new System.Drawing.Size(482, 52);
            this._registrationNotice.TabIndex = 13;
            this._registrationNotice.Text = "UI_RegistrationMandatoryNotice";
            this._registrationNotice.Url = null;
            this._registrationNotice.UseMediumFont = true;
            // 
            // _optionsInfo
            // 
            this._optionsInfo.AutoSize = true;
            this._optionsInfo.BackColor = System.Drawing.Color.Transparent;
            this._optionsInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this._optionsInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._optionsInfo.ForeColor = System.Drawing.Color.White;
            this._optionsInfo.Location = new System.Drawing.Point(16, 373);
            this._optionsInfo.MaximumSize = new System.Drawing.Size(491, 0);
            this._optionsInfo.Name = "_optionsInfo";
            this._optionsInfo.Size = new System.Drawing.Size(153, 17);
            this._optionsInfo.TabIndex = 13;
            this._optionsInfo.Text = "UI_CUSTOM_OptionsInfo";
            this._optionsInfo.Url = null;
            this._optionsInfo.UseMediumFont = true;
            // 
            // _registrationPanel
            // 
            this._registrationPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._registrationPanel.BackColor = System.Drawing.Color.Transparent;
            this._registrationPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._registrationPanel.Controls.Add(this._regControlsPanel);
            this._registrationPanel.Location = new System.Drawing.Point(13, 105);
            this._registrationPanel.Name = "_registrationPanel";
            this._registrationPanel.PaintFakeBackground = true;
            this._registrationPanel.Size = new System.Drawing.Size(491, 30);
            this._registrationPanel.TabIndex = 0;
            // 
            // _regControlsPanel
            // 
            this._regControlsPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._regControlsPanel.AutoScroll = true;
            this._regControlsPanel.AutoScrollMargin = new System.Drawing.Size(0, 4);
            this._regControlsPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._regControlsPanel.Location = new System.Drawing.Point(13, 13);
            this._regControlsPanel.Name = "_regControlsPanel";
            this._regControlsPanel.Size = new System.Drawing.Size(462, 0);
            this._regControlsPanel.TabIndex = 2;
            // 
            // PersonalInfoStep
            // 
            this.Controls.Add(this._registrationPanel);
            this.Controls.Add(this._registerTitle);
            this.Controls.Add(this._registrationNotice);
            this.Controls.Add(this._optionsInfo);
            this.Name = "PersonalInfoStep";
            this._registrationPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // With disposing false, only the base cleanup runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
