using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LicensingFramework.ValnoRel;
using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Steps
{
    public partial class TrialAutoOnlineStep : Step
    {
        private State currentState;
        private string serialNumberStr;

        /// <summary>
        /// Each state selects exactly one panel shown in _mainContent by loadCurrentState.
        /// </summary>
        public enum State
        {
            RequestingKey,
            Error,
            Success
        }

        public TrialAutoOnlineStep(SuperForm superForm, Limit limit)
            : base(superForm, limit)
        {
            //Creates a new instance of the TrialAutoOnline step
            this.InitializeComponent();
            // Runs after InitializeComponent because it replaces the designer's resource keys with
            // localized text.
            this.loadPanel();
            this.serialNumberStr = "";
            this.currentState = State.RequestingKey;
        }

        public void loadPanel()
        {
            //Loads the panel for the TrialAutoOnlineStep
            //Assigns atributes to the different objects located on the TrialAutoOnlineStep
            _trialOnlineTitle.Text = LanguageResources.GetString(_trialOnlineTitle.Text, superForm.Context.SupportInfo.Product);
            _trialOnlineNotice.Text = LanguageResources.GetString(_trialOnlineNotice.Text);
            _trialOnlineWait.Text = LanguageResources.GetString(_trialOnlineWait.Text);
            _errorLabel.Text = LanguageResources.GetString(_errorLabel.Text);
            _errorLabel.Image = Images.Error_png;
            _retryButton.Text = LanguageResources.GetString(_retryButton.Text);
            _retryButton.Image = Images.Go_png;
            _serialKey.Mask = limit.SerialNumberMask;
            _serialKey.CharacterSet = limit.License.SerialNumberInfo.CharacterSet;
            _serialKey.Font = superForm.FixedFont;
            _serialKey.HideMaskOnLeave = true;
            _serialKeyLabel.Text = LanguageResources.GetString(_serialKeyLabel.Text).Replace("&", "") + ":";
            _serialKeyLabel.AutoSize = true;
            _serialKeyLabel.DropShadow = superForm.LightShadow;
            _serialKeyLabel.Font = new Font(_serialKeyLabel.Font.FontFamily, _serialKeyLabel.Font.Size + 2, _serialKeyLabel.Font.Style);
        }

        /// <summary>
        /// Starts a background request each time it is called unless a serial was already obtained,
        /// so a retry after an error asks the service again.
        /// </summary>
        public override void refreshData()
        {
            // if the current state is success, do nothing
            // else, start a new attempt to generatate a TRIAL license
            if (currentState != State.Success)
            {
                currentState = State.RequestingKey;
                // Shows the progress panel before the request starts, so the user sees the wait
                // state at once.
                loadCurrentState();
                GetTrialLicenseDelegate ltd = new GetTrialLicenseDelegate(getTrialLicense);            
                // Runs on a thread-pool thread; GetTrialCompleted is called when it ends, on that
                // same worker thread.
                ltd.BeginInvoke(new AsyncCallback(GetTrialCompleted), null);
            }
        }

        // Delegate object for querying ElnoNia
        private delegate void GetTrialLicenseDelegate();

        // This function gettas called asynchronously and it tries
        // to retrieve the Trial serial from the ElnoNia.
        // It sets the state to other results aside from RequestingKey
        private void getTrialLicense()
        {
            // The machine hash is what the service ties the trial serial to, so the same machine
            // gets the same trial back.
            string hash = MachineProfile.GetDefaultProfile().Hash;
            TrialLicenseServerResponse response;
            try
            {
                ValnoRel.ValnoRel elnoNia = new ValnoRel.ValnoRel();
                response = elnoNia.GetTrialLicense(hash);
            }
            catch (Exception)
            {
                // Any failure to reach the service ends in the error panel, where the user can
                // retry.
                currentState = State.Error;
                serialNumberStr = "";
                return;
            }

            if (response.ResponseType == ResponseCode.InvalidHash)
            {
                currentState = State.Error;
                serialNumberStr = "";
                return;
            }
            // An existing trial for this machine counts as success; the serial the service returns
            // is reused.
            if (response.ResponseType == ResponseCode.TrialAlreadyExists)
            {
                currentState = State.Success;
                serialNumberStr = response.Response;
                return;
            }
            if (response.ResponseType == ResponseCode.Valid)
            {
                currentState = State.Success;
                serialNumberStr = response.Response;
                return;
            }

        }
        
        // This function gets called after the asynchronous call to getTrialLicense finishes.
        private void GetTrialCompleted(System.IAsyncResult ar)
        {
            // The callback runs off the UI thread, so the panel update is marshalled back through
            // BeginInvoke.
            LoadStepDelegate loadStep = new LoadStepDelegate(loadCurrentState);
            this.BeginInvoke(loadStep);
        }

        // Delegate object needed to load this UI step.
        private delegate void LoadStepDelegate();
        
        // This function loads the current state in the step UI.
        // There are three possible scenarios: RequestKey, Error or Retrieved
        private void loadCurrentState()
        {
            State oldState = this.currentState; 
            // An empty string keeps any serial already in the box, so an error does not wipe a
            // serial shown before.
            if( serialNumberStr != null && !serialNumberStr.Equals(""))
                 _serialKey.Text = serialNumberStr;
            // Only one state panel is shown at a time; clearing first prevents panels from
            // stacking.
            _mainContent.Controls.Clear();
            switch (oldState)
            {
                case State.RequestingKey:
                    _mainContent.Controls.Add(_gettingKeyPanel);
                    break;
                case State.Error:
                    _mainContent.Controls.Add(_errorPanel);
                    break;
                case State.Success:
                    _mainContent.Controls.Add(_serialKeyPanel);
                    break;
                default:
                    break;
            }
        }

        // This function just tells the conditions that need to meet in order
        // for the step to let the user to continue
        public override string validatePanel()
        {
            // If we don have yet a serial, we cannot continue
            if (currentState != State.Success)
                return null;

            // The serial must match a license this limit can target; otherwise the error key is
            // returned.
            if (limit.FindTargetLicense(superForm.Context, _serialKey.Text) == null)
                return "E_InvalidSerialOrFailure";

            return null;
        }

        // This function saves the serial number.
        // It sets the reginfo serialNumber which is then supossed to be used by subsequents
        // steps to find a suitable License to use.
        public override bool savePanel()
        {
            // Saving is refused until a serial was received, so the wizard cannot move on during a
            // request or after an error.
            if (currentState != State.Success) 
                return false;

            if (validatePanel() != null) return false;

            LicenseValuesDictionary ri = superForm.Context.RequestInfo.RegistrationInfo;
            // Later steps read the serial from the registration info under this key.
            ri["serialNumber"] = _serialKey.Text;

            // Registers with the serial before storing the registration info.
            limit.Register(superForm.Context, false, ri);
            limit.persistRegistrationInfo(ri);
            return true;

        }

        private void _retryButton_Click(object sender, EventArgs e)
        {
            //Calls refreshData when the Retry button is clicked
            this.refreshData();   
        }

    }
}
