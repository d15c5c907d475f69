using System;
using System.Collections.Generic;
using System.Text;

namespace LicensingFramework.Registration.CustomTypesForm
{

	/*!
	@brief	Email text box. 
	*/
	public class EmailTextBox : System.Windows.Forms.TextBox, DeployLX.Licensing.v4.ICustomFormControl, IOPTCustomControl
	{
		#region Constructors
		private string errorMsg;

		public string ErrorMsg
		{
			get
			{
				return this.errorMsg;
			}
			set
			{
				this.errorMsg = value;
			}
		}

		private string invalidEmail = "UI_CUSTOM_InvalidEmailError";
		/*!
		@brief	constructor. 
		*/
		public EmailTextBox ()
        {


        }

		#endregion Constructors

		#region Public Methods
		/*!
		@brief	Initialises the fields of the form with the contents of values, according to the 
				field prefix .
		
		@param	prefix	Field prefix. 
		@param	values	Values to initialise the controls with. 
		*/
		public	void	InitializeFields ( String prefix , DeployLX.Licensing.v4.LicenseValuesDictionary values )
		{
			this.Font = new System.Drawing.Font(Font.FontFamily, Font.Size + 1f, Font.Style);
			this.Text = values[prefix];
		}




		/*!
		@brief	Adds the values that are in the given control to the values dictionary, with the 
				prefix given in prefix .
		
		@param	prefix			Field prefix. 
		@param	values			Dictionary of values. 
		*/
		public	void	AddValues ( String prefix , DeployLX.Licensing.v4.LicenseValuesDictionary values )
		{
            values[prefix] = this.Text;
		}




		/*!
		@brief	Validates the field. The field prefix is given in prefix . If the error message has 
				to be something else other than the standard message, the implementation of this 
				method has to set ErrorMessage.
		
		@param	field	Field prefix. 
		
		@return	true if it succeeds, false if it fails. 
		*/
		public	bool	ValidateField ( String field )
		{
			// Null, empty and whitespace-only input fail with the same message as a malformed
			// address.
			if (this.Text == null || this.Text.Trim().Equals(""))
			{
				this.errorMsg = LanguageResources.GetString(invalidEmail);
				return false;
			}

			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$");

			if (!r.IsMatch(this.Text))
			{
				this.errorMsg = LanguageResources.GetString(invalidEmail);
				return false;
			}

			// Clears the message left by an earlier failed check.
			this.errorMsg = null;
			return true;
		}



		#endregion Public Methods

	}
}
