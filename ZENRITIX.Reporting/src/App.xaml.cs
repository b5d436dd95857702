using System.Windows;

namespace ZENRITIX.Reporting
{
    /// <summary>
    /// The application: creates the bootstrapper, which starts ZENRITIX Reporting.
    /// </summary>
    public partial class App : Application
    {
        private AppBootstrapper bootstrapper;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            bootstrapper = new AppBootstrapper();
        }
    }
}
