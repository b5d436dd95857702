/*
 * Runs application start-up: the constructor registers core services and shows a splash window.
 * Once that window loads, a worker thread checks the license, loads modules, logs in, checks the
 * database version and starts the document helper, setting the splash status before each step.
 * Back on the UI thread it starts the modules, opens the shell with a home page, asks for
 * registration if no license is valid, closes the splash and publishes the start-up event. Closing
 * the shell shuts the application down.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Documents;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Versioning;
using ZENRITIX.Framework.Events;
using ZENRITIX.LicenseServer.Data;
using ZENRITIX.Reporting.ViewModels;
using ZENRITIX.Reporting.Views;
using NLog;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Application = System.Windows.Application;

namespace ZENRITIX.Reporting
{
    public class AppBootstrapper : BootstrapperBase
    {
        /// <summary>
        /// Product name the license file is loaded against in CheckLicense.
        /// </summary>
        public const string LICENSE_PRODUCT_NAME = "ZENRITIX Reporting";
    
        /// <summary>
        /// Used by both the UI thread and the worker thread in LoadSystemAsync, which sets its
        /// Status as each step begins.
        /// </summary>
        private BootstrapViewModel bootStrapViewModel;
        private BootstrapView bootstrapView;
        private ModuleLoader moduleLoader;
        private IConfigurationCache configurationCache;
        private IWindowManagerService windowManagerService;
        private IFileManagerService fileManager;
        private IEventAggregator eventAggregator;
        private IScriptHostService scriptHostService;
        private Logger logger = LogManager.GetLogger("Bootstrapper");

        public AppBootstrapper()
        {
            // Skipped in the designer, so the designer does not register services, open the
            // database or show the splash.
            if (!InDesignMode)
                Startup();
        }

        protected override void Startup()
        {
            base.Startup();
            // Registered before anything else so unhandled exceptions from the remaining start-up
            // work reach OnUnhandledException.
            RegisterGlobalExceptionHandler();

            EnableTranslation();
            RegisterCoreServices();

            bootStrapViewModel = new BootstrapViewModel();
            bootstrapView = new BootstrapView()
            {
                DataContext = bootStrapViewModel
            };
            // Loading waits for Loaded so the splash is on screen before its status text starts
            // changing.
            bootstrapView.Loaded += bootstrapView_Loaded;
            bootstrapView.Show();
        }

        private async void bootstrapView_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadSystemAsync is synchronous, so Task.Run moves it off the UI thread, and
            // ConfigureAwait(true) returns to the UI thread, where StartupAndShowApplication
            // creates windows. A loading exception surfaces here and skips
            // StartupAndShowApplication.
            await Task.Run(() =>
            {
                LoadSystemAsync();
            }).ConfigureAwait(true);

            StartupAndShowApplication();
        }

        protected override void Shutdown()
        {
            base.Shutdown();
            // Ends the WPF application after the base shutdown; reached when the shell window
            // closes.
            Application.Current.Shutdown();
        }

        private void EnableTranslation()
        {
            TranslationManager.Instance.TranslationProvider = new ResxTranslationProvider();
            TranslationManager.Instance.CurrentLanguage = System.Globalization.CultureInfo.GetCultureInfo("en-GB");
        }

        private void ShellWindowClosed(object sender, EventArgs e)
        {
            Shutdown();
        }

        public void DoRegisterLicense()
        {
            var viewModel = new LicenseManagerDialogViewModel();
            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            windowManager.ShowDialog("License Manager", @"Images/company.png", viewModel);
        }

        private void CheckLicense()
        {
            var fileManager = ServiceManager.GetService<IFileManagerService>();
            using (var configCon = new ConfigurationController())
            {
                // An empty default means no key is configured, and online acquisition is skipped.
                var licenseKey = configCon.GetGlobalSettingValueOrDefault<string>("License Key", 0, 999, string.Empty);
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    try
                    {
                        LicensingClient.Login("licensingclient", "LICENSING_CLIENT_PASSWORD");
                        string license = LicensingClient.AquireLicense(licenseKey);
                        if (!string.IsNullOrEmpty(license))
                        {
                            // A license returned by the server overwrites the license file that
                            // the second block loads; acquisition failures are ignored, so any
                            // existing file is still read.
                            using (var sw = new System.IO.StreamWriter(fileManager.LicensePath))
                            {
                                sw.Write(license);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    LicensingClient.ErrorMessage = "";
                    if (File.Exists(fileManager.LicensePath))
                    {
                        LicensingClient.LoadLicense(fileManager.LicensePath, LICENSE_PRODUCT_NAME);
                        // The mode starts at TimeLimited once a file loads and is only raised by a
                        // valid license; Full is checked after Standard, so a license with both
                        // modules ends as Professional.
                        LicensingClient.LicenseMode = LicenseMode.TimeLimited;
                        if (LicensingClient.FoundValidLicense)
                        {
                            if (LicensingClient.ModuleAvailable("Standard"))
                                LicensingClient.LicenseMode = LicenseMode.Standard;

                            if (LicensingClient.ModuleAvailable("Full"))
                                LicensingClient.LicenseMode = LicenseMode.Professional;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the license falls back to the time-limited mode.
                    LicensingClient.LicenseMode = LicenseMode.TimeLimited;
                }
            }
        }

        private void RegisterCoreServices()
        {
            eventAggregator = new EventAggregator();
            ServiceManager.AddService(typeof(IEventAggregator), eventAggregator, Milabex.WPF.Services.ServiceLifetime.Singleton);
            // Closing the shell publishes this event, which routes to Shutdown and ends the
            // application.
            eventAggregator.GetEvent<ShellWindowClosedEvent>().Subscribe(args => ShellWindowClosed(this, args), true);
            configurationCache = new Services.ConfigurationCache();
            ServiceManager.AddService(typeof(IConfigurationCache), configurationCache, Milabex.WPF.Services.ServiceLifetime.Singleton);

            windowManagerService = new WindowManagerService();
            ServiceManager.AddService(typeof(IWindowManagerService), windowManagerService, Milabex.WPF.Services.ServiceLifetime.Singleton);
            fileManager = new FileManagerService();
            ServiceManager.AddService(typeof(IFileManagerService), fileManager, Milabex.WPF.Services.ServiceLifetime.Singleton);

            // fileManager is created first because its DatabasePath names the database file; the
            // builder parses the string and ToString yields the text given to the SQL Server
            // Compact connection.
            var sqlCeConnectionBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder() { ConnectionString = String.Format("Data Source={0}", fileManager.DatabasePath) };
            var connection = new System.Data.SqlServerCe.SqlCeConnection(sqlCeConnectionBuilder.ToString());
            // Opened once and shared as the singleton DbConnection; a failure here throws out of
            // Startup before the splash appears.
            connection.Open();

            ServiceManager.AddService(typeof(DbConnection), connection, Milabex.WPF.Services.ServiceLifetime.Singleton);

            // CurrentDispatcher is read here on the UI thread, so code on other threads can get
            // the UI dispatcher from the service manager.
            ServiceManager.AddService(typeof(System.Windows.Threading.Dispatcher), System.Windows.Threading.Dispatcher.CurrentDispatcher, Milabex.WPF.Services.ServiceLifetime.Singleton);
        }

        private void LoadModules()
        {
            moduleLoader = new ModuleLoader();
            // Modules are discovered in the application's base directory; their Startup runs
            // later, on the UI thread.
            moduleLoader.LoadModulesFromDirectory(AppDomain.CurrentDomain.BaseDirectory, false);
        }

        private void AuthenticateUser()
        {
            using (var controller = new SecurityController())
            {
                try
                {
                    controller.Login("betauser", "USER_PASSWORD");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        private void StartDocumentHelper()
        {
            // Each path is wrapped in double quotes so a path containing spaces stays one
            // argument; the helper gets temp, document and database paths in that order.
            var arguments = String.Format("\"{0}\" \"{1}\" \"{2}\"", fileManager.TempPath, fileManager.DocumentPath, fileManager.DatabasePath);
            // Started without a window and not waited on, so start-up continues while it runs.
            Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENRITIX.DocumentHelper.exe"), arguments) { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>
        /// Runs on the worker thread; steps run in order, each setting a translated status first,
        /// and the first step that throws stops the rest.
        /// </summary>
        private void LoadSystemAsync()
        {
            try
            {
                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Checking_license");
                CheckLicense();

                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Loading_modules");
                LoadModules();

                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Authenticating");
                AuthenticateUser();

                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Checking_database_version");
                DatabaseUpdater.CheckUpdateDatabase();

                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Starting_document_helper");
                StartDocumentHelper();

                bootStrapViewModel.Status = TranslationManager.Instance.Translate("Starting_application");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void StartupAndShowApplication()
        {
            try
            {
                moduleLoader.Startup();
                windowManagerService.LaunchShell();
                windowManagerService.AddDocument(new HomePageViewModel());
                windowManagerService.WindowTitle = TranslationManager.Instance.Translate("ZENRITIX_Reporting");
                var uriSource = new System.Uri(@"pack://application:,,,/ZENRITIX.Reporting;component/Images/milabex-white-spike_32x32.png");
                var bitMapImage = new BitmapImage();
                bitMapImage.BeginInit();
                bitMapImage.UriSource = uriSource;
                bitMapImage.EndInit();
                windowManagerService.WindowIcon = bitMapImage;

                // Without a valid license the registration dialog appears while the splash is
                // still open.
                if(!LicensingClient.FoundValidLicense)
                {
                    bootStrapViewModel.Status = TranslationManager.Instance.Translate("Awaiting_user_registration");
                    DoRegisterLicense();
                }
                bootstrapView.Close();
                DispatcherHelper.DoEvents();
                var eventAggregator = ServiceManager.GetService<IEventAggregator>();
                // Published last, after the shell, home page and icon are set and the splash is
                // closed.
                eventAggregator.GetEvent<ApplicationStartupEvent>().Publish(new ApplicationEventArgs());
            }
            catch (System.Exception ex)
            {
                // Failures here are shown in a message box as the translated prefix followed by
                // the exception message.
                MessageBox.Show(TranslationManager.Instance.Translate("An_unhandled_exception_occurred") + ex.Message, TranslationManager.Instance.Translate("Exception"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RegisterGlobalExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            var windowManager = ServiceManager.GetService<IWindowManagerService>();
            // The exception is shown first; the loop then walks the InnerException chain, so an
            // exception wrapping one inner exception gives two Trace entries, outer message first.
            windowManager.ShowException(ex, true);

            while (ex != null)
            {
                logger.Trace(ex.Message);
                ex = ex.InnerException;
            }
        }

    }
}
