/*
 * Registers CalibrationViewer as a window type with ToolWindowService when CreateWindow runs;
 * FloormapModule.Load makes that call once while loading.
 */
using ZENRITIX.Data.Common.Extentions.Linq;
using ZENRITIX.Floormap.BIL;
using ZENRITIX.Floormap.Services.Importers;
using ZENRITIX.Floormap.UI;
using Milabex.WPF.Services;
using System.Security;
using System.Windows;

namespace ZENRITIX.Floormap.Services
{
    public partial class CalibrationViewerService
    {
        #region Public Methods
        public void CreateWindow()
        {
            ToolWindowService.RegisterWindowType<CalibrationViewer>();
        }
        #endregion Public Methods
    }
}
