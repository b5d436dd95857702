/*
 * Turns measurement types and their unit categories into display text: a group name for each type,
 * and a short or long unit label for each category. Distance-like categories can show the active
 * measurement unit's small unit name instead of the fixed 'mm/in' text.
 */
using Milabex.Core;

namespace ZENRITIX.Data
{
    public static class MeasurementNameProvider
    {
        /// <summary>
        /// Uses the same groupings as GetUnitsForMeasurementType, but also names NanoTesla, which
        /// that method reports as Indeterminate.
        /// </summary>
        public static string GetMeasurementTypeName(MeasurementDataType dataType)
        {
            switch (dataType)
            {
                case MeasurementDataType.RMS_Amplitude:
                case MeasurementDataType.Amplitude:
                    return "Amplitude";
                case MeasurementDataType.Fixed:
                case MeasurementDataType.Peak:
                case MeasurementDataType.Flank:
                case MeasurementDataType.Distance:
                    return "Distance";
                case MeasurementDataType.STARS:
                case MeasurementDataType.MFL:
                case MeasurementDataType.MFLi:
                    return "Magnitude";
                case MeasurementDataType.Percentage_Loss:
                    return "Percentage loss";
                case MeasurementDataType.NanoTesla:
                    return "Nano Tesla";
                // Any unlisted member, including Unknown, shares this branch with CSV_CScan and
                // Image and is shown as 'Unknown'.
                default:
                case MeasurementDataType.CSV_CScan:
                case MeasurementDataType.Image:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Gives the short unit label; an unrecognised category or Indeterminate yields '?'.
        /// </summary>
        public static string GetMeasurementTypeUnitName(MeasurementDataTypeUnits measurementTypeUnits, MeasurementUnit activeMeasurementUnit = null)
        {
            switch (measurementTypeUnits)
            {
                case MeasurementDataTypeUnits.mm_in:
                    // With no active unit the label stays generic; otherwise it is the supplied
                    // unit's SmallUnitName.
                    return activeMeasurementUnit == null ? "mm/in" : activeMeasurementUnit.SmallUnitName;
                case MeasurementDataTypeUnits.percent:
                    return "%";
                case MeasurementDataTypeUnits.percent_loss:
                    return "% loss";
                case MeasurementDataTypeUnits.u:
                    return "U";
                default:
                case MeasurementDataTypeUnits.Indeterminate:
                    return "?";
            }
        }

        /// <summary>
        /// Long form of GetMeasurementTypeUnitName: the same short label followed by the category
        /// in square brackets, e.g. 'U [Magnitude]'.
        /// </summary>
        public static string GetMeasurementTypeUnitLongName(MeasurementDataTypeUnits measurementTypeUnits, MeasurementUnit activeMeasurementUnit = null)
        {
            switch (measurementTypeUnits)
            {
                case MeasurementDataTypeUnits.mm_in:
                    // A supplied unit replaces only the 'mm/in' part, so the ' [Distance]' suffix
                    // is present either way.
                    return activeMeasurementUnit == null ? "mm/in [Distance]" : activeMeasurementUnit.SmallUnitName + " [Distance]";
                case MeasurementDataTypeUnits.percent:
                    return "% [Percent]";
                case MeasurementDataTypeUnits.percent_loss:
                    return "% loss [Percent loss]";
                case MeasurementDataTypeUnits.u:
                    return "U [Magnitude]";
                default:
                case MeasurementDataTypeUnits.Indeterminate:
                    return "?";
            }
        }
    }
}
