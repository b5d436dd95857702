/*
 * Exposes the application to scripts. Message, progress, tool, document and extension requests are
 * forwarded to the services registered in ServiceManager. GetItem resolves slash-separated paths
 * into script facades. Asset, component and location paths are walked from the root location one
 * segment at a time. A layout path ends in an inspection name and a layout name, and resolving it
 * loads the layout through the shared LayoutManager. LoadScriptTool builds a view from XAML
 * embedded in the view model's assembly and shows it in its own window.
 */
using ZENRITIX.Framework.Scripting;
using ZENRITIX.CoreModules;
using ZENRITIX.CoreModules.Scripting;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZENRITIX.Framework;

public class Host : IApplicationHost
{

    public void ShowMessage(string message)
    {
            ServiceManager.GetService<IWindowManagerService>().ShowInfo(message);
    }

    public T GetEvent<T>() where T : ScriptEventBase, new()
    {
            return ServiceManager.GetService<IEventAggregator>().GetEvent<T>();
    }

    public void ShowTool(ToolItemViewModel toolItemViewModel, bool floating = false)
    {
            // A floating tool goes through AddFloatingTool; otherwise the tool is docked through
            // AddTool with its flag set to false.
            if (floating)
                ServiceManager.GetService<IWindowManagerService>().AddFloatingTool(toolItemViewModel);
            else
                ServiceManager.GetService<IWindowManagerService>().AddTool(toolItemViewModel, false);
    }

    public void ShowDocument(DocumentItemViewModel documentItemViewModel)
    {
            ServiceManager.GetService<IWindowManagerService>().AddDocument(documentItemViewModel);
    }

    public void ShowProgressDialog(string title)
    {
            ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage(title, true, true, false);
    }

    public void WriteProgressMessage(string message)
    {
            ServiceManager.GetService<IWindowManagerService>().WaitOutputWriteln(message, false);
    }

    public void SetProgress(double progress)
    {
            ServiceManager.GetService<IWindowManagerService>().SetWaitProgress(progress);
    }

    /// <summary>
    /// Each Host has its own OutputConsole, created once with the host and never replaced.
    /// </summary>
    public IConsole Output { get;} = new OutputConsole();

    public void RegisterExtension<T>(ScriptExtension<T> extension) where T : ZENRITIX.Framework.Scripting.IExtensible
    {
            ServiceManager.GetService<IScriptHostService>().RegisterExtension<T>(extension);
    }

    public T GetItem<T>(string path) where T : IFrameworkItem
    {
            // The type test is exact, so subtypes of these four types are not matched and end in
            // the "Not supported" exception. The detour through object is needed to cast to the
            // generic T.
            if (typeof(T) == typeof(Asset))
                return (T)(object)GetAsset(path);
            
            if (typeof(T) == typeof(Component))
                return (T)(object)GetComponent(path);

            if (typeof(T) == typeof(Location))
                return (T)(object)GetLocation(path);

            if (typeof(T) == typeof(Layout))
                return (T)(object)GetLayout(path);

            throw new FrameworkException("Not supported");
    }

    private IFrameworkItem GetLayout(string path)
    {
            // The last two segments name the inspection and the layout. For example,
            // "Site/Tank/Insp1/Top" gives inspection "Insp1" and layout "Top"; the leading
            // segments picked by RangeSubset are joined again and resolved as an asset.
            string[] paths = path.Split('/');
            string[] assetPaths = paths.RangeSubset(0, paths.Length - 2);
            string pathx = string.Join("/", assetPaths);
            Asset asset = GetAsset(pathx);

            using (var inspectionController = new InspectionController())
            {
                using (var layoutController = new LayoutController())
                {
                    ZENRITIX.Data.EF.Inspection inspection = inspectionController.GetInspection(asset.Id, paths[paths.Length - 2]);
                    ZENRITIX.Data.EF.Layout layout = layoutController.GetLayout(inspection, paths[paths.Length - 1]);
                    // If this layout Id is already cached, the existing manager is reused, and
                    // LoadLayout still runs again on every call.
                    LayoutManager layoutManager = LayoutManager.GetInstance(inspection, layout);
                    layoutManager.LoadLayout();

                    // The controllers are disposed once the method returns; the facade keeps only
                    // the LayoutManager.
                    return new Layout(new ZENRITIX.CoreModules.Scripting.Facades.LayoutScriptFacade(layoutManager));
                }
            }
    }

