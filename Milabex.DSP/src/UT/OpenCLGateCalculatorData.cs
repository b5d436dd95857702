/*
 * Slot offsets inside each gate's GATE_RESULT_SIZE-float result block: value k of gate g sits at g
 * * 7 + k, so gate 2's peak index is at 16.
 */
namespace Milabex.DSP.UT
{
    public partial class OpenCLGateCalculator
    {
        #region Constants

        // index into the gate result
        public const int START_IDX = 0;
        public const int FLANK_IDX = 1;
        public const int PEAK_IDX = 2;
        public const int PEAK_AMPLITUDE = 3;
        public const int MAX_AMPLITUDE = 4;
        public const int FLOAT_LEVEL = 5;
        public const int TRIGGERED = 6;
        public const int GATE_RESULT_SIZE = 7;
        #endregion


    }
}
