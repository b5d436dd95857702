/*
 * Drives a PIC32 over JTAG by bit-banging an FTDI FT232R in synchronous bit-bang mode. Each JTAG
 * clock is written as two pin-state bytes, TCK low then TCK high. The chip returns one sampled
 * input byte per byte written, so TDO is read from the second byte of each pair. SendBytes builds
 * these streams from TMS and TDI bit masks, and SetMode, SendCommand, XferData and XferFastData
 * wrap it for the TAP paths, with XferInstruction chaining them to feed one instruction. The Mclr
 * and LastByteSend fields carry the reset pin level across calls, and Intialize must run first to
 * open the device.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using MilaBex.Devices.PIC32Programmer.HexMemory;

namespace MilaBex.Devices.PIC32Programmer
{
    public class Pic32FT232R : IPIC32Programmer
    {
        /// <summary>
        /// Nothing in this class signals this handle, so each WaitOne in the read loops acts as a
        /// 100 ms pause.
        /// </summary>
        EventWaitHandle receiveEvent = new EventWaitHandle( false, EventResetMode.ManualReset );

        /// <summary>
        /// Bit masks for the FT232R data pins. TDO is sampled as an input, while the other JTAG
        /// lines and MCLR are outputs.
        /// </summary>
        public class Ft
        {
            public const byte Tx = 1;
            public const byte Rx = 2;
            public const byte Tck = 4;
            public const byte Tdo = 8;
            public const byte Tms = 16;
            public const byte Mpc = 32;
            public const byte Tdi = 64;
            public const byte Mclr = 128;
        }

        FTD2XX_NET.FTDI myFtdiDevice;
        public FTD2XX_NET.FTDI.FT_STATUS ftStatus;

        /// <summary>
        /// This level is ORed into every output byte: 0 drives MCLR low, and Ft.Mclr drives it
        /// high.
        /// </summary>
        byte Mclr;
        /// <summary>
        /// Holds the last pin state written by the bit-mask SendBytes, so SetMclr can change MCLR
        /// without disturbing TCK, TMS or TDI.
        /// </summary>
        byte LastByteSend;

        public bool Intialize()
        {
            UInt32 ftdiDeviceCount = 0;
            if ( myFtdiDevice != null && myFtdiDevice.IsOpen )
                myFtdiDevice.Close();
            myFtdiDevice = new FTD2XX_NET.FTDI();
            ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            if (ftdiDeviceCount == 0)
            {
                ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_DEVICE_NOT_FOUND;
                return false;
            }

            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] devices = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
            ftStatus = myFtdiDevice.GetDeviceList(devices);
            // Opens the first device in the list.
            ftStatus = myFtdiDevice.OpenBySerialNumber(devices[0].SerialNumber);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            ftStatus = myFtdiDevice.SetLatency(2);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            // Resets the bit mode first so the chip is in a known state before entering
            // synchronous mode.
            ftStatus = myFtdiDevice.SetBitMode( 0x00, 0);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            // Only MCLR, TDI, TCK and TMS are outputs. TDO and the other pins stay inputs and are
            // sampled.
            ftStatus = myFtdiDevice.SetBitMode( Ft.Mclr | Ft.Tdi | Ft.Tck | Ft.Tms,
                                            0x04 );  //synchronous bit-bang mode
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            ftStatus = myFtdiDevice.SetBaudRate(3000000);
            myFtdiDevice.SetTimeouts(2, 2);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            
            // Purging drops stale bytes so that later reads line up with their writes. The reset
            // line is then driven high, low for 10 ms, and high again.
            myFtdiDevice.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
            SetMclr(false);
            Thread.Sleep(10);
            SetMclr(true);
            Thread.Sleep(10);
            SetMclr(false);
            return true;
        }

        private bool SendBytes(
            UInt32 tmsLength, UInt64 tms,
            UInt32 dataLength, UInt64 tdi,
            bool footer,
            out UInt64 tdo )
        {
            List<byte> byteList = new List<byte>();
            tdo = 0;
            byte currentByte = 0;
            // Moves the data bits past the TMS header so that bit i of both tms and tdi describes
            // clock i.
            tdi <<= (int)tmsLength;

            int multiplier = 0;
            if (footer)
            {
                // Raises TMS on the last data clock and the one after, then adds two clocks so the
                // last has TMS low. Per JTAG, this leaves the shift state through exit and update
                // to run-test/idle. Example: SendCommand(5, c) clocks 4 + 5 + 2 = 11 times, with
                // TMS 1,1,0,0 before the data.
                tms |= ((UInt64)3 << (int)(tmsLength + dataLength - 1));
                multiplier = 2;
            }
            for (int i = 0 ; i < tmsLength + dataLength + multiplier ; i++ )
            {
                currentByte = 0;
                if ( ( tms >> i & 1 ) != 0 )
                    currentByte |= Ft.Tms;
                if ( ( tdi >> i & 1 ) != 0 )
                    currentByte |= Ft.Tdi;
                currentByte |= Mclr;
                byteList.Add( currentByte );
                byteList.Add( (byte)( currentByte | Ft.Tck ) );
                
            }
            // Adds one more byte with TCK low so the final rising edge is followed by a falling
            // edge.
            byteList.Add( currentByte );
            LastByteSend = currentByte;

            byte[] rxBytes = new byte[byteList.Count];
            uint bytesToXfer = 0;
            uint bytesXferred = 0;
            myFtdiDevice.Write( byteList.ToArray(), byteList.Count, ref bytesToXfer );
            // The read loop below waits for exactly one echoed byte per byte written, so a short
            // write throws instead.
            if ( bytesToXfer != byteList.Count )
                throw new System.Exception("not written all bytes");

            byte[] retVal = new byte[256];
            uint recvBytes =0;
            // Gathers echoed samples in chunks of up to 256 until one has arrived for each written
            // byte.
            do
            {
                receiveEvent.WaitOne( 100 );
                myFtdiDevice.Read(retVal, (uint)retVal.Length, ref bytesXferred);
                Buffer.BlockCopy( retVal, 0, rxBytes, (int)recvBytes, (int)bytesXferred );
                recvBytes += bytesXferred;
            }while ( recvBytes < byteList.Count ) ;

            tdo = 0;

            if ( bytesToXfer == byteList.Count )
            {
                for ( int i = 0 ; i < dataLength ; i++)
                {
                    // Index (tmsLength + i) * 2 + 1 is the TCK-high byte of data clock i, so with
                    // a 3-bit header, data bit 0 is read from byte 7.
                    if ( ( rxBytes[( tmsLength + i ) << 1 | 0x1] & Ft.Tdo ) != 0 )
                        tdo |= ( (UInt64)1 << i );

                }
                // Keeps only the dataLength low bits of the captured TDO.
                UInt64 mask = ( (UInt64)1 << (int)dataLength ) - 1;
                tdo &= mask;
                return true;
            }
            return false;
        }

        private bool SendBytes( byte[] txBytes, out byte[] rxBytes )
        {
            List<byte> byteList = new List<byte>();

            for ( int i = 0 ; i < txBytes.Length ; i++)
            {
                // Each entry is a raw pin state, and TCK low then high makes one clock per entry.
                byteList.Add( (byte)(txBytes[i] | Mclr));
                byteList.Add( (byte)(txBytes[i] | Ft.Tck | Mclr ) );
            }
            // txBytes must not be empty, because the trailing TCK-low byte repeats its last entry.
            byteList.Add( (byte)(txBytes[txBytes.Length -1 ] | Mclr));

            uint bytesToXfer = 0;
            uint bytesXferred = 0;
            byte[] retVal = new byte[byteList.Count];
            myFtdiDevice.Write( byteList.ToArray(), byteList.Count, ref bytesToXfer );
            if ( bytesToXfer != byteList.Count )
                throw new System.Exception("not written all bytes");

            byte[] rxData = new byte[256];
            uint recvBytes = 0;
            do
            {
                receiveEvent.WaitOne( 100 );
                myFtdiDevice.Read( rxData, (uint)rxData.Length, ref bytesXferred );
                Buffer.BlockCopy( rxData, 0, retVal, (int)recvBytes, (int)bytesXferred );
                recvBytes += bytesXferred;
            }while ( recvBytes < byteList.Count );
            rxBytes = new byte[txBytes.Length];
            if ( bytesToXfer == byteList.Count )
            {
                for ( int i = 0 ; i < rxBytes.Length ; i++)
                {
                    // Returns the sample taken on each entry's TCK-high byte.
                    rxBytes[i] = retVal[(i << 1) + 1];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clocks length TMS bits from mode with TDI low, with no data and no footer.
        /// </summary>
        public void SetMode( UInt32 length, UInt32 mode)
        {
            UInt64 tdo = 0;
            SendBytes( length, mode, 0, 0, false, out tdo );
        }

        public void SendCommand( UInt32 length, UInt32 command )
        {
            UInt64 tdo = 0;
            // The TMS header 1,1,0,0 moves from idle to the instruction shift state, and then
            // length bits of command are shifted in.
            SendBytes( 4, 3, length, command, true, out tdo );
        }

        public UInt32 XferData( UInt32 length, UInt32 data )
        {
            UInt64 tdo = 0;
            // The header 1,0,0 reaches the data shift state, and the captured TDO bits become the
            // result.
            SendBytes( 3, 1, length, data, true, out tdo );
            return (UInt32)tdo;
        }

        public UInt32 XferFastData( UInt32 data )
        {
            UInt64 tdo = 0;
            SendBytes( 3, 1, 0x21, (UInt64)data << 1, true, out tdo ); // shifted 1 to allow last 2 clock transition with tms true
            // The cast keeps the low 32 of the 33 captured bits.
            return (UInt32)tdo;
        }

        private UInt32 ConvertFromBytes( byte[] bytes, UInt32 offset, UInt32 start, UInt32 length )
        {
            UInt32 retVal = 0;
            for ( int i = 0 ; i < length ; i++ )
            {
                if ( ( ( bytes[(i + start << 1 ) + offset] ) & Ft.Tdo ) != 0 )
                    retVal |= (UInt32)( 1 << i );
            }
            return retVal;
        }

        /// <summary>
        /// Selects the control register and polls it with a fixed value until PrACC is set, storing
        /// each read in the shared Pic32EjtagStatus.StatusVal. It then shifts the instruction
        /// through the data register and writes the control register once more.
        /// </summary>
        public void XferInstruction( UInt32 instruction )
        {
            SendCommand( 5, Pic32ProgrammerAdapter.Etap.Control );
            do
            {
                Pic32EjtagStatus.StatusVal = XferData( 32, 0x0004D000 );
            } while ( !Pic32EjtagStatus.PrACC );

            SendCommand( 5, Pic32ProgrammerAdapter.Etap.Data );
            XferData( 32, instruction );
            SendCommand( 5, Pic32ProgrammerAdapter.Etap.Control );
            XferData( 32, 0x0000C000 );
        }

        public void Release()
        {
            // Drives MCLR high before the pins go back to their default mode and the device is
            // closed.
            SetMclr( false );
            if ( myFtdiDevice != null )
            {
                myFtdiDevice.SetBitMode( 0x00, 0 );
                myFtdiDevice.Close();
            }
        }

        public void SetMclr( bool mclr )
        {
            byte[] send = new byte[]{LastByteSend};
            // MCLR is active low: true stores 0, so later bytes drive the pin low.
            Mclr = (byte)(mclr ? 0x00 : Ft.Mclr );
            // Both branches produce LastByteSend with only its MCLR bit set to the new level.
            if ( mclr && (LastByteSend & Ft.Mclr ) != 0)
            {
                send[0] ^= Ft.Mclr;
            }
            else
                send[0] |= Mclr;

            uint sentBytes = 0;

            myFtdiDevice.Write( send, 1, ref sentBytes );
            byte[] shouldBeRead = new byte[1];
            // Synchronous mode echoes one sample per byte written, and reading it here keeps later
            // reads aligned.
            myFtdiDevice.Read( shouldBeRead, 1, ref sentBytes );
        }

        public void Reset()
        {
            SetMclr( true );
            // With Mclr now 0 nothing is ORed in, so this clocks once with only the MCLR pin high.
            // After 100 ms, the second transfer clocks once with every output low.
            byte[] send = new byte[]{ 0x80};
            byte[] retval = new byte[1];
            SendBytes( send, out retval );
            Thread.Sleep( 100 );
            send[0] = 00;
            SendBytes( send, out retval );
        }
    }
}