    private Asset GetAsset(string path)
    {
            using (var locationController = new LocationController())
            {
                ZENRITIX.Data.EF.Location currentLocation = locationController.GetRootLocation();
                string[] paths = path.Split('/');
                // Each segment is looked up under the previous location, starting at the root. A
                // missing segment, or one that is not Equipment, Folder, Asset or Assembly, throws
                // right away, and the last location reached becomes the asset.
                foreach (string p in paths)
                {
                    currentLocation = locationController.GetLocation(currentLocation, p);
                    if (currentLocation == null || (currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Equipment && 
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Folder && 
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Asset && 
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Assembly))
                        throw new FrameworkException("Invalid asset path");
                }

                return new Asset(new ZENRITIX.CoreModules.Scripting.Facades.AssetScriptFacade(currentLocation));
            }
    }
    private Component GetComponent(string path)
    {
            using (var locationController = new LocationController())
            {
                ZENRITIX.Data.EF.Location currentLocation = locationController.GetRootLocation();
                string[] paths = path.Split('/');
                foreach (string p in paths)
                {
                    // Components accept the same location types as assets; only the error message
                    // and the facade type differ.
                    currentLocation = locationController.GetLocation(currentLocation, p);
                    if (currentLocation == null || (currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Equipment &&
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Folder &&
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Asset &&
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Assembly))
                        throw new FrameworkException("Invalid component path");
                }

                return new Component(new ZENRITIX.CoreModules.Scripting.Facades.ComponentScriptFacade(currentLocation));
            }
    }
    private Location GetLocation(string path)
    {
            using (var locationController = new LocationController())
            {
                ZENRITIX.Data.EF.Location currentLocation = locationController.GetRootLocation();
                string[] paths = path.Split('/');
                foreach (string p in paths)
                {
                    // Only Equipment and Folder are accepted here, so a path that passes through
                    // an Asset or Assembly fails.
                    currentLocation = locationController.GetLocation(currentLocation, p);
                    if (currentLocation == null || (currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Equipment &&
                                                    currentLocation.Type != (int)ZENRITIX.Data.Model.ObjectType.Folder))
                        throw new FrameworkException("Invalid location path");
                }

                return new Location(new ZENRITIX.CoreModules.Scripting.Facades.LocationScriptFacade(currentLocation));
            }
    }

    public void SetCursor(Cursor cursor)
    {
            // OverrideCursor applies to the whole application until it changes again; passing null
            // removes the override.
            Mouse.OverrideCursor = cursor;
    }

    private System.IO.Stream GetResourceStream(object parent, string name)
    {
            // Resources are looked up in the assembly that defines the parent object's type.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(parent.GetType());

            asm.GetManifestResourceNames();

            // GetManifestResourceStream returns null when no resource has this exact,
            // case-sensitive name.
            return asm.GetManifestResourceStream(name);
    }

    public void LoadScriptTool(object viewModel)
    {
            // The name is built from the view model's type name through ViewLocator and then
            // upper-cased. If ViewLocator returned "MyToolView", the lookup would be
            // "/MYTOOLVIEW.XAML", so the embedded resource name must match that exactly.
            string viewName = string.Format("/{0}.xaml", ViewLocator.GetViewNameForViewModel(viewModel.GetType().Name));
            Control view;
            using (System.IO.Stream stream = GetResourceStream(viewModel, viewName.ToUpper()))
                view = (Control)System.Windows.Markup.XamlReader.Load(stream);
            view.DataContext = viewModel;
            // The view is shown in a new, non-modal window, with the view model as its
            // DataContext.
            Window win = new Window { Content = view };
            win.Show();
    }                
}
