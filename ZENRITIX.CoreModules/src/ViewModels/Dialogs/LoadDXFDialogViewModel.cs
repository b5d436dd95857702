/*
 * Backs a dialog for choosing a CAD file and the measurement unit it is drawn in, implementing
 * property change notification itself rather than inheriting it. The unit list is fixed, with
 * Millimeters selected by the constructor. DoSelectCADFile, exposed as the SelectCADFile command,
 * stores the chosen path and notifies bindings.
 */
using Milabex.WPF.Core;
using System.ComponentModel;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class LoadDXFDialogViewModel : INotifyPropertyChanged
    {
        private string cadFilename;
        /// <summary>
        /// Fixed choices for the unit selector; SelectedMeasurementUnit holds one of these strings
        /// by value, not by index.
        /// </summary>
        private string[] availableMeasurementUnits = new string[] { "Millimeters", "Centimeters", "Inches", "Meters", "Feet" };
        private string selectedMeasurementUnit;
        private ICommand selectCADFileCommand;

        public LoadDXFDialogViewModel()
        {
            selectCADFileCommand = new DelegateCommand(DoSelectCADFile);
            // Goes through the property setter, so the field is set and a change is raised, though
            // no handler can be attached yet.
            SelectedMeasurementUnit = "Millimeters";
        }

        public string CADFilename {
            get {
                return cadFilename;
            }
            set
            {
                if (cadFilename != value)
                {
                    cadFilename = value;
                    RaisePropertyChanged("CADFilename");
                }
            }
        }

        public string[] AvailableMeasurementUnits {
            get {
                return availableMeasurementUnits;
            }
        }

        public string SelectedMeasurementUnit {
            get {
                return selectedMeasurementUnit;
            }
            set {
                if (selectedMeasurementUnit != value)
                {
                    selectedMeasurementUnit = value;
                    RaisePropertyChanged("SelectedMeasurementUnit");
                }
            }
        }

        public ICommand SelectCADFile {
            get {
                return selectCADFileCommand;
            }
        }

        public void DoSelectCADFile(object parameter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "AutoCad files (*.DXF, *.DWG)|*.dxf;*.dwg";

            bool? dialogresult = dialog.ShowDialog();

            if (dialogresult == true)
            {
                CADFilename = dialog.FileName;
                // Also announces a change to DXFBitmap, so any binding on that name re-reads it
                // for the new file.
                RaisePropertyChanged("DXFBitmap");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
