// Example: creates the program's registration limit, asks it for its panel and shows that
// panel in the licensing form, as the licensing library does when no licence is found.
// The licence server address (a setting of LicensingFramework.Registration) points at this machine, so a trial
// request ends on the wizard's error page.
using System;
using System.Windows.Forms;
using DeployLX.Licensing.v4;
using LicensingFramework.Registration.CustomTypesForm;
using LicensingFramework.Registration.Limits;

namespace RegistrationWizard
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            DRADETRORegistrationLimit limit = new DRADETRORegistrationLimit();
            limit.License = new SecureLicense();
            limit.RequiredFields.Add("Name");
            limit.RequiredFields.Add("Email");
            CustomRegistrationField email = new CustomRegistrationField("Email", "Email", CustomFieldType.Custom);
            email.CustomTypeName = typeof(EmailTextBox).AssemblyQualifiedName;
            limit.CustomFields.Add(email);

            SecureLicenseContext context = new SecureLicenseContext();
            context.SupportInfo.Product = "LanvoLor";

            SuperForm form = new SuperForm(context);
            form.ShowPanel(limit.GetPanel(null, context));
            Application.Run(form);
            Console.WriteLine("Registration result: " + form.Result);
        }
    }
}
