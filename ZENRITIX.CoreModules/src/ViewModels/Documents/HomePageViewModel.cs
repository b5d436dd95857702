/*
 * A start page document that shows the build number, the licence holder and type, and an expiry
 * warning, and that re-applies its own status bar whenever it is opened or activated. The
 * constructor sets the title, builds the status bar, subscribes to broadcast document and licence
 * events, works out the warning and reads the version. Each document handler first checks that the
 * event names this page, because the aggregator sends these events for every document. Most
 * licence properties read the static LicensingClient on every get, so NotifyLicenseChanged must be
 * called after the licence changes for the bindings to pick up new values. The subscriptions are
 * removed when this page's close event arrives.
 */
using ZENRITIX.Core;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.LicenseServer.Data;
using Milabex.Core;
using Milabex.WPF.Commands;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents
{
    public class HomePageViewModel : DocumentItemViewModel
    {
        /// <summary>
        /// This always returns Visible and never raises a change, so the licence panel can't be
        /// hidden through this binding.
        /// </summary>
        public Visibility LicenseInformationVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        private string windowTitle;
        public string WindowTitle
        {
            get { return windowTitle; }
            set { Set(() => this.WindowTitle, ref windowTitle, value); }
        }

        private string licenseWarningText;
        public string LicenseWarningText
        {
            get { return licenseWarningText; }
            set { Set(() => this.LicenseWarningText, ref licenseWarningText, value); }
        }

        /// <summary>
        /// Collapsed is only the starting value, because the constructor's call to CheckLicense
        /// sets it again before any view binds.
        /// </summary>
        private Visibility licenseWarningVisibility = Visibility.Collapsed;
        public Visibility LicenseWarningVisibility
        {
            get { return licenseWarningVisibility; }
            set { Set(() => this.LicenseWarningVisibility, ref licenseWarningVisibility, value); }
        }

        /// <summary>
        /// CreateStatusBar runs before SubscribeEvents, so StatusBar exists before any handler can
        /// call ActivateDocument and hand it to the window manager.
        /// </summary>
        public HomePageViewModel()
            : base()
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
            CheckLicense();
            GetVersion();
        }

        private void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Start_Page");
        }

        private string buildNumber;
        public string BuildNumber
        {
            get { return buildNumber; }
            set { Set(() => this.BuildNumber, ref buildNumber, value); }
        }

        private void GetVersion()
        {
            var asem = Assembly.GetEntryAssembly();
            var myVersion = asem.GetName().Version;
            this.BuildNumber = myVersion.ToString();
        }

        /// <summary>
        /// Every handler added here must also be removed in UnsubscribeEvents, or the aggregator
        /// keeps a reference to this page after it closes.
        /// </summary>
        private void SubscribeEvents()
        {
            var eAgg = ServiceManager.GetService<IEventAggregator>();
            eAgg.GetEvent<DocumentItemOpenedEvent>().Subscribe(OnDocumentItemOpened);
            eAgg.GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentItemActivated);
            eAgg.GetEvent<DocumentItemDeactivatedEvent>().Subscribe(OnDocumentItemDeactivated);
            eAgg.GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);
            eAgg.GetEvent<ZENRITIX.CoreModules.Events.LicenseChangeEvent>().Subscribe(OnLicenseChanged);
        }

        /// <summary>
        /// Leaving the start page switches the gradient editor off, and ActivateDocument switches
        /// it off again on return, so it is never enabled while this page is in front.
        /// </summary>
        private void OnDocumentItemDeactivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                var gradientEditorService = ServiceManager.GetService<IGradientEditorService>();
                gradientEditorService.IsEnabled = false;
            }
        }

        /// <summary>
        /// CheckLicense updates the warning text and its visibility through Set, and
        /// NotifyLicenseChanged refreshes the properties that read LicensingClient directly, so
        /// both steps are needed.
        /// </summary>
        private void OnLicenseChanged(LicenseEventArgs obj)
        {
            CheckLicense();
            this.NotifyLicenseChanged();
        }

        private void OnDocumentItemOpened(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ActivateDocument();
            }
        }

        /// <summary>
        /// This is called only from OnDocumentItemClosed for this page, which means the events stay
        /// wired for as long as the page is open.
        /// </summary>
        private void UnsubscribeEvents()
        {
            var eAgg = ServiceManager.GetService<IEventAggregator>();
            eAgg.GetEvent<DocumentItemOpenedEvent>().Unsubscribe(OnDocumentItemOpened);
            eAgg.GetEvent<DocumentItemActivatedEvent>().Unsubscribe(OnDocumentItemActivated);
            eAgg.GetEvent<DocumentItemDeactivatedEvent>().Unsubscribe(OnDocumentItemDeactivated);
            eAgg.GetEvent<DocumentItemClosedEvent>().Unsubscribe(OnDocumentItemClosed);
            eAgg.GetEvent<ZENRITIX.CoreModules.Events.LicenseChangeEvent>().Unsubscribe(OnLicenseChanged);
        }

        private void OnDocumentItemClosed(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                UnsubscribeEvents();
            }
        }

        private void OnDocumentItemActivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                ActivateDocument();
            }
        }


        /// <summary>
        /// Opening and activating both end up here. The step publishes null targets so the property
        /// and gradient panels stop showing whichever document was active before, and it clears the
        /// toolbars because this page has none of its own.
        /// </summary>
        private void ActivateDocument()
        {
            ServiceManager.GetService<IWindowManagerService>().SetStatusBar(this.StatusBar);
            ServiceManager.GetService<IWindowManagerService>().ClearToolbars();

            var gradientEditorService = ServiceManager.GetService<IGradientEditorService>();
            gradientEditorService.IsEnabled = false;
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));

            ServiceManager.GetService<IEventAggregator>().GetEvent<GradientDataActivatedEvent>().Publish(new GradientDataEventArgs(null, false));


        }

        public ICommand RegisterLicenseCommand { get; private set; }
        /// <summary>
        /// The dialog is modal, and after it returns the licence bindings are refreshed. The
        /// warning banner is not recomputed here, though, because it changes only when a
        /// LicenseChangeEvent reaches OnLicenseChanged.
        /// </summary>
        public void DoRegisterLicense(object parameter)
        {
            var vm = new LicenseManagerDialogViewModel();
            ServiceManager.GetService<IWindowManagerService>().ShowDialog(@"License Manager", @"Views/Images/company.png", vm);
            NotifyLicenseChanged();
        }

        public ICommand OpenManualCommand { get; private set; }
        /// <summary>
        /// Process.Start opens ManualPath with the shell's associated program, and any exception it
        /// throws, such as one caused by a missing PDF association, becomes a translated warning
        /// instead of reaching the caller.
        /// </summary>
        public void DoOpenManual(object parameter)
        {
            var fileManager = ServiceManager.GetService<IFileManagerService>();
            try
            {
                System.Diagnostics.Process.Start(fileManager.ManualPath);
            }
            catch (Exception)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_PDF_manual_viewer_found"));
            }
        }

        private void CheckLicense()
        {
            // TimeSpan.Days cuts toward zero. An expiry 10 days and 5 hours ahead gives 10, which
            // shows the "expires in 10 days" text. An expiry 20 hours in the past gives 0, which
            // still shows "expires today". An expiry 1.5 days past gives -1, which shows the
            // no-licence text. Anything 31 days or more ahead hides the warning.
            int daysRemaining = (ZENRITIX.LicenseServer.Data.LicensingClient.LicenseExpiryDate - DateTime.Now).Days;
            if (daysRemaining <= 30)
            {
                if (daysRemaining == 0)
                {
                    LicenseWarningText = TranslationManager.Instance.Translate("WARNING_YOUR_LICENSE_EXPIRES_TODAY");
                }
                else if (daysRemaining < 0)
                {
                    LicenseWarningText = TranslationManager.Instance.Translate("No_valid_license_found");
                }
                else
                {
                    // This branch is reached only for 1 to 30 days, and the translated text's {0}
                    // placeholder receives that count.
                    LicenseWarningText = String.Format(TranslationManager.Instance.Translate("WARNING_Your_license_will_expire_in_days"), daysRemaining);
                }
                this.LicenseWarningVisibility = Visibility.Visible;
            }
            else
            {
                this.LicenseWarningVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// These are literal property names, so renaming one of the properties below without
        /// changing its string here stops its binding from refreshing, and nothing reports the
        /// mismatch.
        /// </summary>
        public void NotifyLicenseChanged()
        {
            this.RaisePropertyChanged("ValidLicenseVisibility");
            this.RaisePropertyChanged("NoValidLicenseVisibility");
            this.RaisePropertyChanged("LicenseDescription");
            this.RaisePropertyChanged("LicenseeDescription");
            this.RaisePropertyChanged("LicenseError");
        }

        /// <summary>
        /// This is the exact opposite of NoValidLicenseVisibility, so only one of the two panels is
        /// ever visible.
        /// </summary>
        public Visibility ValidLicenseVisibility
        {
            get
            {
                if (!LicensingClient.FoundValidLicense)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        public Visibility NoValidLicenseVisibility
        {
            get
            {
                if (!LicensingClient.FoundValidLicense)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// A perpetual licence shows no date. Any other type shows as "Type: Expires" followed by
        /// the long date in the current culture.
        /// </summary>
        public string LicenseDescription
        {
            get
            {
                if (LicensingClient.LicenseType == "Perpetual")
                {
                    return "Perpetual";
                }
                return $"{LicensingClient.LicenseType}: Expires {LicensingClient.LicenseExpiryDate.ToLongDateString()}";
            }
        }

        /// <summary>
        /// The text takes the form "Name [Company]", and the brackets appear even when the company
        /// is empty.
        /// </summary>
        public string LicenseeDescription
        {
            get
            {
                return $"{LicensingClient.LicenseeName} [{LicensingClient.LicenseeCompany}]";
            }
        }

        public string LicenseError
        {
            get
            {
                return LicensingClient.ErrorMessage;
            }
        }
    }
}
