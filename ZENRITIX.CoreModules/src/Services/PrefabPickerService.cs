/*
 * Opens the prefab picker tool: CreateWindow builds a new view model and hands it to the window
 * manager service as a tool, replacing the stored one on each call.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Resources;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.CoreModules.Views.Tools;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.Services
{
  public class PrefabPickerService : Service, IPrefabPickerService
  {
    private PrefabPickerViewModel prefabPickerViewModel;

    public PrefabPickerService()
    {
    }

    internal void CreateWindow()
    {
      prefabPickerViewModel = new PrefabPickerViewModel();
      ServiceManager.GetService<IWindowManagerService>().AddTool(prefabPickerViewModel, true);
    }
  }
}
