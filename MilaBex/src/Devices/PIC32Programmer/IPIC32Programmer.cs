using System;

namespace MilaBex.Devices.PIC32Programmer
{
    /// <summary>
    /// The JTAG link to a PIC32 that the programmer drives.
    /// </summary>
    public interface IPIC32Programmer
    {
        bool Intialize();
        void SetMode(UInt32 length, UInt32 mode);
        void SendCommand(UInt32 length, UInt32 command);
        UInt32 XferData(UInt32 length, UInt32 data);
        UInt32 XferFastData(UInt32 data);
        void XferInstruction(UInt32 instruction);
        void Release();
        void SetMclr(bool mclr);
        void Reset();
    }
}
