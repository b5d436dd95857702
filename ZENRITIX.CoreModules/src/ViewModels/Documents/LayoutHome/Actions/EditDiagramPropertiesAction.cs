/*
 * Lets the user edit the scale and offsets of the loaded CAD diagram in a dialog and writes
 * accepted values back to the layout settings. Offsets are stored as millimetres divided by 1000
 * and shown in the layout's large measurement unit, so each direction converts through
 * millimetres. Without a diagram attachment it only shows a warning, and it cannot be undone.
 */
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Windows;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class EditDiagramPropertiesAction : LayoutAction
    {
        public EditDiagramPropertiesAction(LayoutManager layoutManager) : base(layoutManager)
        {
            Name = TranslationManager.Instance.Translate("Edit_property");
        }

        protected override void ExecuteCore()
        {
            if (LayoutManager.Settings.DXFAttachmentId != 0)
            {
                EditDXFPropertiesDialogViewModel vm = new EditDXFPropertiesDialogViewModel(LayoutManager);

                vm.DXFScale = LayoutManager.Settings.DXFScale;
                // A stored offset of 2.5 becomes 2500 mm before conversion to the display unit.
                vm.DXFXOffset = LayoutManager.MeasurementUnit.ToLargeUnitFromMM(LayoutManager.Settings.DXFXOffset * 1000);
                vm.DXFYOffset = LayoutManager.MeasurementUnit.ToLargeUnitFromMM(LayoutManager.Settings.DXFYOffset * 1000);

                bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(
                TranslationManager.Instance.Translate("Edit_diagram_properties"),
                "\\Views\\Images\\Toolbar\\diagram_properties.png", vm);

                // Cancelling or closing the dialog leaves the settings and view unchanged; only an
                // explicit true result applies the values.
                if (result.HasValue && result.Value == true)
                {
                    LayoutManager.Settings.DXFScale = vm.DXFScale;
                    LayoutManager.Settings.DXFXOffset = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(vm.DXFXOffset) / 1000;
                    LayoutManager.Settings.DXFYOffset = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(vm.DXFYOffset) / 1000;

                    LayoutManager.ForceDraw();
                }
            }
            else
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("No_diagram_loaded"));
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }
    }
}
