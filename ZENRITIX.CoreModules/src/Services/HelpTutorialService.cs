/*
 * Shows context-sensitive HTML help in a help tool window. Events from the event aggregator map
 * the activated shape, tool or import to a page key. GetResHelpPage looks that key up in a string
 * resource table to get a file name, reads the embedded HTML stream, and puts the result on the
 * view model. The last key requested is kept so that Refresh can load the same page again.
 */
using System.Windows;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.ViewModels;
using Milabex.WPF.Services;
using Events = ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels.Tools;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ZENRITIX.CoreModules.Graphics.Shapes;

namespace ZENRITIX.CoreModules.Services
{

    internal class HelpTutorialService : Service, IHelpTutorialService
    {
        private HelpTutorialViewModel helpTutorialViewModel;
        /// <summary>
        /// Prefix joined to the file name from the resource table to form the manifest resource
        /// name.
        /// </summary>
        private const string HELP_NAMESPACE = "ZENRITIX.Reporting.Help."; // where the files reside
        private Assembly assembly;
        private ResourceManager helpResources;
        /// <summary>
        /// Only initialised here; no shown code reads or fills it.
        /// </summary>
        private Dictionary<string, string> helpFiles = new Dictionary<string, string>();
        /// <summary>
        /// Null until the first page is requested, and Refresh does nothing while it is null.
        /// </summary>
        private string currentPage;

        public HelpTutorialService()
        {
            // The resource manager must exist before any subscribed event can call GetResHelpPage.
            SetupHelpResources();
            SubscribeEvents();
        }

        public void SubscribeEvents()
        {
            var eventAggregator = ServiceManager.GetService<Core.Events.IEventAggregator>();
            eventAggregator.GetEvent<Events.MeasurementUnitChangedEvent>().Subscribe(OnMeasurementUnitActivated);
            eventAggregator.GetEvent<ImportStartedEvent>().Subscribe(OnImportStarted);
            eventAggregator.GetEvent<Core.Events.ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
            eventAggregator.GetEvent<Events.PropertyTargetActivatedEvent>().Subscribe(OnPropertyTargetActivated);

        }

        private void SetupHelpResources()
        {
            assembly = Assembly.GetExecutingAssembly();
            // Page keys are resolved through this table in the executing assembly, not in the
            // assembly the HTML is later read from.
            helpResources = new ResourceManager("ZENRITIX.CoreModules.Resources.HelpFiles", assembly);
        }

        public void Refresh()
        {
            if (helpTutorialViewModel != null && currentPage != null)
                helpTutorialViewModel.MyHtmlString = GetResHelpPage(currentPage);
        }

        private string GetResHelpPage(string page)
        {          
            currentPage = page;
            // The HTML streams come from a different assembly than the key table, so the field is
            // replaced on every call.
            assembly = Assembly.Load("ZENRITIX.Reporting");
            string resFile = "<html><body>Help file not found.</body></html>";
            // A null result means the key has no entry, and the "not found" page is returned.
            string helpFile = helpResources.GetString(page);

            if (helpFile != null)
            {
                try
                {
                    // Help files are read as UTF-16 (Encoding.Unicode). If the key maps to name N,
                    // the stream read is "ZENRITIX.Reporting.Help.N". A missing stream makes the
                    // StreamReader constructor throw, which falls into the catch below.
                    using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(HELP_NAMESPACE + helpFile), Encoding.Unicode))
                    {
                        resFile = sr.ReadToEnd();
                    }
                }
                catch
                {
                    resFile = "<html><body>Event found in resource file, but error reading stream for help file.</body></html>";
                }
            }

            return resFile;
        }

        internal void CreateWindow()
        {          
            helpTutorialViewModel = new HelpTutorialViewModel();

            ServiceManager.GetService<IWindowManagerService>().RegisterTool(helpTutorialViewModel, true);
        }

        /// <summary>
        /// This handler and the ones below write to the view model without a null check, so
        /// CreateWindow must run before these events are published. The checks are separate ifs,
        /// not else-ifs: a target matching more than one type would load each page in turn, and the
        /// last one wins.
        /// </summary>
        private void OnPropertyTargetActivated(PropertyTargetActivatedEventArgs obj)
        {
            if(obj.PropertyTarget is AreaShape)  // When an area shape is activated, display the "Inspection Area" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("Inspection_Area");
            }
            if (obj.PropertyTarget is SectionShape)  // When a data profile shape is activated, display the "B-Scan Profile" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("BScan_Profile");
            }
            if (obj.PropertyTarget is PinShape)  // When a point shape is activated, display the "AScan" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("AScan_or_Pin");
            }
        }

        private void OnToolItemActivated(Core.Events.ToolItemEventArgs obj)
        {
            if (obj.ViewModel is PackageExplorerViewModel)  // When the Package Explorer tool is activated, display the "Package Explorer" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("Package_Explorer");
            }
            if (obj.ViewModel is LocationExplorerViewModel)  // When the Location Explorer tool is activated, display the "Inspection Explorer" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("Inspection_Explorer");
            }
            // Activating the help tool itself brings it back to the "Baseline" page.
            if (obj.ViewModel is HelpTutorialViewModel)  // When the Help and Tutorials tool is activated, display the "Baseline" help.
            {
                helpTutorialViewModel.MyHtmlString = GetResHelpPage("Baseline");
            }
        }

        private void OnImportStarted(ImportStartedEventArgs args)
        {
            helpTutorialViewModel.MyHtmlString = GetResHelpPage("Import_Started");
        }

        private void OnMeasurementUnitActivated(Events.MeasurementUnitEventArgs obj)
        {
        }
    }
}
