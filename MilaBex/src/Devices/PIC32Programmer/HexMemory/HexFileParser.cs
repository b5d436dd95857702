/*
 * Reads Intel HEX text into a HexMemoryManager and can write that memory back out as Intel HEX
 * lines. The stream constructor checks each line's checksum and tracks extended linear address
 * records to build full 32-bit addresses for data records. It then merges the collected data into
 * contiguous regions. ToHex walks Memory.Regions in order, emitting an extended address record
 * whenever the upper 16 bits change, data records of up to 16 bytes, and a closing EOF record,
 * with HexLine building each record and its checksum. The static helpers CRC, StringToBytes and
 * DecodeAddress are shared by both directions.
 */
using System;
using MilaBex.Devices.PIC32Programmer.HexMemory;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace MilaBex.Devices.PIC32Programmer.HexMemory
{
    public class HexFileParser
    {
        /// <summary>
        /// The values follow the Intel HEX record type codes 0 to 5, so a parsed type byte casts
        /// straight to this enum.
        /// </summary>
        public enum RecordType
        {
            Data,
            EOF,
            ExtSegment,
            StartSegment,
            ExtLinAddress,
            StartLinAddress
        }

        public enum PatternPosition
        {
            Line,
            ByteCount,
            Address,
            RecordType,
            Data,
            CheckSum
        }

        public String FileName;
        public String PCB;

        /// <summary>
        /// Group 1 is the byte count, 2 the 16-bit address, 3 the record type, 4 the data and 5 the
        /// checksum. The greedy data group backtracks so that the last two hex digits always land
        /// in group 5.
        /// </summary>
        Regex hexLineReg = new Regex("^:([0-9a-fA-F]{2})([0-9a-fA-F]{4})([0-9a-fA-F]{2})([0-9a-fA-F]*)([0-9a-fA-F]{2})$", RegexOptions.IgnoreCase);
        public HexMemoryManager Memory = new HexMemoryManager();

        public HexFileParser()
        {
        }

        public HexFileParser(Stream inS, string filename, string pcb)
        {
            FileName = filename;
            PCB = pcb;
            using (TextReader reader = new StreamReader( inS ) )
            {
                string line;
                uint extendedAddress = 0;
                while ((line = reader.ReadLine()) != null)
                {
                    Match m = hexLineReg.Match(line);
                    if (m.Success)
                    {
                        // Strips the leading ':' and the two checksum digits, leaving only the
                        // bytes the checksum covers.
                        String crcStr = m.Groups[0].ToString().Substring(1,m.Groups[0].Length-3);
                        byte crc1 = CRC( StringToBytes( crcStr ) );
                        byte crc2 = StringToBytes( m.Groups[5].ToString())[0];
                        // A valid record's bytes plus its checksum sum to 0 modulo 256. Lines that
                        // fail this, or that do not match the pattern, are skipped without notice.
                        byte crc = (byte)(crc1 + crc2);
                        RecordType rt = (RecordType)StringToBytes(m.Groups[3].ToString())[0];
                        if (crc == 0)
                        {
                            switch (rt)
                            {
                                case RecordType.Data:
                                    uint address = extendedAddress + DecodeAddress(m.Groups[2].ToString());
                                    Memory.AddData(address, StringToBytes(m.Groups[4].ToString()));
                                    break;
                                case RecordType.ExtLinAddress:
                                    // The record's two data bytes become the upper 16 bits of
                                    // later data addresses, so 1FC0 makes following data start at
                                    // 0x1FC00000.
                                    extendedAddress = DecodeAddress(m.Groups[4].ToString()) << 16;
                                    break;
                                default:
                                    Console.WriteLine("{0} {1}", rt, m.Groups[0]);
                                    break;
                            }
                        }
                    }
                }
            }
            // Data records that arrived in any order, or split into runs, end up sorted and fused
            // where they are adjacent.
            Memory.Merge();
            Console.WriteLine( Memory );
            using (MemoryStream ms = new MemoryStream() )
            using (TextWriter tw = new StreamWriter( ms ))
            {
                foreach (string l in ToHex())
                {
                    tw.WriteLine(l);
                }
                Console.WriteLine("finished");
            }
        }

        public void ToFile()
        {
            // Serializes the public state (FileName, PCB, Memory) into test.xml in the current
            // directory, overwriting that file.
            XmlSerializer ser = new XmlSerializer(typeof (HexFileParser));
            using (FileStream file = new FileStream( "test.xml", FileMode.Create ) )
                ser.Serialize( file, this );
        }

        /// <summary>
        /// Byte addition wraps, so this is the sum of all bytes modulo 256.
        /// </summary>
        public static byte CRC( byte[] bytes )
        {
            byte retVal = 0;
            for ( int i = 0 ; i < bytes.Length ; i++ )
            {
                retVal += bytes[i];
            }
            return retVal;
        }

        /// <summary>
        /// Every two hex characters give one byte. A trailing odd character is ignored, and non-hex
        /// text throws from Convert.ToInt16.
        /// </summary>
        public static byte[] StringToBytes( string s )
        {
            byte[] retVal = new byte[ s.Length / 2 ];
            for ( int i = 0 ; i < s.Length / 2 ; i++ )
            {
                String tmp = s.Substring(i << 1, 2);
                short btmp = Convert.ToInt16( tmp, 16 );
                retVal[i] = (byte)btmp;
            }
            return retVal;
        }
        
        /// <summary>
        /// Reads big-endian from the first two bytes, so the string needs at least four hex digits:
        /// "1FC0" gives 0x1FC0.
        /// </summary>
        public static uint DecodeAddress( string s )
        {
            uint retVal = 0;
            byte[] b = StringToBytes( s );
            retVal = ((uint)b[0]) << 8 | b[1];
            return retVal;
        }

        /// <summary>
        /// Writes an extended linear address record whenever a record starts in a new upper 16-bit
        /// block. Data records then carry at most 16 bytes each.
        /// </summary>
        public string[] ToHex()
        {
            List<string> retVal = new List<string>();
            
            // Starts at 0, so data below 0x10000 gets no extended address record.
            uint extAddress = 0;

            foreach ( HexRegion r in  Memory.Regions )
            {
                int pointer = 0;
                while ( pointer < r.Data.Length )
                {
                    // Each record is checked, so a region that crosses a 64 KiB boundary gets a
                    // new extended linear address record there.
                    uint fullAddress = r.Start + (uint)pointer;
                    if ( extAddress != ( fullAddress & 0xFFFF0000 ) )
                    {
                        byte[] ext = new byte[2];
                        extAddress = fullAddress & 0xFFFF0000;
                        ext[0] = (byte)( ( fullAddress >> 24 ) & 0xFF );
                        ext[1] = (byte)( ( fullAddress >> 16 ) & 0xFF );
                        retVal.Add( HexLine( 0, RecordType.ExtLinAddress, ext ) );
                    }
                    uint address = (fullAddress & 0xFFFF);
                    // Capped at 16 bytes and at the 64 KiB boundary. For example, address 0xFFF8
                    // with 40 bytes left gives 8 bytes, and the next record starts a new block.
                    int len = Math.Min(Math.Min(r.Data.Length - pointer, 16), (int)(0x10000 - address));
                    byte[] data = new byte[len];
                    Buffer.BlockCopy( r.Data, pointer, data, 0, data.Length );

                    retVal.Add( HexLine( address, RecordType.Data, data ) );
                    pointer += data.Length;
                }
            }
            retVal.Add( HexLine(0, RecordType.EOF, new byte[0] ) );


            return retVal.ToArray();
        }

        private string HexLine( uint address, RecordType recordType, byte[] data )
        {
            // The layout is count, address high, address low, type, data, then checksum.
            byte[] lineBuffer = new byte[ data.Length + 5 ];
            lineBuffer[0] = (byte)data.Length;
            lineBuffer[1] = (byte)(( address >> 8 ) & 0xFF );
            lineBuffer[2] = (byte)(address & 0xFF);
            lineBuffer[3] = (byte)recordType;
            Buffer.BlockCopy( data, 0, lineBuffer, 4, data.Length );
            CRC( lineBuffer );
            // The checksum byte is still 0 when the sum is taken, so it is left out. Negating the
            // sum makes the whole record add to 0, so a sum of 0x2C gives 0xD4.
            lineBuffer[lineBuffer.Length - 1] = (byte)( -CRC( lineBuffer ) );
            String lineString = ":";
            for ( int i = 0 ; i < lineBuffer.Length ; i++ )
                lineString += String.Format("{0:X2}", lineBuffer[i]);
            return lineString;
        }
    }
}
