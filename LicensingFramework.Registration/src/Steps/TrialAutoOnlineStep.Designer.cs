using System;
using System.ComponentModel;
using System.Windows.Forms;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Steps
{
    public partial class TrialAutoOnlineStep
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DeployLX.Licensing.v4.ShadowLabel _trialOnlineTitle;
        private DeployLX.Licensing.v4.ShadowLabel _trialOnlineNotice;
        private DeployLX.Licensing.v4.BufferedPanel _mainContent;
        private DeployLX.Licensing.v4.SkinnedPanel _serialKeyPanel;
        private DeployLX.Licensing.v4.ShadowLabel _serialKeyLabel;
        private DeployLX.Licensing.v4.LicenseCodeTextBox _serialKey;
        private DeployLX.Licensing.v4.SkinnedPanel _gettingKeyPanel;
        private System.Windows.Forms.ProgressBar _progressBar;
        private DeployLX.Licensing.v4.ShadowLabel _trialOnlineWait;
        private DeployLX.Licensing.v4.ShadowLabel _errorLabel;
        private DeployLX.Licensing.v4.SkinnedButton _retryButton;
        private DeployLX.Licensing.v4.BufferedPanel _errorPanel;
        private DeployLX.Licensing.v4.SkinnedPanel _errorRetryPanel;
        

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrialAutoOnlineStep));
            this._trialOnlineTitle = new DeployLX.Licensing.v4.ShadowLabel();
            this._trialOnlineWait = new DeployLX.Licensing.v4.ShadowLabel();
            this._trialOnlineNotice = new DeployLX.Licensing.v4.ShadowLabel();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._mainContent = new DeployLX.Licensing.v4.BufferedPanel();
            this._errorPanel = new DeployLX.Licensing.v4.BufferedPanel();
            this._errorLabel = new DeployLX.Licensing.v4.ShadowLabel();
            this._errorRetryPanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._retryButton = new DeployLX.Licensing.v4.SkinnedButton();
            this._gettingKeyPanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._serialKeyPanel = new DeployLX.Licensing.v4.SkinnedPanel();
            this._serialKeyLabel = new DeployLX.Licensing.v4.ShadowLabel();
            this._serialKey = new DeployLX.Licensing.v4.LicenseCodeTextBox();
            this._mainContent.SuspendLayout();
            this._errorPanel.SuspendLayout();
            this._errorRetryPanel.SuspendLayout();
            this._gettingKeyPanel.SuspendLayout();
            this._serialKeyPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _trialOnlineTitle
            // 
            this._trialOnlineTitle.AutoSize = true;
            this._trialOnlineTitle.BackColor = System.Drawing.Color.Transparent;
            this._trialOnlineTitle.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialOnlineTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._trialOnlineTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._trialOnlineTitle.Location = new System.Drawing.Point(16, 16);
            this._trialOnlineTitle.Name = "_trialOnlineTitle";
            this._trialOnlineTitle.Size = new System.Drawing.Size(274, 24);
            this._trialOnlineTitle.TabIndex = 0;
            this._trialOnlineTitle.Text = "UI_CUSTOM_TrialOnline_Title";
            this._trialOnlineTitle.Url = null;
            this._trialOnlineTitle.UseMediumFont = false;
            // 
            // _trialOnlineWait
            // 
            this._trialOnlineWait.AutoSize = true;
            this._trialOnlineWait.BackColor = System.Drawing.Color.Transparent;
            this._trialOnlineWait.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialOnlineWait.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._trialOnlineWait.ForeColor = System.Drawing.Color.Black;
            this._trialOnlineWait.Location = new System.Drawing.Point(14, 25);
            this._trialOnlineWait.Name = "_trialOnlineWait";
            this._trialOnlineWait.Size = new System.Drawing.Size(155, 15);
            this._trialOnlineWait.TabIndex = 0;
            this._trialOnlineWait.Text = "UI_CUSTOM_TrialOnline_Wait";
            this._trialOnlineWait.Url = null;
            this._trialOnlineWait.UseMediumFont = false;
            // 
            // _trialOnlineNotice
            // 
            this._trialOnlineNotice.BackColor = System.Drawing.Color.Transparent;
            this._trialOnlineNotice.Cursor = System.Windows.Forms.Cursors.Default;
            this._trialOnlineNotice.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._trialOnlineNotice.ForeColor = System.Drawing.Color.White;
            this._trialOnlineNotice.Location = new System.Drawing.Point(17, 98);
            this._trialOnlineNotice.Name = "_trialOnlineNotice";
            this._trialOnlineNotice.Size = new System.Drawing.Size(482, 52);
            this._trialOnlineNotice.TabIndex = 13;
            this._trialOnlineNotice.Text = "UI_CUSTOM_TrialOnline_description";
            this._trialOnlineNotice.Url = null;
            this._trialOnlineNotice.UseMediumFont = true;
            // 
            // _progressBar
            // 

            this._progressBar.BackColor = System.Drawing.SystemColors.Window;
            this._progressBar.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this._progressBar.Location = new System.Drawing.Point(13, 43);
            this._progressBar.MarqueeAnimationSpeed = 50;
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(450, 23);
            this._progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._progressBar.TabIndex = 1;
            this._progressBar.Value = 20;
            // 
            // _mainContent
            // 
            this._mainContent.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._mainContent.Controls.Add(this._errorPanel);
            this._mainContent.Location = new System.Drawing.Point(20, 167);
            this._mainContent.Name = "_mainContent";
            this._mainContent.Size = new System.Drawing.Size(479, 230);
            this._mainContent.TabIndex = 14;
            // 
            // _errorPanel
            // 
            this._errorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._errorPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._errorPanel.Controls.Add(this._errorLabel);
            this._errorPanel.Controls.Add(this._errorRetryPanel);
            this._errorPanel.Location = new System.Drawing.Point(0, 0);
            this._errorPanel.Name = "_errorPanel";
            this._errorPanel.Size = new System.Drawing.Size(479, 301);
            this._errorPanel.TabIndex = 1;
            // 
            // _errorLabel
            // 
            this._errorLabel.BackColor = System.Drawing.Color.Transparent;
            this._errorLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this._errorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._errorLabel.ForeColor = System.Drawing.Color.White;
            this._errorLabel.Location = new System.Drawing.Point(27, 70);
            this._errorLabel.Name = "_errorLabel";
            this._errorLabel.Size = new System.Drawing.Size(430, 200);
            this._errorLabel.TabIndex = 2;
            this._errorLabel.Text = "UI_CUSTOM_TrialOnline_Error";
            this._errorLabel.Url = null;
            this._errorLabel.UseMediumFont = false;
            // 
            // _errorRetryPanel
            // 
            this._errorRetryPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._errorRetryPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._errorRetryPanel.Controls.Add(this._retryButton);
            this._errorRetryPanel.Location = new System.Drawing.Point(0, 0);
            this._errorRetryPanel.MaximumSize = new System.Drawing.Size(479, 70);
            this._errorRetryPanel.Name = "_errorRetryPanel";
            this._errorRetryPanel.Size = new System.Drawing.Size(479, 70);
            this._errorRetryPanel.TabIndex = 2;
            // 
            // _retryButton
            // 
            this._retryButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._retryButton.Location = new System.Drawing.Point(16, 14);
            this._retryButton.Name = "_retryButton";
            this._retryButton.Size = new System.Drawing.Size(445, 36);
            this._retryButton.TabIndex = 0;
            this._retryButton.Text = "UI_CUSTOM_TrialOnline_Retry";
            this._retryButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._retryButton.UseVisualStyleBackColor = false;
            this._retryButton.Click += new System.EventHandler(this._retryButton_Click);
            // 
            // _gettingKeyPanel
            // 
            this._gettingKeyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._gettingKeyPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._gettingKeyPanel.Controls.Add(this._trialOnlineWait);
            this._gettingKeyPanel.Controls.Add(this._progressBar);
            this._gettingKeyPanel.Location = new System.Drawing.Point(0, 0);
            this._gettingKeyPanel.Name = "_gettingKeyPanel";
            this._gettingKeyPanel.Size = new System.Drawing.Size(479, 100);
            this._gettingKeyPanel.TabIndex = 2;
            // 
            // _serialKeyPanel
            // 
            this._serialKeyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._serialKeyPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._serialKeyPanel.Controls.Add(this._serialKeyLabel);
            this._serialKeyPanel.Controls.Add(this._serialKey);
            this._serialKeyPanel.Location = new System.Drawing.Point(0, 0);
            this._serialKeyPanel.Name = "_serialKeyPanel";
            this._serialKeyPanel.Size = new System.Drawing.Size(479, 100);
            this._serialKeyPanel.TabIndex = 1;
            // 
            // _serialKeyLabel
            // 
            this._serialKeyLabel.AutoSize = true;
            this._serialKeyLabel.BackColor = System.Drawing.Color.Transparent;
            this._serialKeyLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this._serialKeyLabel.Location = new System.Drawing.Point(15, 26);
            this._serialKeyLabel.Name = "_serialKeyLabel";
            this._serialKeyLabel.Size = new System.Drawing.Size(87, 15);
            this._serialKeyLabel.TabIndex = 0;
            this._serialKeyLabel.Text = "UI_SerialNumber";
            this._serialKeyLabel.Url = null;
            this._serialKeyLabel.UseMediumFont = false;
            // 
            // _serialKey
            // 
            this._serialKey.BackFadeColor = System.Drawing.Color.Empty;
            this._serialKey.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._serialKey.CharacterSet = null;
            this._serialKey.Location = new System.Drawing.Point(12, 46);
            this._serialKey.Mask = null;
            this._serialKey.MaskColor = System.Drawing.Color.Empty;
            this._serialKey.Name = "_serialKey";
            this._serialKey.PasswordChar = '\0';
            this._serialKey.Prompt = null;
            this._serialKey.PromptColor = System.Drawing.Color.Empty;
            this._serialKey.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._serialKey.ReadOnly = true;
            this._serialKey.SelectedText = "";
            this._serialKey.SelectionLength = 0;
            this._serialKey.SelectionStart = 0;
            this._serialKey.Size = new System.Drawing.Size(453, 20);
            this._serialKey.TabIndex = 0;
            // 
            // TrialOnlineStep
            // 
            this.Controls.Add(this._trialOnlineTitle);
            this.Controls.Add(this._trialOnlineNotice);
            this.Controls.Add(this._mainContent);
            this.Name = "TrialOnlineStep";
            this._mainContent.ResumeLayout(false);
            this._errorPanel.ResumeLayout(false);
            this._errorRetryPanel.ResumeLayout(false);
            this._gettingKeyPanel.ResumeLayout(false);
            this._gettingKeyPanel.PerformLayout();
            this._serialKeyPanel.ResumeLayout(false);
            this._serialKeyPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
