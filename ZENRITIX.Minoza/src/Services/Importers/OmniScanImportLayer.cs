using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Serialization;
using ZENRITIX.Data.EF;
using Milabex.IO.AScan;
using Milabex.Core;
using Milabex.WPF.Core;

namespace ZENRITIX.Minoza.Services.Importers
{
    /// <summary>
    /// Define the different layers that you need to import from this instrument type.  this is used by Cscan's mainly
    /// </summary>
    [Serializable]
    public class OmniScanImportLayer : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// The name of this layer, which will appear in the cscan tree
        /// </summary>
        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        /// <summary>
        /// The first gate is a requirement for all layers, it is the destination gate type for any import
        /// </summary>
        public OmniScanGateType Gate1
        {
            get { return gate1; }
            set
            {
                if (Set(() => Gate1, ref gate1, value))
                {
                    if (Model != null)
                    {
                        UpdateAvailableGroupFromGate(Gate1, AvailableGroup1);
                        UpdateAvailableGroupFromGate(Gate2, AvailableGroup2);
                    }
                }
            }
        }

        /// <summary>
        /// The datagroup to extract/get out of the first gate
        /// </summary>
        public OmniScanDataGroupType DataGroup1
        {
            get { return datagroup1; }
            set 
            {
                if (Set(() => DataGroup1, ref datagroup1, value))
                {
                    if (Model != null)
                    {
                        switch (DataGroup1)
                        {
                            case OmniScanDataGroupType.CscanPeak:
                                Operation = OmniScanMathOp.None;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The second gate is optional, used for minus functions only?  Source gate to import second datagroup
        /// </summary>
        public OmniScanGateType Gate2
        {
            get { return gate2; }
            set
            {
                if (Set(() => Gate2, ref gate2, value))
                {
                    if (Model != null)
                    {
                        UpdateAvailableGroupFromGate(Gate1, AvailableGroup1);
                        UpdateAvailableGroupFromGate(Gate2, AvailableGroup2);
                    }
                }
            }
        }

        /// <summary>
        /// The datagroup to extract/get out of the second gate
        /// </summary>
        public OmniScanDataGroupType DataGroup2
        {
            get { return datagroup2; }
            set { Set(() => DataGroup2, ref datagroup2, value); }
        }

        /// <summary>
        /// The operation to perform when a second gate is required for this layer
        /// </summary>
        public OmniScanMathOp Operation
        {
            get { return operation; }
            set
            {
                if (Set(() => Operation, ref operation, value))
                {
                    if (Model != null)
                    {
                        HasGate2 = operation != OmniScanMathOp.None;
                        if (HasGate2)
                        {
                            DataGroup2 = OmniScanDataGroupType.None;
                            Gate2 = OmniScanGateType.None;
                        }
                    }
                }
            }
        }

        [XmlIgnore]
        public bool HasGate2
        {
            get { return hasGate2; }
            set { Set(() => HasGate2, ref hasGate2, value); }
        }

        [XmlIgnore]
        public OmniScanConfigurationViewModel Model { get; private set; }

        [XmlIgnore]
        public ObservableCollection<OmniScanGateType> AvailableGates { get; private set; } = new ObservableCollection<OmniScanGateType>();
        [XmlIgnore]
        public ObservableCollection<OmniScanDataGroupType> AvailableGroup1 { get; private set; } = new ObservableCollection<OmniScanDataGroupType>();
        [XmlIgnore]
        public ObservableCollection<OmniScanDataGroupType> AvailableGroup2 { get; private set; } = new ObservableCollection<OmniScanDataGroupType>();

        private string name;
        private OmniScanGateType gate1;
        private OmniScanDataGroupType datagroup1;
        private OmniScanGateType gate2;
        private OmniScanDataGroupType datagroup2;
        private OmniScanMathOp operation;
        private bool hasGate2;

        public OmniScanImportLayer(OmniScanConfigurationViewModel model)
        {
            AvailableGates.Clear();
            AvailableGates.Add(OmniScanGateType.None);

            if (model != null)
            {
                Model = model;
                //fill combobox entries up that apply to above selections

                model.GateGroups.GroupBy(p => p.Key).Select(s => s.Key).ToList().ForEach(AvailableGates.Add);
            }
        }

        public OmniScanImportLayer() { }

        [XmlIgnore]
        public ObservableCollection<OmniScanDataGroupType> AvailableDataGroups
        {
            // this is defined in the excel spreadsheet for type-OLY, do not import anything else here
            get { return new ObservableCollection<OmniScanDataGroupType>() { OmniScanDataGroupType.CscanCrossing, OmniScanDataGroupType.CscanPeak }; }
        }

        [XmlIgnore]
        public ObservableCollection<OmniScanMathOp> AvailableMathOps
        {
            get { return new ObservableCollection<OmniScanMathOp>() {OmniScanMathOp.None, OmniScanMathOp.Minus }; }
        }

        string IDataErrorInfo.Error
        {
            get 
            {
                StringBuilder st = new StringBuilder();

                //Loop over each property with IDataErrorInfo on this object, build up a results string
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(this))
                {
                    // This line is important, it will ask the coresponding "this[" method to give an error for a particular prop desc
                    string propError = this[propertyDescriptor.Name];

                    // Append it if it has one
                    if (propError != string.Empty)
                    {
                        st.Append((st.Length > 0 ? ", " : "") + propError);
                    }
                }

                if (Operation != OmniScanMathOp.None)
                {
                    if (DataGroup1 == OmniScanDataGroupType.CscanPeak || DataGroup2 == OmniScanDataGroupType.CscanPeak ||
                        DataGroup1 == OmniScanDataGroupType.None || DataGroup2 == OmniScanDataGroupType.None)
                    {
                        st.Append((st.Length > 0 ? ", " : "") + "Math operation not possible");
                    }              
                    if (DataGroup1 == DataGroup2 && Gate1 == Gate2)
                    {
                        st.Append((st.Length > 0 ? ", " : "") + "Math operation not sensible");
                    }
                }

                // Return it
                return st.ToString();
            }
        }

        /// <summary>
        /// Provide some validation rules to stop duplicate names or invalid input from the binding group above
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Calls here when a single error is found
                if (columnName == GetPropertyName(() => Gate1) && Gate1 == OmniScanGateType.None) 
                    return "Gate is not valid";

                if (columnName == GetPropertyName(() => Name) && !Name.IsValidFilename())
                    return "Name is not valid";

                return "";
            }
        }


        /// <summary>
        /// Update available data groups based on gate selection, this is how we know which datagroups can be combined for math operations
        /// </summary>
        private void UpdateAvailableGroupFromGate(OmniScanGateType gate, ObservableCollection<OmniScanDataGroupType> groups)
        {
            groups.Clear();
            if (groups == AvailableGroup2)
            {
                groups.Add(OmniScanDataGroupType.None);
            }

            if (Model != null)
            {
                //fill combobox entries up that apply to above selections
                Model.GateGroups.Where(p => p.Key == gate).Select(s => s.Value).ToList().ForEach(groups.Add);
            }
        }
    }
}
