/*
 * A wizard panel that shows one registration step at a time in its body area and wires the bottom
 * buttons for that step. On initialization it restores saved values, creates the step manager and
 * opens the personal info step. From there, buttons lead to serial number entry or trial mode, and
 * trial mode leads to the phone or online trial step. Moving forward validates and saves the
 * current step first; going back does neither. The register buttons end the form with a success
 * result once the current step validates and saves.
 */
using System;
using DeployLX.Licensing.v4;
using System.Windows.Forms;
using LicensingFramework.Registration.Helpers;
using LicensingFramework.Registration.Limits;
using LicensingFramework.Registration.Steps;

namespace LicensingFramework.Registration {
    public class RegistrationPanel : SplitPanel {

        /// <summary>
        /// Holds the step instances. Its CurrentStep is what every button handler acts on, so each
        /// navigation goes through getStep.
        /// </summary>
        private StepManager stepManager;
        private RegistrationInfoChecker regInfoChecker;
        private System.ComponentModel.IContainer components;

        public RegistrationPanel(Limit limit) : base (limit) {
            Check.NotNull(limit, "limit");
            InitializeComponent();
        }

        /// <summary>
        /// load data that have been already persisted previously
        /// </summary>
        private void loadSavedData() {
            // Fills the request's own dictionary in place, so steps created afterwards start from
            // the saved values.
            LicenseValuesDictionary regInfo = this.SuperForm.Context.RequestInfo.RegistrationInfo;
            ((DRADETRORegistrationLimit)Limit).getRegistrationInfo(regInfo);
        }

        protected override void LoadPanel(SecureLicenseContext context) {
            RegistrationLimit limit = (RegistrationLimit) Limit;

            // The base loads first. The logo is replaced only when the limit names a logo
            // resource.
            base.LoadPanel(context);
            if (limit.LogoResource != null)
                Logo = Toolbox.GetImage(limit.LogoResource, context);
        }

        protected override void InitializePanel() {
            regInfoChecker = new RegistrationInfoChecker(this.SuperForm.Context.RequestInfo.RegistrationInfo);
            // Runs before the steps are created and before the first step's refreshData, so the
            // first screen shows the restored values.
            loadSavedData();
            stepManager = new StepManager(SuperForm, Limit);
            // getStep also makes this the current step, which loadStepButtons depends on.
            Step step = stepManager.getStep(StepManager.Type.PersonalInfoStep);
            loadStep(step);
        }

        private void loadStep(Step step) {
            this.BodyPanel.SuspendLayout();
            // Clearing first leaves exactly one step in the body. Layout is suspended so the swap
            // lays out in one pass.
            this.BodyPanel.Controls.Clear();
            BodyPanel.Controls.Add(step);
            this.BodyPanel.ResumeLayout(false);
            // Data is refreshed after the step is added. Buttons are rebuilt from CurrentStep, so
            // getStep must already have been called for this step.
            step.refreshData();
            loadStepButtons();
        }

        private void loadStepButtons() {
            Step step = stepManager.CurrentStep;
            // Removing the old buttons keeps handlers from the previous step from firing.
            ClearBottomControls();
            if (step is PresentationStep) {
                Button okButton = AddBottomButton("UI_CUSTOM_Ok");
                okButton.Click += new EventHandler(presentationStep_ok_click);
            } else if (step is PersonalInfoStep) {
                Button registerButton = AddBottomButton("UI_CUSTOM_Register");
                registerButton.Click += new EventHandler(personalInfoStep_register_click);
                Button getTrialButton = AddBottomButton("UI_CUSTOM_GetTrial");
                getTrialButton.Click += new EventHandler(personalInfoStep_getTrial_click);
            } else if(step is SerialNumberStep) {
                Button registerButton = AddBottomButton("UI_CUSTOM_Register");
                registerButton.Click += new EventHandler(register_click);
                Button backButton = AddBottomButton("UI_CUSTOM_Back");
                backButton.Click += new EventHandler(back_click);
            } else if (step is TrialModeStep) {
                ((TrialModeStep)step).OnlineClickHandler = new EventHandler(trialModeStep_online_click);
                ((TrialModeStep)step).PhoneClickHandler = new EventHandler(trialModeStep_phone_click);
                Button backButton = AddBottomButton("UI_CUSTOM_Back");
                backButton.Click += new EventHandler(back_click);
            } else if (step is TrialPhoneStep) {
                Button registerButton = AddBottomButton("UI_CUSTOM_Register");
                registerButton.Click += new EventHandler(register_click);
                Button backButton = AddBottomButton("UI_CUSTOM_Back");
                backButton.Click += new EventHandler(back_click);
            } else if (step is TrialOnlineStep) {
                Button registerButton = AddBottomButton("UI_CUSTOM_Register");
                registerButton.Click += new EventHandler(register_click);
                Button backButton = AddBottomButton("UI_CUSTOM_Back");
                backButton.Click += new EventHandler(back_click);
            }
        }

