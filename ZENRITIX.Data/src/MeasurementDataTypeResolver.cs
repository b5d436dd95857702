/*
 * Gives measurement data kinds and their units fixed integer codes, with 999 for Unknown and
 * Indeterminate. The values are explicit, so reordering the members does not change them.
 */
using ZENRITIX.Data.EF;

namespace ZENRITIX.Data
{
    public enum MeasurementDataType
    {
        RMS_Amplitude = 1,
        Fixed = 2,
        Peak = 3,
        Flank = 4,
        MFL = 5,
        MFLi = 6,
        STARS = 7,
        Image = 8,
        CSV_CScan = 9,
        Percentage_Loss = 10,
        Distance = 11,
        NanoTesla = 12,
        Amplitude = 13,
        Unknown = 999
    }

    public enum MeasurementDataTypeUnits
    {
        percent = 1,
        percent_loss = 2,
        mm_in = 50,
        u = 100,
        Indeterminate = 999,
    }
}
