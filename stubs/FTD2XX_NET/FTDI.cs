// Stand-in for FTD2XX_NET (FTDI D2XX driver wrapper): a USB device library, not served and needing the
// native ftd2xx driver. This plain stand-in finds no device: the count is 0 and every device call
// answers FT_DEVICE_NOT_FOUND.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_OTHER_ERROR = 18
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 0x01;
            public const byte FT_PURGE_TX = 0x02;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint Flags;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
        }

        public bool IsOpen { get { return false; } }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist) { return FT_STATUS.FT_DEVICE_NOT_FOUND; }
        public FT_STATUS OpenBySerialNumber(string serialnumber) { return FT_STATUS.FT_DEVICE_NOT_FOUND; }
        public FT_STATUS SetLatency(byte latency) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetBitMode(byte mask, byte bitMode) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetBaudRate(uint baudRate) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS Purge(uint purgemask) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Close() { return FT_STATUS.FT_OK; }
    }
}
