/*
 * Holds one contiguous run of bytes starting at Start. Append grows it by allocating a new array
 * the size of both parts and copying old then new bytes, which moves the end address by the
 * appended length.
 */
using System;
using System.Xml.Serialization;

namespace MilaBex.Devices.PIC32Programmer.HexMemory
{
    public class HexRegion
    {
        public UInt32 Start;

        public byte[] Data;

        public HexRegion()
        {

        }

        public HexRegion( UInt32 start, UInt32 length )
        {
            Start = start;
            Data = new byte[length];
        }

        public HexRegion( UInt32 start, byte[] data )
        {
            Start = start;
            // Keeps the caller's array itself.
            Data = data;
        }

        public void Append( byte[] appendData )
        {
            byte[] newData = new byte[Data.Length + appendData.Length];
            Buffer.BlockCopy( Data, 0, newData, 0, Data.Length );
            Buffer.BlockCopy( appendData, 0, newData, Data.Length, appendData.Length );
            Data = newData;
        }
    }
}
