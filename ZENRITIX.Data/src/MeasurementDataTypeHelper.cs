/*
 * Maps each measurement type to the unit category its values use, and tests whether two types fall
 * in the same comparable group. Both methods hard-code the same groupings, so a new enum member
 * has to be placed in both switches.
 */
using Milabex.Core;

namespace ZENRITIX.Data
{
    public static class MeasurementDataTypeHelper
    {
        public static MeasurementDataTypeUnits GetUnitsForMeasurementType(MeasurementDataType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementDataType.RMS_Amplitude:
                case MeasurementDataType.Amplitude:
                    return MeasurementDataTypeUnits.percent;
                case MeasurementDataType.Fixed:
                case MeasurementDataType.Peak:
                case MeasurementDataType.Flank:
                case MeasurementDataType.Distance:
                    return MeasurementDataTypeUnits.mm_in;
                case MeasurementDataType.STARS:
                case MeasurementDataType.MFL:
                case MeasurementDataType.MFLi:
                    return MeasurementDataTypeUnits.u;
                case MeasurementDataType.Percentage_Loss:
                    return MeasurementDataTypeUnits.percent_loss;
                // Any member not listed, such as NanoTesla, drops to default, which shares its
                // branch with Unknown and gives Indeterminate.
                default:
                case MeasurementDataType.Unknown:
                    return MeasurementDataTypeUnits.Indeterminate;
            }
        }

        /// <summary>
        /// Returns true if two measurement types are of the same 'type'. e.g. percentage, distance or
        /// </summary>
        public static bool AreEquivalent(MeasurementDataType measurementType1, MeasurementDataType measurementType2)
        {
            // Only the amplitude pair and the four distance-like types are ever equivalent; e.g.
            // Peak with Fixed gives true, Amplitude with Distance gives false.
            switch(measurementType1)
            {
                case MeasurementDataType.RMS_Amplitude:
                case MeasurementDataType.Amplitude:
                    return (measurementType2 == MeasurementDataType.RMS_Amplitude || measurementType2 == MeasurementDataType.Amplitude) ? true : false;
                case MeasurementDataType.Fixed:
                case MeasurementDataType.Flank:
                case MeasurementDataType.Peak:
                case MeasurementDataType.Distance:
                    return (measurementType2 == MeasurementDataType.Distance || measurementType2 == MeasurementDataType.Fixed || measurementType2 == MeasurementDataType.Flank || measurementType2 == MeasurementDataType.Peak) ? true : false;
            }
            // STARS, MFL, MFLi, Percentage_Loss and every other type land here, so they are not
            // equivalent even to themselves.
            return false;
        } 
    }
}
