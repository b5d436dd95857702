/*
 * Holds the inputs of a dialog for importing a CAD drawing: a file path chosen through DoBrowse, a
 * scale factor and X and Y offsets. DoImport only marks the dialog accepted and closes it, so the
 * caller reads the path, scale and offsets from this object afterwards.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Core;
using System.Windows;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class ImportDXFDialogViewModel : DialogViewModel
    {
        private string dxfPath;
        /// <summary>
        /// These defaults leave an imported drawing unscaled and unshifted.
        /// </summary>
        private double dxfScale = 1.0;
        private double dxfXOffset = 0.0;
        private double dxfYOffset = 0.0;
        private LayoutManager layoutManager;

        public ImportDXFDialogViewModel(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        public ICommand ImportCommand { get; private set; }

        public ICommand BrowseCommand { get; private set; }

        public void DoBrowse(object param)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "AutoCad files (*.DXF, *.DWG)|*.dxf;*.dwg";
            // ShowDialog returns a nullable bool, and only an explicit true (OK) replaces the
            // path, so cancelling keeps the old one.
            if (dialog.ShowDialog() == true)
            {
                DXFPath = dialog.FileName;
            }
        }

        public string DXFPath
        {
            get { return dxfPath; }
            set { Set(() => DXFPath, ref dxfPath, value); }
        }

        public double DXFScale
        {
            get { return dxfScale; }
            set {
                // Do not allow 0 as scale factor, use SMALL instead
                // since geometries with scale factor <.001 are already micro/nano scale.
                if (value < 0.0001) {
                    // Any smaller value, zero and negatives included, is stored as 0.0001; setting
                    // -2 yields 0.0001.
                    value = 0.0001;
                }
                Set(() => DXFScale, ref dxfScale, value); 
            }
        }

        public double DXFXOffset
        {
            get { return dxfXOffset; }
            set { Set(() => DXFXOffset, ref dxfXOffset, value); }
        }

        public double DXFYOffset
        {
            get { return dxfYOffset; }
            set { Set(() => DXFYOffset, ref dxfYOffset, value); }
        }

        /// <summary>
        /// Read on each access from the layout manager given to the constructor, which therefore
        /// must not be null.
        /// </summary>
        public string MeasurementUnitName {
            get {
                return layoutManager.MeasurementUnit.LargeUnitName;
            }
        }

        public void DoImport(object param)
        {
            DialogResult = true;
            CloseDialog();
        }
    }
}
