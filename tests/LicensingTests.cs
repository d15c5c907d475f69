/*
 * Drives the registration wizard's WinForms UI inside a licensing form, and checks the program's
 * licence helper. Each wizard test opens the form on its own STA thread. It then finds controls by
 * name, clicks buttons, and reads the current Step from the body of the form's SplitPanel. Message
 * boxes are not shown; their resolved texts are recorded in order so tests can assert on them. One
 * test runs an HttpListener on the licence server prefix that answers every request with a SOAP
 * fault. It then checks both the error page the wizard shows and the request it sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeployLX.Licensing.v4;
using LicensingFramework.Registration.CustomTypesForm;
using LicensingFramework.Registration.Limits;
using LicensingFramework.Registration.Steps;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The registration wizard (LicensingFramework.Registration) shown in the licensing form as the licensing library
    /// does, and the program's licence helper (LanvoLor.GUI). Run under Xvfb.
    /// </summary>
    public class LicensingTests
    {
        // The licence server address of LicensingFramework.Registration's settings (this machine).
        private const string LicenseServerPrefix = "http://127.0.0.1:18631/";

        /// <summary>Licensing form that keeps the messages it is asked to show instead of opening a modal box.</summary>
        private class RecordingForm : SuperForm
        {
            /// <summary>
            /// Texts in the order the wizard asked to show them, already looked up through
            /// StaticResourcesText.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public RecordingForm(SecureLicenseContext context)
                : base(context)
            {
            }

            /// <summary>
            /// Returns OK at once instead of opening a modal box, so no message loop waits for a
            /// user and the test can go on.
            /// </summary>
            public override DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Messages.Add(StaticResourcesText(text));
                return DialogResult.OK;
            }
        }

        private static string StaticResourcesText(string text)
        {
            // The message is looked up in the DeployLX.Licensing.v4 static resources, so
            // assertions compare the displayed text rather than the key.
            return new StaticResources("DeployLX.Licensing.v4").GetString(text, true);
        }

        /// <summary>
        /// WinForms controls need an STA thread. An exception inside the action is caught and
        /// rethrown on the caller's thread, so a failed assertion fails the test rather than going
        /// unhandled on another thread.
        /// </summary>
        private static void RunOnUiThread(Action action)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the action ends, including disposing of the form, before the failure is
            // checked.
            thread.Join();
            if (failure != null)
                throw new Exception("UI thread failed", failure);
        }

        private static RecordingForm OpenWizard()
        {
            // The registration limit requires Name and Email; Email is a custom field whose
            // control is created from EmailTextBox's assembly-qualified type name.
            DRADETRORegistrationLimit limit = new DRADETRORegistrationLimit();
            limit.License = new SecureLicense();
            limit.RequiredFields.Add("Name");
            limit.RequiredFields.Add("Email");
            CustomRegistrationField email = new CustomRegistrationField("Email", "Email", CustomFieldType.Custom);
            email.CustomTypeName = typeof(EmailTextBox).AssemblyQualifiedName;
            limit.CustomFields.Add(email);

            SecureLicenseContext context = new SecureLicenseContext();
            context.SupportInfo.Product = "LanvoLor";
            RecordingForm form = new RecordingForm(context);
            // The first panel is shown, then the form is made visible, and DoEvents processes
            // pending messages before any control is looked up.
            form.ShowPanel(limit.GetPanel(null, context));
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static Control Find(Control root, string name)
        {
            // Searches all nested controls by Name and returns the first match; the assertion
            // names the missing control when none is found.
            Control[] found = root.Controls.Find(name, true);
            Assert.True(found.Length > 0, "no control " + name);
            return found[0];
        }

        private static Step CurrentStep(SuperForm form)
        {
            // The form's Panel must be a SplitPanel whose body holds the current step as its first
            // control; otherwise a cast throws.
            return (Step)((SplitPanel)form.Panel).BodyPanel.Controls[0];
        }

        private static void Click(Control root, string name)
        {
            ((Button)Find(root, name)).PerformClick();
            // Processes the messages the click queued, so the step change has happened before the
            // caller asserts.
            Application.DoEvents();
        }

        private static void FillPersonalInfo(SuperForm form, string name, string email)
        {
            // The name box is found as "name", while the email box is the custom field named
            // "Email".
            Find(form, "name").Text = name;
            Find(form, "Email").Text = email;
        }

        [Fact]
        public void Wizard_MovesBetweenStepsAndBack()
        {
            RunOnUiThread(() =>
            {
                using (RecordingForm form = OpenWizard())
                {
                    Assert.IsType<PersonalInfoStep>(CurrentStep(form));
                    FillPersonalInfo(form, "Ana Lima", "ana.lima@example.org");

                    // The path walked is: personal info, Get Trial to trial mode, phone to the
                    // phone step, then Back twice to the start, then Register to the serial number
                    // step.
                    Click(form, "UI_CUSTOM_GetTrial");
                    Assert.IsType<TrialModeStep>(CurrentStep(form));
                    Click(form, "_phoneButton");
                    Assert.IsType<TrialPhoneStep>(CurrentStep(form));
                    // The name entered on the first step still reads back after two step changes.
                    Assert.Equal("Ana Lima", Find(form, "name").Text);
                    Click(form, "UI_CUSTOM_Back");
                    Assert.IsType<TrialModeStep>(CurrentStep(form));
                    Click(form, "UI_CUSTOM_Back");
                    Assert.IsType<PersonalInfoStep>(CurrentStep(form));

                    Click(form, "UI_CUSTOM_Register");
                    Assert.IsType<SerialNumberStep>(CurrentStep(form));
                    // No message box was requested anywhere along that path.
                    Assert.Empty(form.Messages);
                }
            });
        }

        [Fact]
        public void PersonalInfo_RefusesEmptyName()
        {
            RunOnUiThread(() =>
            {
                using (RecordingForm form = OpenWizard())
                {
                    // A name of only spaces counts as empty: the wizard stays on the first step
                    // with exactly one message.
                    FillPersonalInfo(form, "  ", "ana.lima@example.org");
                    Click(form, "UI_CUSTOM_GetTrial");
                    Assert.IsType<PersonalInfoStep>(CurrentStep(form));
                    Assert.Equal(new[] { "Name is required." }, form.Messages);
                }
            });
        }

        [Fact]
        public void PersonalInfo_RefusesMalformedEmail()
        {
            RunOnUiThread(() =>
            {
                using (RecordingForm form = OpenWizard())
                {
                    // An address without a dot in its domain is refused with one message, and the
                    // wizard stays on the first step.
                    FillPersonalInfo(form, "Ana Lima", "ana.lima@example");
                    Click(form, "UI_CUSTOM_GetTrial");
                    Assert.IsType<PersonalInfoStep>(CurrentStep(form));
                    Assert.Equal(new[] { "Please enter a valid e-mail address." }, form.Messages);
                }
            });
        }

        [Fact]
        public void SerialNumber_IsRefused()
        {
            RunOnUiThread(() =>
            {
                using (RecordingForm form = OpenWizard())
                {
                    FillPersonalInfo(form, "Ana Lima", "ana.lima@example.org");
                    Click(form, "UI_CUSTOM_Register");
                    // A made-up serial number: the second Register click submits it, and the
                    // wizard must stay on this step without setting DialogResult to OK.
                    Find(form, "serialNumber").Text = "ABCDE-12345";
                    Click(form, "UI_CUSTOM_Register");
                    Assert.IsType<SerialNumberStep>(CurrentStep(form));
                    Assert.Equal(new[] { "The serial number is not valid, or the registration failed." }, form.Messages);
                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                }
            });
        }

        [Fact]
        public void TrialRequest_RefusedByServer_ShowsErrorPage()
        {
            // Written by the server thread under a lock; read once the listener has stopped.
            List<string> requests = new List<string>();
            using (HttpListener server = new HttpListener())
            {
                // Licence server stand-in: it refuses every request with a SOAP fault.
                server.Prefixes.Add(LicenseServerPrefix);
                // Started before the wizard opens, so the wizard's request finds the listener.
                server.Start();
                Thread serverThread = new Thread(() =>
                {
                    try
                    {
                        // GetContext blocks until a request arrives; stopping the listener makes
                        // it throw one of the exceptions caught below, which ends the thread
                        // quietly.
                        while (server.IsListening)
                        {
                            HttpListenerContext request = server.GetContext();
                            // Records the SOAPAction header and the request body for the asserts
                            // at the end.
                            using (StreamReader reader = new StreamReader(request.Request.InputStream))
                                lock (requests)
                                    requests.Add(request.Request.Headers["SOAPAction"] + " " + reader.ReadToEnd());
                            byte[] fault = Encoding.UTF8.GetBytes(
                                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
                                + "<faultcode>soap:Server</faultcode><faultstring>Request refused.</faultstring></soap:Fault></soap:Body></soap:Envelope>");
                            // Every answer is a SOAP 1.1 fault with status 500.
                            request.Response.StatusCode = 500;
                            request.Response.ContentType = "text/xml; charset=utf-8";
                            request.Response.OutputStream.Write(fault, 0, fault.Length);
                            request.Response.Close();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                });
                // A background thread cannot keep the process alive if GetContext is still
                // blocked.
                serverThread.IsBackground = true;
                serverThread.Start();

                RunOnUiThread(() =>
                {
                    using (RecordingForm form = OpenWizard())
                    {
                        FillPersonalInfo(form, "Ana Lima", "ana.lima@example.org");
                        Click(form, "UI_CUSTOM_GetTrial");
                        Click(form, "_internetButton");
                        Step step = CurrentStep(form);
                        Assert.IsType<TrialOnlineStep>(step);

                        // The step shows one page in _mainContent: waiting, error or success.
                        Control mainContent = Find(step, "_mainContent");
                        // Waits at most 30 seconds while the waiting page is shown, processing
                        // messages every 50 ms so the step can switch pages; on timeout the next
                        // assertion fails.
                        DateTime until = DateTime.Now.AddSeconds(30);
                        // The page on show is the first child of _mainContent.
                        while (mainContent.Controls[0].Name == "_gettingKeyPanel" && DateTime.Now < until)
                        {
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                        Assert.Equal("_errorPanel", mainContent.Controls[0].Name);

                        // No serial number came, so Register keeps the wizard on this step.
                        Click(form, "UI_CUSTOM_Register");
                        Assert.Same(step, CurrentStep(form));
                    }
                });
                // Ends the server loop before the recorded requests are checked.
                server.Stop();
            }
            // Exactly one request reached the server: the trial-by-mail call, carrying the default
            // machine profile's hash and the entered e-mail address.
            Assert.Single(requests);
            Assert.Contains("GetTrialLicenseToMail", requests[0]);
            Assert.Contains(MachineProfile.GetDefaultProfile().Hash, requests[0]);
            Assert.Contains("ana.lima@example.org", requests[0]);
        }

        [Fact]
        public void LicenseHelper_WithoutLicence_ReportsNotLicensed()
        {
            LanvoLor.GUI.LicenseHelper helper = LanvoLor.GUI.LicenseHelper.Helper;

            // With no licence installed, the helper reports that none is required, type None, a
            // null serial number and empty remaining days.
            Assert.False(helper.Required(true));
            Assert.Equal(LanvoLor.GUI.LicenseHelper.LicenseType.None, helper.Type);
            Assert.Null(helper.SerialNumber);
            Assert.Equal(String.Empty, helper.RemainingDays);
            // This LicenseHelper is the one resolved through this file's namespaces, not
            // LanvoLor.GUI's; decrypting the add-in config file must give an empty string.
            Assert.Equal(String.Empty, LicenseHelper.Encrypter.DecryptFile("addInConfig.glcf"));
        }
    }
}
