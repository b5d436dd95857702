/*
 * Sets up the application's core tool services when the plugin host loads this module. Initialize
 * only loads the Aspose.Words license. Load builds each service, registers it in ServiceManager as
 * a singleton under its interface, and for most of them then calls CreateWindow, so the instance
 * can already be reached through ServiceManager when its window is built. Load then starts the
 * script host, resolves the window manager that another module supplies, and adds a Configuration
 * entry to the Tools menu. That last step depends on windowManagerService, so it must stay after
 * the lookup.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.LicenseServer.Data;
using Milabex.WPF.Bootstrap;
using Milabex.WPF.Controls;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.WPF.XAML;
using Aspose.Words;
using System;
using System.Linq;
using NLog;

namespace ZENRITIX.CoreModules;

public class ApplicationCoreModule : IModule
{
    private LocationExplorerService locationExplorerService;
    private GradientEditorService gradientEditorService;
    private PrefabPickerService prefabPickerService;
    private FilterPipelineService filterPipelineService;
    private AScanViewerService ascanViewerService;
    private PropertyEditorService propertyEditorService;
    private AttachmentViewerService attachmentViewerService;
    private ImportManagerService importManagerService;
    private ScriptHostService scriptHostService;
    private HelpTutorialService helpTutorialService;
    private WebcamManagerService webcamViewerService;
    private LayoutComparerService layoutComparerService;
    private CompassViewerService compassViewerService;
    private IWindowManagerService windowManagerService;
    private INewGraphicsDeviceService graphicsDeviceService;

    /// <summary>
    /// The logger name is independent of the class name, so this module's Trace output appears
    /// under "InspectionModule".
    /// </summary>
    private Logger logger = LogManager.GetLogger("InspectionModule");

    /// <summary>
    /// The name of this plugin
    /// </summary>
    public string Name
    {
        // The host sees this fixed name for the module.
        get { return "Inspections"; }
    }

    /// <summary>
    /// Called by the runtime environment to initialize the plugin.
    /// </summary>
    public void Initialize()
    {
        // No services are created here; Load does all of that separately.
        LoadAsposeLicense();
    }

    void LoadAsposeLicense()
    {
            License license = new License();
            // Nothing catches errors here, so an exception from SetLicense reaches whoever called
            // Initialize.
            license.SetLicense("Aspose.Words.lic");
    }

    public void Load()
    {
            logger.Trace("Loading Application Core Module");

            // Runs before any rendering service exists. The instance is discarded at once, so only
            // the constructor's side effects matter, including the type's static initialization.
            // LayoutManager later reads the static
            // ToolkitWriteableBitmapHost.GraphicsDeviceService.
            ForceToolkitWriteableBitmapHostInstance();

            // The graphics device service is registered first, ahead of every service that creates
            // a window.
            graphicsDeviceService = new GraphicsDeviceService();
            ServiceManager.AddService(typeof(INewGraphicsDeviceService), graphicsDeviceService, ServiceLifetime.Singleton);

            locationExplorerService = new LocationExplorerService();
            ServiceManager.AddService(typeof(ILocationExplorerService), locationExplorerService, ServiceLifetime.Singleton);
            locationExplorerService.CreateWindow();

            propertyEditorService = new PropertyEditorService();
            ServiceManager.AddService(typeof(IPropertyEditorService), propertyEditorService, ServiceLifetime.Singleton);
            propertyEditorService.CreateWindow();

            gradientEditorService = new GradientEditorService();
            ServiceManager.AddService(typeof(IGradientEditorService), gradientEditorService, ServiceLifetime.Singleton);
            gradientEditorService.CreateWindow();

            filterPipelineService = new FilterPipelineService();
            ServiceManager.AddService(typeof(IFilterPipelineService), filterPipelineService, ServiceLifetime.Singleton);
            // The core filters are registered before the pipeline window is created, so the window
            // is built after the filter set is in place.
            filterPipelineService.RegisterCoreFilters();
            filterPipelineService.CreateWindow();

            attachmentViewerService = new AttachmentViewerService();
            ServiceManager.AddService(typeof(IAttachmentViewerService), attachmentViewerService, ServiceLifetime.Singleton);
            attachmentViewerService.CreateWindow();

            // The import manager gets no window; it is only registered.
            importManagerService = new ImportManagerService();
            ServiceManager.AddService(typeof(IImportManagerService), importManagerService, ServiceLifetime.Singleton);
     
            ascanViewerService = new AScanViewerService();
            ServiceManager.AddService(typeof(IAScanViewerService), ascanViewerService, ServiceLifetime.Singleton);
            ascanViewerService.CreateWindow();

            prefabPickerService = new PrefabPickerService();
            ServiceManager.AddService(typeof(IPrefabPickerService), prefabPickerService, ServiceLifetime.Singleton);
            prefabPickerService.CreateWindow();

            helpTutorialService = new HelpTutorialService();
            ServiceManager.AddService(typeof(IHelpTutorialService), helpTutorialService, ServiceLifetime.Singleton);
            helpTutorialService.CreateWindow();

            webcamViewerService = new WebcamManagerService();
            ServiceManager.AddService(typeof(IWebcamManagerService), webcamViewerService, ServiceLifetime.Singleton);
            webcamViewerService.CreateWindow();

            layoutComparerService = new LayoutComparerService();
            ServiceManager.AddService(typeof(ILayoutComparerService), layoutComparerService, ServiceLifetime.Singleton);
            layoutComparerService.CreateWindow();

            compassViewerService = new CompassViewerService();
            ServiceManager.AddService(typeof(ICompassViewerService), compassViewerService, ServiceLifetime.Singleton);
            compassViewerService.CreateWindow();

            scriptHostService = new ScriptHostService();
            ServiceManager.AddService(typeof(IScriptHostService), scriptHostService, ServiceLifetime.Singleton);
            // Startup comes before Install, in that order, once the script host is reachable
            // through ServiceManager.
            scriptHostService.Startup();
            scriptHostService.Install();

            LicensingClient.ModuleAvailable("Developer");

            ImageImportService imageImportService = new ImageImportService();
            // This service is registered under its concrete class, not an interface, so lookups
            // must ask for ImageImportService itself.
            ServiceManager.AddService(typeof(ImageImportService), imageImportService, ServiceLifetime.Singleton);

            // The window manager is not created by this module but fetched from ServiceManager.
            // CreateMenus and the dialog handlers dereference this field, so this assignment must
            // come first.
            windowManagerService = ServiceManager.GetService<IWindowManagerService>();
                        
            CreateMenus();
        }

    private void ForceToolkitWriteableBitmapHostInstance()
    {
        var temp = new ToolkitWriteableBitmapHost();
    }

    public void Unload()
    {
    }

    private void CreateMenus()
    {
            CreateConfigurationMenu();
    }

    private void CreateConfigurationMenu()
    {            
            // First throws InvalidOperationException if no top-level menu has Id "Tools". The item
            // uses "Configuration" as its id and the translated text as its label, and calls
            // DoConfiguration when chosen.
            windowManagerService.MainMenu.First(menu => menu.Id == "Tools").Add(new MenuItemEx("Configuration", TranslationManager.Instance.Translate("Configuration"), new Action<object>(DoConfiguration), null));        
    }

    private void DoConfiguration(object param)
    {
            // A new ConfigurationDialogViewModel is built on every click, so this class carries no
            // dialog state from one opening to the next.
            windowManagerService.ShowDialog(TranslationManager.Instance.Translate("Configuration"), "Views/Images/company.png", new ConfigurationDialogViewModel());
    }


    void DoMoveDatabase(object param)
    {
            // The move-database wizard gets a translated title, a toolbar icon and a fresh wizard
            // view model each time.
            windowManagerService.ShowWizard(TranslationManager.Instance.Translate("Move_database"), "Views/Images/Toolbar/database_go.png", new ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards.MoveDatabaseWizardDialogViewModel());
    }
}
