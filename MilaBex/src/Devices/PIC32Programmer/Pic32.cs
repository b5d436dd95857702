/*
 * Describes a PIC32 part with its Id, DevName, RowSize and boot and program flash sizes as public
 * fields.
 */
using System;

namespace MilaBex.Devices.PIC32Programmer
{
    public class Pic32
    {
        public UInt32 Id;
        public string DevName;
        public UInt32 RowSize;
        public UInt32 BootFlashSize;
        public UInt32 ProgramFlashSize;
    }
}
