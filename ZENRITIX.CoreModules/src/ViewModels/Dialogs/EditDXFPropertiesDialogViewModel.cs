/*
 * Edits the scale and X/Y offsets applied to a DXF drawing, showing the layout's measurement unit
 * name next to them. The Apply command closes the dialog with a positive result, and the caller
 * then reads the three values.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.Windows.Input;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class EditDXFPropertiesDialogViewModel : DialogViewModel
    {

        private double dxfScale = 1.0;
        public double DXFScale
        {
            get
            {
                return dxfScale;
            }
            set
            {
                // The scale is clamped before Set, so zero or negative input such as -2 is stored
                // as 0.0001; a scale of 0 is never kept.
                if (value < 0.0001)
                {
                    value = 0.0001;
                }
                Set(() => DXFScale, ref dxfScale, value);
            }
        }


        private double dxfXOffset;
        public double DXFXOffset
        {
            get
            {
                return dxfXOffset;
            }
            set
            {
                Set(() => DXFXOffset, ref dxfXOffset, value);
            }
        }

        private double dxfYOffset;
        public double DXFYOffset
        {
            get
            {
                return dxfYOffset;
            }
            set
            {
                Set(() => DXFYOffset, ref dxfYOffset, value);
            }
        }


        private LayoutManager layoutManager;
        public string MeasurementUnitName
        {
            get
            {
                // This is read from the LayoutManager on each get and raises no change
                // notification, so it must be non-null from the constructor onward.
                return layoutManager.MeasurementUnit.LargeUnitName;

            }
        }


        public EditDXFPropertiesDialogViewModel(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        #region Commands
        public ICommand ApplyCommand { get; private set; }
        /// <summary>
        /// No validation happens here; the values were already constrained by their setters.
        /// </summary>
        public void DoApply(object param)
        {
            DialogResult = true;
            CloseDialog();
        }
        #endregion

    }
}
