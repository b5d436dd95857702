/*
 * Drives the license dialog, where the user enters a license key and contact email or imports a
 * license XML file. Each change to the key or email is validated, and Register is enabled only
 * when both pass. Registering and releasing call the static LicensingClient on a background task,
 * write or delete the license file at the IFileManagerService path, store the key in the global
 * "License Key" setting and publish a LicenseChangeEvent. The display properties at the end are
 * computed from LicensingClient state, so NotifyLicenseChanged is called after each license load
 * or removal to refresh the bound view. Closing without a valid license shuts the application
 * down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Commands;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.LicenseServer.Data;
using Milabex.Text;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
namespace ZENRITIX.CoreModules.ViewModels
{
    public class LicenseManagerDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Starts disabled. Only ValidateInput turns it on, once both the email and the key pass
        /// their checks.
        /// </summary>
        private bool registerEnabled = false;

        public bool RegisterEnabled
        {
            get { return registerEnabled; }
            set { Set(() => RegisterEnabled, ref registerEnabled, value); }
        }

        private bool importEnabled = true;

        public bool ImportEnabled
        {
            get { return importEnabled; }
            set { Set(() => ImportEnabled, ref importEnabled, value); }
        }

        private Visibility connectMessageVisible = Visibility.Hidden;

        public Visibility ConnectMessageVisible
        {
            get { return connectMessageVisible; }
            set { Set(() => ConnectMessageVisible, ref connectMessageVisible, value); }
        }

        private bool closeButtonEnabled;

        public bool CloseButtonEnabled
        {
            get { return closeButtonEnabled; }
            set { Set(() => CloseButtonEnabled, ref closeButtonEnabled, value); }
        }

        /// <summary>
        /// Computed once per dialog instance. HardwareId shows only its first element, so the list
        /// must have at least one entry.
        /// </summary>
        private List<string> hardwareId = FingerPrint.Value();
        /// <summary>
        /// When a valid license already exists, the stored key is written to the field directly,
        /// bypassing the LicenseKey setter. That means ValidateInput does not run here and Register
        /// stays disabled.
        /// </summary>
        public LicenseManagerDialogViewModel()
        {
            BindCommands();

            CloseButtonEnabled = true;

            if (LicensingClient.FoundValidLicense)
            {
                using (ConfigurationController controller = new ConfigurationController())
                {
                    licenseKey = controller.GetGlobalSettingValueOrDefault<string>("License Key", 0, 999, "");
                }
            }
        }

        private string licenseKey;

        public string LicenseKey
        {
            get { return licenseKey; }
            // Validation reruns only when Set reports that the value changed.
            set { if (Set(() => LicenseKey, ref licenseKey, value)) ValidateInput();
            }
        }

        private string serialNumber;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(() => SerialNumber, ref serialNumber, value); }
        }

        private string contactEmail;

        public string ContactEmail
        {
            get { return contactEmail; }
            set { if (Set(() => ContactEmail, ref contactEmail, value)) ValidateInput(); }
        }

        private bool isEmailValid = true;

        public bool IsEmailValid
        {
            get { return isEmailValid; }
            set { Set(() => IsEmailValid, ref isEmailValid, value);}
        }

        private bool isLicenseKeyValid = true;

        public bool IsLicenseKeyValid
        {
            get { return isLicenseKeyValid; }
            set { Set(() => IsLicenseKeyValid, ref isLicenseKeyValid, value); }
        }

        /// <summary>
        /// An empty email, or the exact key "----", is shown as valid (no error highlight) but
        /// still disables Register. Only a non-empty value that fails its check sets the matching
        /// Is…Valid flag to false. Example: an email accepted by AsEmailAddress with key "----"
        /// gives IsEmailValid true, IsLicenseKeyValid true and RegisterEnabled false.
        /// </summary>
        private void ValidateInput()
        {
            bool canRegister = true;
            if (Validate.AsEmailAddress(ContactEmail))
            {
                IsEmailValid = true;
            }
            else if (string.IsNullOrEmpty(ContactEmail))
            {
                IsEmailValid = true;
                canRegister = false;
            }
            else
            {
                IsEmailValid = false;
                canRegister = false;
            }

            if (Validate.AsLicenseKey(LicenseKey))
            {
                IsLicenseKeyValid = true;
            }
            else if (licenseKey == "----")
            {
                IsLicenseKeyValid = true;
                canRegister = false;
            }
            else
            {
                IsLicenseKeyValid = false;
                canRegister = false;
            }

            // Register is enabled only if neither check above cleared canRegister.
            if (canRegister) RegisterEnabled = true;
            else RegisterEnabled = false;
        }

        public string HardwareId
        {
            // The setter ignores assignments, so a two-way binding cannot change the displayed id.
            get { return hardwareId[0]; } set { }
        }

        #region Commands
        public ICommand PasteLicenseKeyCommand { get; private set; }

        /// <summary>
        /// Acts only when invoked as a routed command, which passes ExecutedRoutedEventArgs.
        /// Clipboard text is used only if it passes Validate.AsLicenseKey. Assigning through the
        /// property then triggers ValidateInput.
        /// </summary>
        public void DoPasteLicenseKey(object parameter)
        {
            if (parameter is ExecutedRoutedEventArgs)
            {
                if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
                {
                    var clipBoardLicenseKey = Clipboard.GetText();

                    if (Validate.AsLicenseKey(clipBoardLicenseKey))
                    {
                        LicenseKey = clipBoardLicenseKey;
                    }
                }
            }
        }

        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Without a valid license, the dialog does not just close: the whole application shuts
        /// down.
        /// </summary>
        public void DoClose(object parameter)
        {
            if (LicensingClient.FoundValidLicense)
            {
                CloseDialog();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        public ICommand ReleaseLicenseCommand { get; private set; }

        /// <summary>
        /// There are two paths. If a key is stored and LicenseHID is not "ANY", the license is
        /// released on the server inside a background task before the local file is deleted.
        /// Otherwise, only an existing local license file is deleted. Both paths then clear the
        /// stored setting, publish Released and reset the inputs and flags.
        /// </summary>
        public async void DoReleaseLicense(object parameter)
        {
            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            if (!windowManager.Confirm("Are you sure you want to delete the license ?\r\nZENRITIX will not work without a valid license"))
                return;

            using (ConfigurationController controller = new ConfigurationController())
            {
                string licenseKey = controller.GetGlobalSettingValueOrDefault<string>("License Key", 0, 999, "");
                if (LicensingClient.LicenseHID != "ANY" && licenseKey != "")
                {
                    // Shown before the await and hidden after it, so the connecting message covers
                    // the whole server round-trip.
                    ConnectMessageVisible = Visibility.Visible;
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        LicensingClient.Login("licensingclient", "<license-server-password>");

                        LicensingClient.ReleaseLicense((licenseKey));

                        // The file is deleted first, and then LoadReadonlyLicense reloads
                        // LicensingClient. As a result, the NotifyLicenseChanged call below
                        // reflects the removed license.
                        File.Delete(ServiceManager.GetService<IFileManagerService>().LicensePath);
                        LicensingClient.LoadReadonlyLicense();
                        LicenseKey = "";
                        NotifyLicenseChanged();
                        LicensingClient.Logout();
                    });
                    ConnectMessageVisible = Visibility.Hidden;
                }
                else
                {
                    IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
                    if (File.Exists(fileManager.LicensePath))
                    {
                        File.Delete(fileManager.LicensePath);
                        LicensingClient.LoadReadonlyLicense();
                        LicenseKey = "";
                        NotifyLicenseChanged();
                    }
                }

                // Runs on both paths, even when no license file existed, so a confirmed release
                // always clears the stored key.
                controller.SetGlobalSettingValue("License Key", 0, 999, "");
                ServiceManager.GetService<IEventAggregator>().GetEvent<LicenseChangeEvent>().Publish(new LicenseEventArgs(LicenseChange.Released));
                LicenseKey = "";
                ContactEmail = "";
                // Setting LicenseKey and ContactEmail above runs ValidateInput, which can flag the
                // emptied key. These two lines restore both flags to true afterwards.
                IsLicenseKeyValid = true;
                IsEmailValid = true;
            }
        }

        public ICommand RegisterCommand { get; private set; }

        /// <summary>
        /// A blank or whitespace-only key skips the server call but still hides the message. Inside
        /// the task, the server is asked to acquire the license XML. A null result shows the
        /// invalid-key warning. Otherwise, the contact is registered, the XML is written and
        /// loaded, and ValidateLicense stores the key. Any exception hides the message and shows
        /// the same invalid-key warning.
        /// </summary>
        public async void DoRegister(object parameter)
        {
            try
            {
                ConnectMessageVisible = Visibility.Visible;

                if (!string.IsNullOrWhiteSpace(LicenseKey))
                {
                    await Task.Run(() =>
                    {
                        LicensingClient.Login("licensingclient", "<license-server-password>");
                        string licenseXML = LicensingClient.AquireLicense((licenseKey));

                        if (licenseXML != null)
                        {
                            LicensingClient.RegisterLicenseContact(LicenseKey, ContactEmail, SerialNumber);
                            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
                            File.WriteAllText(fileManager.LicensePath, licenseXML);
                            LicensingClient.LoadLicense(fileManager.LicensePath, "ZENRITIX Reporting");
                            ValidateLicense();

                        }
                        else
                        {
                            ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("Invalid_license_key"));
                        }
                        // Logout runs after both the success and the null-result branches, but
                        // only if no earlier call in the task threw.
                        LicensingClient.Logout();
                    });
                }
                ConnectMessageVisible = Visibility.Hidden;
            }
            catch(Exception ex)
            {
                ConnectMessageVisible = Visibility.Hidden;
                var message1 = ex.Message;
                if (ex.InnerException != null)
                {
                    var message2 = ex.InnerException.Message;
                }
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("Invalid_license_key"));
            }
        }

        /// <summary>
        /// Runs inside DoRegister's background task after the license file is loaded. If
        /// LicensingClient still finds no valid license, the "Invalid_license_aquired" warning is
        /// shown and the stored key is left unchanged.
        /// </summary>
        private void ValidateLicense()
        {
            if (LicensingClient.FoundValidLicense)
            {
                using (ConfigurationController controller = new ConfigurationController())
                {
                    controller.SetGlobalSettingValue("License Key", 0, 999, licenseKey);
                    NotifyLicenseChanged();
                }

                ServiceManager.GetService<IEventAggregator>().GetEvent<LicenseChangeEvent>().Publish(new LicenseEventArgs(LicenseChange.Aquired));
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("Invalid_license_aquired"));
                NotifyLicenseChanged();
            }
        }

        public ICommand ImportCommand { get; private set; }

        /// <summary>
        /// Import needs no server call. LoadLicenseXML checks the file's contents in memory. Only a
        /// valid license is then copied to the license path, and the key saved is
        /// LicensingClient.LicenseKey, not the text field. The try block covers loading, saving,
        /// publishing and closing, but not the file read above it.
        /// </summary>
        public void DoImport(object parameter)
        {
            System.Windows.Forms.OpenFileDialog fileDlg = new System.Windows.Forms.OpenFileDialog();
            fileDlg.Multiselect = false;
            fileDlg.CheckFileExists = true;
            fileDlg.Filter = "xml license files (*.xml)|*.xml";
            IWindowManagerService windowManager = ServiceManager.GetService<IWindowManagerService>();

            if (fileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string xmlData = File.ReadAllText(fileDlg.FileName);

                try
                {
                    LicensingClient.LoadLicenseXML(xmlData, "ZENRITIX Reporting");

                    if (LicensingClient.FoundValidLicense)
                    {
                        IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();
                        File.WriteAllText(fileManager.LicensePath, xmlData);

                        using (ConfigurationController controller = new ConfigurationController())
                        {
                            // Uses the key from the loaded license, so an imported file stores its
                            // own key whatever the input field holds.
                            controller.SetGlobalSettingValue("License Key", 0, 999, LicensingClient.LicenseKey);
                        }

                        ServiceManager.GetService<IEventAggregator>().GetEvent<LicenseChangeEvent>().Publish(new LicenseEventArgs(LicenseChange.Aquired));

                        CloseDialog();
                    }
                    else
                    {
                        windowManager.ShowWarning(TranslationManager.Instance.Translate("Invalid_license_aquired"));
                    }
                }
                catch (Exception)
                {
                    
                    windowManager.ShowWarning(TranslationManager.Instance.Translate("Unable_to_import_license"));
                }

            }
        }

        /// <summary>
        /// Each name must match one of the computed properties below. Those properties have no
        /// setters, so this is the only point where their change notifications are raised.
        /// </summary>
        private void NotifyLicenseChanged()
        {
            RaisePropertyChanged("ValidLicenseVisibility");
            RaisePropertyChanged("NoValidLicenseVisibility");
            RaisePropertyChanged("LicenseDescription");
            RaisePropertyChanged("LicenseeDescription");
            RaisePropertyChanged("LicensedProduct");
            RaisePropertyChanged("LicensedModules");

        }

        /// <summary>
        /// Exactly one of these two visibilities is Visible at any time, depending on
        /// LicensingClient.FoundValidLicense.
        /// </summary>
        public Visibility ValidLicenseVisibility { get { if (!LicensingClient.FoundValidLicense) { return Visibility.Collapsed; } return Visibility.Visible; } }

        public Visibility NoValidLicenseVisibility { get { if (!LicensingClient.FoundValidLicense) { return Visibility.Visible; } return Visibility.Collapsed; } }

        public string LicenseDescription
        {
            get {
                // A "Perpetual" license shows only its type. Any other type appends the expiry
                // date, as "<type>: Expires <long date>".
                if (LicensingClient.LicenseType == "Perpetual")
                {
                    return String.Format("{0}", LicensingClient.LicenseType);
                }
                return String.Format("{0}: Expires {1}", LicensingClient.LicenseType , LicensingClient.LicenseExpiryDate.ToLongDateString()); }
        }

        public string LicensedModules
        {
            get
            {
                // Joins module ids with ", " in the order the Modules values are enumerated, so
                // ids A and B give "A, B". A null Modules gives an empty string.
                if (LicensingClient.Modules != null)
                {
                    StringBuilder modules = new StringBuilder();
                    foreach (LicenseServer.Data.Model.ModuleInfo module in LicensingClient.Modules.Values)
                    {
                        if (modules.Length > 0)
                        {
                            modules.Append(", ");
                        }
                        modules.Append(module.Id);
                    }
                    return modules.ToString();
                }
                return "";
            }
        }

        public string LicenseeDescription { get { return String.Format("{0} [{1}]", LicensingClient.LicenseeName, LicensingClient.LicenseeCompany); } }


        /// <summary>
        /// A product name of exactly "ANY" is shown as an empty string.
        /// </summary>
        public string LicensedProduct { get { if (LicensingClient.LicenseProductName == "ANY") { return ""; } return String.Format("{0}", LicensingClient.LicenseProductName); } }

        #endregion
    }
}
