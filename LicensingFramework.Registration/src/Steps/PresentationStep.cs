/*
 * Shows a product introduction page: after the designer layout is built, the title takes the
 * product name, and the description and logo path are resolved through LanguageResources, using
 * the designer's Text and Tag values as resource keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Steps
{
    public class PresentationStep : Step
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private DeployLX.Licensing.v4.ShadowLabel titleLabel;
        private DeployLX.Licensing.v4.ShadowLabel textLabel;

        public PresentationStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            this.InitializeComponent();
            titleLabel.Text = superForm.Context.SupportInfo.Product;
            // Must follow InitializeComponent, which puts the resource key into Text.
            textLabel.Text = LanguageResources.GetString(textLabel.Text);

            try
            {
                // A missing resource or unreadable image file is ignored here, so the logo is left
                // empty.
                logoPictureBox.Image = new Bitmap(LanguageResources.GetString((string)logoPictureBox.Tag));
            }
            catch (Exception)
            {

            }
        }
        public override bool savePanel()
        {
 	        // Nothing on this page is saved, so leaving this step always succeeds.
 	        return true;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresentationStep));
            this.titleLabel = new DeployLX.Licensing.v4.ShadowLabel();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.textLabel = new DeployLX.Licensing.v4.ShadowLabel();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.BackColor = System.Drawing.Color.Transparent;
            this.titleLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.titleLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.titleLabel.Location = new System.Drawing.Point(4, 15);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(257, 24);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "UI_CUSTOM_PSTEP_TITLE";
            this.titleLabel.Url = null;
            this.titleLabel.UseMediumFont = false;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.ErrorImage = null;
            this.logoPictureBox.InitialImage = null;
            this.logoPictureBox.Location = new System.Drawing.Point(174, 212);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(337, 206);
            this.logoPictureBox.TabIndex = 1;
            this.logoPictureBox.TabStop = false;
            this.logoPictureBox.Tag = "UI_CUSTOM_PSTEP_LOGO_PATH";
            // 
            // textLabel
            // 
            this.textLabel.AutoSize = true;
            this.textLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.textLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textLabel.ForeColor = System.Drawing.Color.White;
            this.textLabel.Location = new System.Drawing.Point(7, 55);
            this.textLabel.MaximumSize = new System.Drawing.Size(300, 0);
            this.textLabel.MinimumSize = new System.Drawing.Size(300, 0);
            this.textLabel.Name = "textLabel";
            this.textLabel.Size = new System.Drawing.Size(209, 18);
            this.textLabel.TabIndex = 2;
            this.textLabel.Text = "UI_CUSTOM_PSTEP_DSCRPTN";
            this.textLabel.Url = null;
            this.textLabel.UseMediumFont = false;
            // 
            // PresentationStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textLabel);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.titleLabel);
            this.Name = "PresentationStep";
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
