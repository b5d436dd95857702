/*
 * Holds the last EJTAG control value read, as shared static state, and exposes bits 18, 15, 14 and
 * 12 as flags. Pic32FT232R.XferInstruction writes StatusVal while polling.
 */
using System;

namespace MilaBex.Devices.PIC32Programmer
{
    public static class Pic32EjtagStatus
    {
        public static UInt32 StatusVal;

        public static bool PrACC => ((StatusVal >> 18) & 0x1) == 1;
        public static bool ProbEn => ((StatusVal >> 15) & 0x1) == 1;
        public static bool ProbTrap => ((StatusVal >> 14) & 0x1) == 1;
        public static bool EjtagBrk => ((StatusVal >> 12) & 0x1) == 1;

    }
}
