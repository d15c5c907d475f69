/*
 * Base user control for the registration wizard pages. It holds the hosting SuperForm and the
 * registration limit for subclasses, and supplies default validatePanel, savePanel and refreshData
 * methods that report no error, succeed and do nothing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DeployLX.Licensing.v4;
using LicensingFramework.Registration.Limits;

namespace LicensingFramework.Registration.Steps
{
    public class Step : UserControl, IStep
    {
        
        #region Variables
        protected SuperForm superForm;
        protected DRADETRORegistrationLimit limit;
        #endregion

        private IContainer components = null;

        /// <summary>
        /// Leaves superForm and limit null, so any override that uses them needs the two-argument
        /// constructor.
        /// </summary>
        public Step()
        {
            InitializeComponent();
        }

        public Step(SuperForm superForm, Limit limit)
        {
            this.superForm = superForm;
            // Direct cast: passing a limit that is not an DRADETRORegistrationLimit throws
            // InvalidCastException here.
            this.limit = (DRADETRORegistrationLimit)limit;

            InitializeComponent();
        }

        /// <summary>
        /// Null means the page has no error; subclasses return an error string instead, as
        /// TrialPhoneStep does.
        /// </summary>
        public virtual string validatePanel()
        {
            return null;
        }
        /// <summary>
        /// The default reports success without saving anything; subclasses that store data override
        /// this.
        /// </summary>
        public virtual bool savePanel()
        {
            return true;
        }
        public virtual void refreshData()
        {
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
            this.SuspendLayout();
            // 
            // Step
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "Step";
            this.Size = new System.Drawing.Size(514, 421);
            this.ResumeLayout(false);
        }

    }

}
