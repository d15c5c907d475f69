/*
 * Trial-mode choice page with a title, a description, a duration notice and two buttons, one for
 * getting a trial online and one by phone. The host attaches the buttons' click handlers through
 * write-only properties. The constructor builds the designer controls first and then calls
 * loadPanel. loadPanel treats each control's designer text as a resource key, swaps it for the
 * localized string, and sets the button and notice images.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DeployLX.Licensing.v4;
using LicensingFramework.Registration.Limits;
using LicensingFramework.Registration;

namespace LicensingFramework.Registration.Steps
{
    public class TrialModeStep : Step
    {
        private IContainer components = null;

        public EventHandler OnlineClickHandler
        {
            set
            {
                // Removing before adding keeps the same handler from being attached twice when the
                // property is set again with it; a different handler set later is added alongside
                // the earlier one, not in its place.
                this._internetButton.Click -= value;
                this._internetButton.Click += value;
            }
        }

        public EventHandler PhoneClickHandler
        {
            set
            {
                this._phoneButton.Click -= value;
                this._phoneButton.Click += value;
            }
        }

        public TrialModeStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            InitializeComponent();

            loadPanel();
        }

        /// <summary>
        /// Meant to run once after InitializeComponent: each Text is read as a resource key, so a
        /// second call would pass the already translated text back in as a key.
        /// </summary>
        public void loadPanel()
        {

            this._title.Text = LanguageResources.GetString(this._title.Text);
       
            this._description.Text = LanguageResources.GetString(this._description.Text);

            this._internetButton.Text = LanguageResources.GetString(this._internetButton.Text);
            this._phoneButton.Text = LanguageResources.GetString(this._phoneButton.Text);
            this._trialModeDuration.Text = LanguageResources.GetString(this._trialModeDuration.Text);


            this._internetButton.Image = Images.Go_png;
            this._phoneButton.Image = Images.Go_png;
            this._trialModeDuration.Image = Images.Notice_png;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialModeStep));
            this._title = new DeployLX.Licensing.v4.ShadowLabel();
            this._description = new DeployLX.Licensing.v4.ShadowLabel();
            this._trialModeDuration = new DeployLX.Licensing.v4.ShadowLabel();
            this._internetButton = new SkinnedButton();
            this._phoneButton = new SkinnedButton();
            this.SuspendLayout();
            // 
            // _title
            // 
            this._title.AutoSize = true;
            this._title.BackColor = System.Drawing.Color.Transparent;
            this._title.Cursor = System.Windows.Forms.Cursors.Default;
            this._title.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._title.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._title.Location = new System.Drawing.Point(16, 16);
            this._title.Name = "_title";
            this._title.Size = new System.Drawing.Size(265, 24);
            this._title.TabIndex = 0;
            this._title.Text = "UI_CUSTOM_TrialMode_Title";
            this._title.Url = null;
            this._title.UseMediumFont = false;
            // 
            // _description
            // 
            this._description.BackColor = System.Drawing.Color.Transparent;
            this._description.Cursor = System.Windows.Forms.Cursors.Default;
            this._description.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._description.ForeColor = System.Drawing.Color.White;
            this._description.Location = new System.Drawing.Point(17, 76);
            this._description.Name = "_description";
            this._description.Size = new System.Drawing.Size(482, 72);
            this._description.TabIndex = 13;
            this._description.Text = "UI_CUSTOM_TrialMode_Description";
            this._description.Url = null;
            this._description.UseMediumFont = true;
            // 
            // _trialModeDuration
            // 
            this._trialModeDuration.BackColor = System.Drawing.Color.Transparent;
            this._trialModeDuration.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialModeDuration.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._trialModeDuration.ForeColor = System.Drawing.Color.White;
            this._trialModeDuration.Location = new System.Drawing.Point(17, 311);
            this._trialModeDuration.Name = "_trialModeDuration";
            this._trialModeDuration.Size = new System.Drawing.Size(456, 17);
            this._trialModeDuration.TabIndex = 0;
            this._trialModeDuration.Text = "UI_CUSTOM_TrialMode_NumberDaysValid";
            this._trialModeDuration.Url = null;
            this._trialModeDuration.UseMediumFont = true;
            // 
            // _internetButton
            // 
            this._internetButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._internetButton.Location = new System.Drawing.Point(16, 169);
            this._internetButton.Name = "_internetButton";
            this._internetButton.Size = new System.Drawing.Size(482, 36);
            this._internetButton.TabIndex = 0;
            this._internetButton.Text = "UI_CUSTOM_TrialMode_GetTrialOnline";
            this._internetButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._internetButton.UseVisualStyleBackColor = false;
            // 
            // _phoneButton
            // 
            this._phoneButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._phoneButton.Location = new System.Drawing.Point(16, 221);
            this._phoneButton.Name = "_phoneButton";
            this._phoneButton.Size = new System.Drawing.Size(482, 36);
            this._phoneButton.TabIndex = 1;
            this._phoneButton.Text = "UI_CUSTOM_TrialMode_GetTrialPhone";
            this._phoneButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._phoneButton.UseVisualStyleBackColor = false;
            // 
            // TrialModeStep
            // 
            this.Controls.Add(this._title);
            this.Controls.Add(this._description);
            this.Controls.Add(this._trialModeDuration);
            this.Controls.Add(this._internetButton);
            this.Controls.Add(this._phoneButton);
            this.Name = "TrialModeStep";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private ShadowLabel _title;
        private ShadowLabel _description;
        private SkinnedButton _internetButton;
        private SkinnedButton _phoneButton;
        private ShadowLabel _trialModeDuration;
    }
}
