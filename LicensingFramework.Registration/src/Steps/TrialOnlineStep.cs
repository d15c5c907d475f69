/*
 * Requests a trial serial number from a web service on a background thread and shows a waiting,
 * error or success panel. refreshData shows the waiting panel and starts getTrialLicense through
 * an asynchronous delegate call. The worker writes the shared fields currentState and
 * serialNumberStr, then GetTrialCompleted posts loadCurrentState back to the control's thread.
 * That method swaps the single panel inside _mainContent. validatePanel and savePanel act only
 * once the state is Success, and the retry button reruns refreshData.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DeployLX.Licensing.v4;
using System.Threading;

namespace LicensingFramework.Registration.Steps
{
    public partial class TrialOnlineStep : Step
    {

		public enum State
		{
			RequestingKey,
			Error,
			Success
		}

		private delegate void GetTrialLicenseDelegate();
		private delegate void LoadStepDelegate();


		#region Constructors
		/// <summary>
		/// Holds the untranslated notice resource key, captured in loadPanel before the label text
		/// is replaced, so refreshData can format it again with the current email.
		/// </summary>
		private string trialNoticeTemplate = "";

		/*!
		@brief	[in,out] superForm	[in,out] If non-null, the super form. 
		@brief	[in,out] limit   	[in,out] If non-null, the limit. 
		*/
		public TrialOnlineStep (SuperForm superForm , Limit limit ):base(superForm , limit)
		{
			InitializeComponent();
			// Must follow InitializeComponent, because loadPanel reads the designer-set label
			// texts as resource keys and overwrites them with translated strings.
			loadPanel();
			serialNumberStr = "";
			this.currentState = State.RequestingKey;

		}




		/*!
		@brief	Loads a panel. 
		*/
		public void loadPanel()
		{
			trialNoticeTemplate = _trialOnlineNotice.Text;
			_trialOnlineTitle.Text = LanguageResources.GetString ( _trialOnlineTitle.Text, superForm.Context.SupportInfo.Product );
			_trialOnlineWait.Text = LanguageResources.GetString ( _trialOnlineWait.Text );

			_errorLabel.Text = LanguageResources.GetString ( _errorLabel.Text );
			this._errorLabel.Image = Images.Error_png;
			_retryButton.Text = LanguageResources.GetString ( _retryButton.Text );
			_retryButton.Image = Images.Go_png;
			this._serialKey.Mask = limit.SerialNumberMask;
            _serialKey.CharacterSet = limit.License.SerialNumberInfo.CharacterSet;
			this._serialKey.Font = superForm.FixedFont;
			this._serialKey.HideMaskOnLeave = true;
			// Strips the '&' access-key markers from the translated text and appends a colon.
			this._serialKeyLabel.Text = LanguageResources.GetString ( this._serialKeyLabel.Text ).Replace ( "&" , "" )+":";
			this._serialKeyLabel.AutoSize = true;
			this._serialKeyLabel.DropShadow = superForm.LightShadow;
			this._serialKeyLabel.Font = new System.Drawing.Font(_serialKeyLabel.Font.FontFamily, _serialKeyLabel.Font.Size + 2f, _serialKeyLabel.Font.Style);
			this._successLabel.Text = LanguageResources.GetString(_successLabel.Text);
		}




		#endregion Constructors

		#region Public Methods
		/*!
		@brief	Refresh data. 
		*/
		public override	void refreshData ()
		{
			LicenseValuesDictionary registrationInfo = superForm.Context.RequestInfo.RegistrationInfo;
			_trialOnlineNotice.Text = LanguageResources.GetString(trialNoticeTemplate, registrationInfo["Email"]);
			currentState = State.RequestingKey;
			loadCurrentState();
			GetTrialLicenseDelegate gt = new GetTrialLicenseDelegate(this.getTrialLicense);
			// Runs getTrialLicense on a thread-pool thread and calls GetTrialCompleted there when
			// it returns.
			gt.BeginInvoke(new AsyncCallback(GetTrialCompleted), null);
		}

		private void getTrialLicense()
		{
			LicenseValuesDictionary registrationInfo = superForm.Context.RequestInfo.RegistrationInfo;
			String machineHash = MachineProfile.GetDefaultProfile().Hash;
			LicensingFramework.ValnoRel.ValnoRel s;
			LicensingFramework.ValnoRel.TrialLicenseServerResponse response;
			// If this resource is empty or missing, the service proxy keeps its default Url.
			String lsUrl = LanguageResources.GetString("UI_CUSTOM_LicenseServer");

			try
			{
				s = new LicensingFramework.ValnoRel.ValnoRel();
				if (!String.IsNullOrEmpty(lsUrl))
				{
					s.Url=lsUrl;
				}

				response  = s.GetTrialLicenseToMail(machineHash, registrationInfo.ToXmlString(), System.Threading.Thread.CurrentThread.CurrentUICulture.ToString());

			} catch (Exception) {
				currentState = State.Error;
				serialNumberStr = "";
				return;
			}			

			// TrialAlreadyExists and Valid both lead to Success with the returned serial. Any
			// other response type leaves currentState at RequestingKey and serialNumberStr
			// unchanged, so the waiting panel stays.
			if (response.ResponseType == LicensingFramework.ValnoRel.ResponseCode.InvalidHash || response.ResponseType == LicensingFramework.ValnoRel.ResponseCode.MailError)
			{
				currentState = State.Error;
				serialNumberStr = "";
				return;
			} else if (response.ResponseType == LicensingFramework.ValnoRel.ResponseCode.TrialAlreadyExists) {
				currentState = State.Success;
				serialNumberStr = response.Response;
				return;
			} else if (response.ResponseType == LicensingFramework.ValnoRel.ResponseCode.Valid) {
				currentState = State.Success;
				serialNumberStr = response.Response;
				return;
			}

		}


		private void GetTrialCompleted (IAsyncResult ar)
		{
			LoadStepDelegate lstep = new LoadStepDelegate(this.loadCurrentState);
			// This callback runs on the worker thread, so the panel change is posted to the
			// control's UI thread.
			this.BeginInvoke(lstep);
		}

		private void loadCurrentState() {
			State newState = currentState;
			// An empty serial leaves the text box as it was, so a key shown by an earlier run
			// stays after an error.
			if (serialNumberStr != null && !serialNumberStr.Equals(""))
			{
				_serialKey.Text = serialNumberStr;
			}
			// Controls.Clear only detaches the panels. They stay referenced by fields and can be
			// added again on a later state change.
			this._mainContent.Controls.Clear();
			switch (newState) {
				case State.RequestingKey:
					this._mainContent.Controls.Add(_gettingKeyPanel);
					break;
				case State.Error:
					this._mainContent.Controls.Add(_errorPanel);
					break;
				case State.Success:
					this._mainContent.Controls.Add(_successPanel);
					break;
				default:
					break;

			}

		}




		/*!
		@brief	Validates the panel described by panel . 
		
		@return	null if it succeeds, else an error message to show. 
		*/
		public override	string validatePanel ()
		{
			// While no key has been obtained there is nothing to check, so no error is reported.
			if ( currentState != State.Success)
				return null;

			SecureLicense slic = limit.FindTargetLicense ( superForm.Context , _serialKey.Text );

			if ( slic == null )
			{
				// Returns a resource key rather than translated text when no license matches the
				// serial.
				return "E_InvalidSerialOrFailure" ;
			}
			return null;
			
		}




		/*!
		@brief	Saves the panel described by panel. 
		
		@return	true if it succeeds, false if it fails. 
		*/
		public override	bool savePanel ()
		{
			// Refuses to save until the request succeeded and the serial matches a license. It
			// then stores the serial under "serialNumber" before registering and persisting.
			if ( currentState != State.Success)
				return false;

			if ( validatePanel() != null )
				return false;

			LicenseValuesDictionary registrationInfo = superForm.Context.RequestInfo.RegistrationInfo;
			
			registrationInfo["serialNumber"] = _serialKey.Text;

			limit.Register ( superForm.Context , false , registrationInfo );
			limit.persistRegistrationInfo ( registrationInfo );
			return true;
		}



		#endregion Public Methods

		#region Protected Methods


		/// <summary>
		/// Restarts the whole request and shows the waiting panel again.
		/// </summary>
		private void _retryButton_Click ( object sender , EventArgs e )
		{
			this.refreshData();
		}

		#endregion Protected Methods


    }
}
