using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZENRITIX.LicenseServer.Data;

namespace Floormap3D.Tests
{
    /// <summary>
    /// The start of Floormap3D up to its licence check, driven as an operator would: the splash,
    /// the licence key form (a key of the wrong form is refused there, a well-formed one is sent to
    /// the licence server, which cannot be reached here), the missing-licence messages and the exit.
    /// </summary>
    public class StartPathTests
    {
        private const string RegistryBase = @"Software\Milabex (UK) Ltd\FM3Di";

        private readonly List<string> seen = new List<string>();
        private readonly List<string> messages = new List<string>();
        private bool wrongKeyRefused, goodKeyAccepted;

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>One timer tick: answers whichever dialog is open, as the operator would.</summary>
        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
            {
                string name = form.GetType().Name;
                if (seen.LastOrDefault() != name) seen.Add(name);

                if (name == "FrmLicenseKey")
                {
                    var text = Field<TextBox>(form, "txtBxActivationKey");
                    var ok = Field<Button>(form, "BtnOK");
                    MethodInfo check = form.GetType().GetMethod("CheckActivationKey", BindingFlags.Instance | BindingFlags.NonPublic);
                    text.Text = "not-a-key";
                    check.Invoke(form, null);
                    wrongKeyRefused = !ok.Enabled;
                    text.Text = "0123-4567-89AB-CDEF-0123";
                    check.Invoke(form, null);
                    goodKeyAccepted = ok.Enabled;
                    ok.PerformClick();
                }
                else if (name == "FrmMessageBox")
                {
                    messages.Add(Field<Control>(form, "LblText").Text);
                    form.DialogResult = DialogResult.OK;
                }
                else if (name != "FrmSplashScreen" && name != "MainForm")
                {
                    // the licence file dialog: no file is chosen
                    form.DialogResult = DialogResult.Cancel;
                    form.Close();
                }
            }
        }

        /// <summary>Starts the program with the registry's data folder set to dataLocation, until it exits.</summary>
        private void Start(string dataLocation)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryBase);
            object oldLocation = key.GetValue("DataLocation");
            key.SetValue("DataLocation", dataLocation);
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var timer = new System.Windows.Forms.Timer { Interval = 300 };
                    timer.Tick += (s, e) => Answer();
                    timer.Start();
                    Application.Run(new MainForm());
                    timer.Stop();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            bool ended = thread.Join(TimeSpan.FromMinutes(3));

            if (oldLocation == null) key.DeleteValue("DataLocation", false);
            else key.SetValue("DataLocation", oldLocation);
            key.Dispose();

            Assert.True(ended, "the start did not end: " + string.Join(", ", seen));
            Assert.Null(failure);
        }

        [Fact]
        public void StartEndsAtTheLicenceRefusal()
        {
            string data = Path.Combine(Path.GetTempPath(), "fm3d-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Inspections"));
            Directory.CreateDirectory(Path.Combine(data, "ConfigurationFiles"));
            try
            {
                Start(data);
            }
            finally
            {
                Directory.Delete(data, true);
            }

            Assert.Equal(new[] { "FrmSplashScreen", "FrmLicenseKey" }, seen.Take(2));
            Assert.True(wrongKeyRefused);
            Assert.True(goodKeyAccepted);
            Assert.Equal("No valid licence found", messages.Last());
            Assert.False(LicensingClient.FoundValidLicense);
        }

        [Fact]
        public void MissingDataFolderEndsBeforeTheLicenceCheck()
        {
            Start(Path.Combine(Path.GetTempPath(), "fm3d-missing-" + Guid.NewGuid().ToString("N")));

            Assert.StartsWith("Folder missing!", Assert.Single(messages));
            Assert.DoesNotContain("FrmLicenseKey", seen);
        }
    }
}
