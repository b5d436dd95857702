/*
 * Defines two bindable display types: DataSourceItem, one row describing a data source whose
 * measurement type is kept as an int and turned into display names on every read, and
 * MeasurementTypeUnitsWrapper, which pairs a units value with its long name.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Services;
using System.Timers;
using System.Windows;
using ZENRITIX.LicenseServer.Data;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    public class DataSourceItem : Milabex.WPF.Core.ViewModelBase
    {
        public string Device { get; set; }
        public int ScanGroupId { get; set; }
        public string ScanGroupName { get; set; }
        public string Group { get; set; }
        public string Source { get; set; }
        public int MeasurementType { get; set; }

        public string MeasurementTypeName
        {
            get
            {
                // The stored int is cast to MeasurementDataType on each read, so the returned name
                // always follows the current MeasurementType value.
                return MeasurementNameProvider.GetMeasurementTypeName((MeasurementDataType)MeasurementType);
            }
        }

        public string MeasurementUnitName
        {
            get
            {
                // Two lookups: the measurement type is first mapped to its units by
                // MeasurementDataTypeHelper, then those units are mapped to a unit display name.
                return MeasurementNameProvider.GetMeasurementTypeUnitName(MeasurementDataTypeHelper.GetUnitsForMeasurementType((MeasurementDataType)MeasurementType));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Of the properties in this class, only IsSelected goes through Set, so it is the
                // only one that raises change notification to bindings.
                Set(() => IsSelected, ref isSelected, value);
            }
        }
    }

    public class MeasurementTypeUnitsWrapper
    {
        public MeasurementDataTypeUnits MeasurementTypeUnits { get; private set; }
        public string MeasurementTypeName { get; private set; }

        public MeasurementTypeUnitsWrapper(MeasurementDataTypeUnits measurementTypeUnits)
        {
            this.MeasurementTypeUnits = measurementTypeUnits;
            // The long name is computed once here, and both setters are private, so it stays
            // matched to MeasurementTypeUnits for the life of the object.
            this.MeasurementTypeName = MeasurementNameProvider.GetMeasurementTypeUnitLongName(measurementTypeUnits);
        }
    }
}