        private bool validStepForwardChange() {
            Step step = stepManager.CurrentStep;
            // A non-null string means validation failed. It is shown in an error box and the step
            // is not saved.
            string errorMsg = step.validatePanel();
            if (errorMsg != null) {
                ShowMessageBox(errorMsg, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Once validation passes, moving on also needs the save to succeed.
            return step.savePanel();
        }

        private bool moveToStep(StepManager.Type stepType) {
            if (!validStepForwardChange())
                return false;
            // The current step changes only after the check passes, so a failed check keeps the
            // user on the same screen.
            Step nextStep = stepManager.getStep(stepType);
            loadStep(nextStep);
            return true;
        }

        private void back_click(object sender, EventArgs e) {
            Step currentStep = stepManager.CurrentStep;
            Step prevStep = null;
            // Back goes one level up: serial number and trial mode return to personal info, and
            // the online and phone trials return to trial mode. The step being left is neither
            // validated nor saved.
            if (currentStep is SerialNumberStep || currentStep is TrialModeStep) {
                prevStep = stepManager.getStep(StepManager.Type.PersonalInfoStep);
            } else if(currentStep is TrialOnlineStep || currentStep is TrialPhoneStep) {
                prevStep = stepManager.getStep(StepManager.Type.TrialModeStep);
            }
            loadStep(prevStep);
        }

        private void presentationStep_ok_click(object sender, EventArgs e) {
            moveToStep(StepManager.Type.PersonalInfoStep);
        }

        /// <summary>
        /// Each forward handler only names its target step. moveToStep does the checks and ignores
        /// a failed result, leaving the current screen in place.
        /// </summary>
        private void personalInfoStep_getTrial_click(object sender, EventArgs e) {
            moveToStep(StepManager.Type.TrialModeStep);
        }

        private void personalInfoStep_register_click(object sender, EventArgs e) {
            moveToStep(StepManager.Type.SerialNumberStep);
        }

        private void trialModeStep_phone_click(object sender, EventArgs e) {
            moveToStep(StepManager.Type.TrialPhoneStep);
        }

        private void trialModeStep_online_click(object sender, EventArgs e) {
            moveToStep(StepManager.Type.TrialOnlineStep);
        }

        private void register_click(object sender, EventArgs e) {
            Step processingStep = stepManager.CurrentStep;
            processingStep.validatePanel();
            if (!validStepForwardChange())
                return;
            if (processingStep.savePanel()) {
                // Success is handed back to the form only after the current step has validated and
                // saved.
                Return(FormResult.Success);
                return;
            }
        }

        protected override void Dispose(bool disposing) {
            // components is disposed only on an explicit dispose and only when it exists. Base
            // disposal runs in every case.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // SidePanel
            // 
            this.SidePanel.Location = new System.Drawing.Point(0, 0);
            this.SidePanel.Size = new System.Drawing.Size(170, 421);
            // 
            // BodyPanel
            // 
            this.BodyPanel.Location = new System.Drawing.Point(170, 0);
            this.BodyPanel.Size = new System.Drawing.Size(514, 421);
            // 
            // Registration
            // 
            this.Name = "RegistrationForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
