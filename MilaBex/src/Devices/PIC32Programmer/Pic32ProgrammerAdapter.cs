using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using FTD2XX_NET;
using MilaBex.Devices.PIC32Programmer.HexMemory;

namespace MilaBex.Devices.PIC32Programmer
{
    #region Programing register defintions
    /// <summary>
    /// Status bits read from the MCHP status register; every property decodes the last value stored
    /// in StatusVal, so callers must refresh it with a status transfer before testing a flag.
    /// </summary>
    public static class Pic32Status
    {
        /// <summary>
        /// Shared static state: a second adapter or thread polling status overwrites the value the
        /// other one is reading.
        /// </summary>
        public static uint StatusVal;

        public static bool CPS
        {
            // set if code protection is disabled
            get
            {
                return ((StatusVal & 0x80) != 0);
            }
        }

        public static bool NVMERR
        {
            // set if last attempt to write/erase NVM unsuccessful
            get
            {
                return ((StatusVal & 0x20) != 0);
            }
        }

        public static bool CFGRDY
        {
            // set if the device is ready to execute code
            get
            {
                return ((StatusVal & 0x08) != 0);
            }
        }

        public static bool FCBUSY
        {
            // set if the MCHP FC module is busy and therefore
            // the received command WAS IGNORED
            get
            {
                return ((StatusVal & 0x04) != 0);
            }
        }

        public static bool FAEN
        {
            // set if flash access is enabled
            get
            {
                return ((StatusVal & 0x02) != 0);
            }
        }

        public static bool DEVRST
        {
            // set when the device reset is active
            get
            {
                return ((StatusVal & 0x01) != 0);
            }
        }

    }
    #endregion

    #region Pic32ProgrammerAdapter support class definitions
    /// <summary>
    /// Drives a PIC32 over JTAG through the static programmer interface: checks status, erases,
    /// enters serial execution mode, loads the helper routine and writes a hex file word by word.
    /// </summary>
    public class Pic32ProgrammerAdapter
    {
        public class NVMOp
        {
            public const byte Nop = 0;
            public const byte WriteWord = 1;
            public const byte WriteRow = 3;
            public const byte ErasePage = 4;
            public const byte ErasePfm = 5;
        }
        public class Etap
        {
            public const byte Address = 8;
            public const byte Data = 9;
            public const byte Control = 10;
            public const byte EjtagBoot = 12;
            public const byte FastData = 14;
        }
        public class Mchp
        {
            public const byte Status = 0x00;
            public const byte AssertRst = 0xD1;
            public const byte DeAsserRst = 0xD0;
            public const byte Erase = 0xFC;
            public const byte FlashEnable = 0xFE;
            public const byte FlashDisable = 0xFD;
        }

        public class Mtap
        {
            public const byte Command = 7;
            public const byte SwMtap = 0x04;
            public const byte SwEtap = 0x05;
            public const byte IdCode = 1;
        }
        //! Defines the set of PIC32 PE class commands.
        //! \note These commands are ONLY valid when the
        //!     firmware commands are allowed, i.e.
        //!     PCNT register value is @ FWP
        public enum PeCommand
        {
            RowProgram = 0,
            Read = 1,
            Program = 2,
            WordProgram = 3,
            ChipErase = 4,
            PageErase = 5,
            BlackCheck = 6,
            ExecVersion = 7,
            GetCrc = 8,
            ProgramCluster = 9,
            GetDeviceId = 10,
            ChangeCfg = 11
        }
        #endregion

        #region Pic32ProgrammerAdapter private and public member variables
        // only one instance is allowed for the interface, static
        private static IPIC32Programmer pic32;

        // known pic32 types cross-reference devid with device
        private Dictionary<uint, Pic32> knownPic32;

        // Currently connected device
        public uint DevId;

        /// <summary>
        /// Looks up DevId in the known-device table; an id not listed gives null, while DevId 0
        /// gives the "Unknown" entry.
        /// </summary>
        public Pic32 Pic32Connected
        {
            get
            {
                Pic32 res = null;
                // TryGetValue avoids a KeyNotFoundException for device ids outside the table.
                return knownPic32.TryGetValue(DevId, out res) ? res : null;
            }
        }
        #endregion
        public Pic32ProgrammerAdapter()
        {
            // default to the all singing and dancing FT232R device
            pic32 = new Pic32FT232R();

            // Keys are the ID code with the top four bits masked off, matching the mask applied in
            // Connect; the flash sizes are listed per entry and not checked anywhere here.
            knownPic32 = new Dictionary<uint, Pic32>
            {
                { 0x04A07053, new Pic32 { DevName = "110F016B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },
                { 0x04A09053, new Pic32 { DevName = "110F016C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },
                { 0x04A0B053, new Pic32 { DevName = "110F016D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },
                { 0x04A06053, new Pic32 { DevName = "120F032B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },
                { 0x04A08053, new Pic32 { DevName = "120F032C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },
                { 0x04A0A053, new Pic32 { DevName = "120F032D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },

                { 0x04D07053, new Pic32 { DevName = "130F064B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },
                { 0x04D09053, new Pic32 { DevName = "130F064C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },
                { 0x04D0B053, new Pic32 { DevName = "130F064D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },

                { 0x04D06053, new Pic32 { DevName = "150F128B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },
                { 0x04D08053, new Pic32 { DevName = "150F128C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },
                { 0x04D0A053, new Pic32 { DevName = "150F128D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },

                { 0x04A01053, new Pic32 { DevName = "210F016B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },
                { 0x04A03053, new Pic32 { DevName = "210F016C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },
                { 0x04A05053, new Pic32 { DevName = "210F016D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 16 } },

                { 0x04A00053, new Pic32 { DevName = "220F032B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },
                { 0x04A02053, new Pic32 { DevName = "220F032C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },
                { 0x04A04053, new Pic32 { DevName = "220F032D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 32 } },

                { 0x04D01053, new Pic32 { DevName = "230F064B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },
                { 0x04D03053, new Pic32 { DevName = "230F064C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },
                { 0x04D05053, new Pic32 { DevName = "230F064D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 64 } },

                { 0x04D00053, new Pic32 { DevName = "250F128B", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },
                { 0x04D02053, new Pic32 { DevName = "250F128C", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },
                { 0x04D04053, new Pic32 { DevName = "250F128D", RowSize = 32, BootFlashSize = 3, ProgramFlashSize = 128 } },

                { 0x00938053, new Pic32 { DevName = "360F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x00934053, new Pic32 { DevName = "360F256L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },

                { 0x0092A053, new Pic32 { DevName = "320F128L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },

                { 0x00912053, new Pic32 { DevName = "340F256H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },

                { 0x0090A053, new Pic32 { DevName = "320F128H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x00906053, new Pic32 { DevName = "320F064H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },
                { 0x00902053, new Pic32 { DevName = "320F032H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 32 } },

                { 0x04307053, new Pic32 { DevName = "795F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x0430E053, new Pic32 { DevName = "795F512H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },

                { 0x04306053, new Pic32 { DevName = "775F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x0430D053, new Pic32 { DevName = "775F512H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x04312053, new Pic32 { DevName = "775F256L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },
                { 0x04303053, new Pic32 { DevName = "775F256H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },

                { 0x04417053, new Pic32 { DevName = "764F128L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x0440B053, new Pic32 { DevName = "764F128H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },

                { 0x04341053, new Pic32 { DevName = "695F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x04325053, new Pic32 { DevName = "695F512H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },

                { 0x04311053, new Pic32 { DevName = "675F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x0430C053, new Pic32 { DevName = "675F512H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x04305053, new Pic32 { DevName = "675F256L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },
                { 0x0430B053, new Pic32 { DevName = "675F256H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },

                { 0x04413053, new Pic32 { DevName = "664F128L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x04407053, new Pic32 { DevName = "664F128H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x04411053, new Pic32 { DevName = "664F064L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },
                { 0x04405053, new Pic32 { DevName = "664F064H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },

                { 0x0430F053, new Pic32 { DevName = "575F512L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x04309053, new Pic32 { DevName = "575F512H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 512 } },
                { 0x04333053, new Pic32 { DevName = "575F256L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },
                { 0x04317053, new Pic32 { DevName = "575F256H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 256 } },

                { 0x0440F053, new Pic32 { DevName = "564F128L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x04403053, new Pic32 { DevName = "564F128H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 128 } },
                { 0x0440D053, new Pic32 { DevName = "564F064L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },
                { 0x04401053, new Pic32 { DevName = "564F064H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },

                { 0x04400053, new Pic32 { DevName = "534F064H", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },
                { 0x0440C053, new Pic32 { DevName = "534F064L", RowSize = 128, BootFlashSize = 12, ProgramFlashSize = 64 } },

                { 0x00000000, new Pic32 { DevName = "Unknown", RowSize = 0, BootFlashSize = 0, ProgramFlashSize = 0 } },
            };
        }

        /// <summary>
        /// Holds the device in reset, switches to the MTAP command register and polls status; true
        /// only when the flash controller is idle and configuration is ready.
        /// </summary>
        public bool CheckDeviceStatus()
        {
            pic32.SetMclr(false);

            // reset tap
            pic32.SetMode(6, 31);
            // MTAP must be selected before the COMMAND instruction, or the status transfer goes to
            // the wrong register.
            pic32.SendCommand(5/*Command*/, Mtap.SwMtap); // adp5
            pic32.SendCommand(5/*Command*/, Mtap.Command); // adp5

            int n = 0;
            while (true) // wait until we are ready?
            {
                Pic32Status.StatusVal = pic32.XferData(8/*Addr*/, Mchp.Status);

                if (!Pic32Status.FCBUSY && Pic32Status.CFGRDY)
                {
                    return true;
                }
                // Gives up after 12 reads about 10 ms apart, roughly 110 ms of waiting in all.
                if (n > 10)
                {
                    return false; //time out
                }
                // pause
                Thread.Sleep(10);
                ++n;
            }
        }

        /// <summary>
        /// Sets up RAM partitions, writes the loader into RAM at 0xA0000800 through the EJTAG
        /// instruction path, jumps to it and then hands it the first fast-data word.
        /// </summary>
        public void LoadPELoader()
        {
            // code to load pe loader and execute it

            // set up the bus matrix RAM partitions
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C04BF88u); // lui a0, 0xBF88
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34842000u); // ori a0, a0, 0x2000
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C05001Fu); // lui a1, 0x001F
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34A50040u); // ori a1, a1, 0x0040
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC850000u); // sw a1, 0x0000(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34050800u); // ori a1, zero, 0x0800
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC850010u); // sw a1, 0x0010(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x8C850040u); // lw a1, 0x0040(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC850020u); // sw a1, 0x0020(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC850030u); // sw a1, 0x0030(a0)

            // RAM address the loader is written to
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C04A000u); // lui a0, 0xA000
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34840800u); // ori a0, a0, 0x0800

            // load code - upper and lower half of each word per iteration
            int i = 0;

            // PELoader holds two 16-bit halves per instruction, so its length must stay even or
            // the second read runs past the end.
            while (i < PELoader.Length)
            {
                // The halves are merged into a2 with lui then ori; only the lower 16 bits of each
                // array value may be set, otherwise they spill into the opcode.
                Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C060000u | PELoader[i++]); // lui a2, upper
                Console.WriteLine($"PELoader {i}/{PELoader.Length}");
                Pic32ProgrammerAdapter.pic32.XferInstruction(0x34C60000u | PELoader[i++]); // ori a2, a2, lower
                Console.WriteLine($"PELoader {i}/{PELoader.Length}");

                // This store and increment run once per loaded word.
                Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC860000u); // sw a2, 0x0000(a0)
                Pic32ProgrammerAdapter.pic32.XferInstruction(0x24840004u); // addiu a0, a0, 0x0004
            }

            // Start the PE loader
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C19A000u); // lui t9, 0xA000
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x37390800u); // ori t9, t9, 0x0800
            // From here on execution continues in the loaded routine, so the following transfers
            // go over FASTDATA instead of as instructions.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x03200008u); // jr t9

            // program data
            Pic32ProgrammerAdapter.pic32.SendCommand(5/*CONTROL*/, Etap.FastData);

            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000);
            // 0xDEAD matches the value the loader puts into a3 as its first instruction, and its
            // main loop compares each fast-data word with that register.
            Pic32ProgrammerAdapter.pic32.XferFastData(0xDEAD0000);  // shift this is now pe command
        }

        /// <summary>
        /// Issues the MCHP erase command and polls until the controller is idle; true on
        /// completion, false after about 1.1 s without it.
        /// </summary>
        public bool ChipErase()
        {
            pic32.SendCommand(5/*Command*/, Mtap.SwMtap); // adp5
            pic32.SendCommand(5/*Command*/, Mtap.Command); // adp5
            pic32.XferData(8/*Addr*/, Mchp.Erase);

            // Short pause so the first status read comes after the erase has started and reports
            // it busy.
            Thread.Sleep(1);

            int n = 0;
            while (true) // wait until we are ready?
            {
                Pic32Status.StatusVal = pic32.XferData(8/*Addr*/, Mchp.Status);

                if (!Pic32Status.FCBUSY && Pic32Status.CFGRDY)
                {
                    return true;
                }
                if (n > 10)
                {
                    return false; //time out
                }
                // pause
                Thread.Sleep(100);
                ++n;
            }
        }

        /// <summary>
        /// Initialises the adapter, reads the ID, erases the chip, enters serial execution and
        /// writes each data record of the hex file one word at a time; throws if initialisation,
        /// the status check or the erase fails.
        /// </summary>
        public void Connect()
        {
            if (!pic32.Intialize())
            {
                throw new Exception("failed to initialise");
            }

            if (CheckDeviceStatus())
            {
                uint idCode = GetIdCodeRegister();


                // Drops the top four bits of the ID code so that the table keys match.
                uint devID = idCode & 0xFFFFFFF;
                DevId = devID;
                if (knownPic32.ContainsKey(devID))
                {
                    Pic32 device = knownPic32[devID];
                }

                // Erase runs before serial execution mode is entered, because only the MTAP path,
                // not the ETAP path, accepts the erase command.
                if (!ChipErase())
                {
                    throw new Exception("failed to erase");
                }
                if (EnterSerialExecMode())
                {
                    LoadPELoader();

                    string[] text = System.IO.File.ReadAllLines(@"C:\microchip_solutions_v2013-06-15\USB\Device - WinUSB - Generic Driver Demo\Firmware\MPLAB.X\dist\PIC32MX795F512L_PIM\production\MPLAB.X.production.hex");
                    // Groups: 1 byte count, 2 16-bit address, 3 record type, 4 data, 5 checksum.
                    // Group 4 is greedy, and the checksum takes the last byte.
                    Regex re = new Regex(@"^:([0-9a-fA-F]{2})([0-9a-fA-F]{4})([0-9a-fA-F]{2})([0-9a-fA-F]*)([0-9a-fA-F]{2})$", RegexOptions.IgnoreCase);

                    uint upperAddress = 0;
                    int count = 0;
                    foreach (var val in text)
                    {
                        Console.WriteLine($"programming {count++}/{text.Length}");
                        Match m = re.Match(val);
                        if (m.Success)
                        {
                            string s = m.Groups[0].ToString();
                            // Drops the leading colon and the two checksum characters, leaving
                            // count, address, type and data for the sum.
                            string data = s.Substring(1, s.Length - 3);

                            byte sum = HexFileParser.CRC(HexFileParser.StringToBytes(data));
                            byte chksum = HexFileParser.StringToBytes(m.Groups[5].ToString())[0];
                            // A valid record sums to zero modulo 256 including its checksum; for
                            // example a sum of 0xF3 with checksum 0x0D gives 0x00.
                            byte crc = (byte)(sum + chksum);

                            HexFileParser.RecordType verb = (HexFileParser.RecordType)HexFileParser.StringToBytes(m.Groups[3].ToString())[0];

                            if (crc == 0)
                            {
                                switch (verb)
                                {
                                    case HexFileParser.RecordType.ExtLinAddress:
                                        // The extended linear address supplies bits 16 to 31, so
                                        // 0x1D00 makes later data addresses start at 0x1D000000.
                                        upperAddress = HexFileParser.DecodeAddress(m.Groups[4].ToString()) << 16;
                                        break;
                                    case HexFileParser.RecordType.Data:
                                        uint location = upperAddress + HexFileParser.DecodeAddress(m.Groups[2].ToString());
                                        byte[] d = HexFileParser.StringToBytes(m.Groups[4].ToString());
                                        // Words are taken little-endian, four bytes at a time; the
                                        // record length has to be a multiple of four or ToUInt32
                                        // goes past the array end.
                                        for (int i = 0; i < d.Length; i += 4)
                                        {
                                            // Word programming takes its value from NVMDATA, which
                                            // DownloadData sets, so this call has to come first.
                                            DownloadData(0, BitConverter.ToUInt32(d, i));
                                            FlashOperation(Pic32ProgrammerAdapter.NVMOp.WriteWord, location + (uint)i, 0);
                                        }
                                        break;
                                    default:
                                        Console.WriteLine($"{verb} {m.Groups[0]}");
                                        break;
                                }
                            }
                        }
                    }
                }
                // Reset runs after a status check that passed, even when serial execution mode
                // could not be entered.
                pic32.Reset();
            }
            else
            {
                throw new Exception("failed to connect");
            }
        }

        /// <summary>
        /// Runs an NVM operation by streaming instructions: sets NVMCON, NVMADDR and NVMSRCADDR,
        /// waits for low-voltage detect to clear, unlocks, starts, waits for WR to clear, and
        /// returns NVMCON read back through FASTDATA.
        /// </summary>
        public uint FlashOperation(byte nvmop, uint flashAddr, uint ramAddr)
        {
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000);  // nop

            // NVMCON base address
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C04BF80u); // lui a0, 0xBF80
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3484F400u); // ori a0, a0, 0xF400

            // operation, WR and WREN values
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34054000u + nvmop); // ori a1, zero, 0x4000 + nvmop
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34068000u); // ori a2, zero, 0x8000
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x34074000u); // ori a3, zero, 0x4000

            // unlock keys
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C11AA99u); // lui s1, 0xAA99
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x36316655u); // ori s1, s1, 0x6655
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C125566u); // lui s2, 0x5566
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x365299AAu); // ori s2, s2, 0x99AA

            // flash address
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C080000u + (flashAddr >> 16)); // lui t0, upper
            // Bit 15 of the lower half carries straight into ori without sign extension, so the
            // full 32-bit address is kept.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x35080000u + (flashAddr & 0xFFFF)); // ori t0, t0, lower
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC880020u); // sw t0, 0x0020(a0)

            // RAM source address
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C100000u); // lui s0, 0x0000
            // ramAddr must fit in 16 bits; larger values would corrupt the ori opcode.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x36100000u + ramAddr); // ori s0, s0, ramAddr
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC900040u); // sw s0, 0x0040(a0)

            // set up the operation and wait for low voltage detect to clear
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC850000u); // sw a1, 0x0000(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x8C880000u); // lw t0, 0x0000(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x31080800u); // andi t0, t0, 0x0800
            // Each branch is followed by a nop that fills its delay slot.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x1500FFFDu); // bne t0, zero, -3
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop

            // unlock and start the operation
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC910010u); // sw s1, 0x0010(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC920010u); // sw s2, 0x0010(a0)
            // Writing 0x8000 to the NVMCON SET register sets WR and starts the operation.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC860008u); // sw a2, 0x0008(a0)

            // wait for WR to clear
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x8C880000u); // lw t0, 0x0000(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x01064024u); // and t0, t0, a2
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x1500FFFDu); // bne t0, zero, -3
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop

            // clear WREN
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC870004u); // sw a3, 0x0004(a0)

            // pass NVMCON back through fastdata
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x8C880000u); // lw t0, 0x0000(a0)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C13FF20u); // lui s3, 0xFF20
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x36730000u); // ori s3, s3, 0x0000
            // The store to 0xFF200000 puts NVMCON on the fast-data register so that the host can
            // shift it out.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAE680000u); // sw t0, 0x0000(s3)
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x00000000u); // nop

            Pic32ProgrammerAdapter.pic32.SendCommand(5 /*CONTROL*/, Etap.FastData); //cntrl

            return Pic32ProgrammerAdapter.pic32.XferFastData(0x00000000); // read from FastData shift transition shift this is now return value
        }

        /// <summary>
        /// Writes the word to RAM at 0xA0000000 + ramAdd and also to NVMDATA, which is the register
        /// word programming uses.
        /// </summary>
        public void DownloadData(ushort ramAdd, uint data)
        {
            // load data word into ram
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C10A000u); // lui s0, 0xA000
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x36100000u); // ori s0, s0, 0x0000

            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C080000u + (data >> 16)); // lui t0, upper
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x35080000u + (data & 0xFFFF)); // ori t0, t0, lower

            // ramAdd goes into the 16-bit store offset, so values of 0x8000 and up count as
            // negative offsets.
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAE080000u + ramAdd); // sw t0, ramAdd(s0)

            // store the word in NVMDATA
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3C04BF80u); // lui a0, 0xBF80
            Pic32ProgrammerAdapter.pic32.XferInstruction(0x3484F400u); // ori a0, a0, 0xF400
            Pic32ProgrammerAdapter.pic32.XferInstruction(0xAC880030u); // sw t0, 0x0030(a0)
        }

        public void Release()
        {
            pic32.Release();
        }

        public void Reset()
        {
            pic32.Reset();
        }


        public uint GetIdCodeRegister()
        {
            pic32.SendCommand(5/*Command*/, Mtap.IdCode); // adp5

            // read the ID code from the 32-bit ID register
            return pic32.XferData(32/*Addr*/, 0);
        }

        /// <summary>
        /// Needs CPS set, which means code protection is off; otherwise it returns false before
        /// switching to ETAP.
        /// </summary>
        public bool EnterSerialExecMode()
        {
            pic32.SendCommand(5/*Command*/, Mtap.SwMtap); // adp5
            pic32.SendCommand(5/*Command*/, Mtap.Command); // adp5

            Pic32Status.StatusVal = pic32.XferData(8/*Addr*/, Mchp.Status);

            if (!Pic32Status.CPS)
            {
                return false;
            }

            pic32.SendCommand(5/*Command*/, Mtap.SwEtap);
            // EJTAGBOOT has to be selected before the reset is released so that the core starts in
            // debug mode.
            pic32.SendCommand(5/*Command*/, Etap.EjtagBoot); // reset clear to cause ejtagboot (sce)
            pic32.SetMclr(true); // release device reset

            return true;
        }

        public void ExitTestMode()
        {
            pic32.SetMode(5, 31);
            pic32.SetMclr(false);
        }

        /// <summary>
        /// Loads the word at addr and puts it on the fast-data register, then shifts it out; this
        /// assumes serial execution mode is already active.
        /// </summary>
        public uint ReadFlashData(uint addr)
        {
            // read from flash location

            // fastdata address
            pic32.XferInstruction(0x3C13FF20u);  // lui s3, 0xFF20
            pic32.XferInstruction(0x36730000u);  // ori s3, s3, 0x0000

            pic32.XferInstruction(0x3C080000u + (addr >> 16));  // lui t0, upper
            pic32.XferInstruction(0x35080000u + (addr & 65535));  // ori t0, t0, lower

            pic32.XferInstruction(0x8D090000u);  // lw t1, 0x0000(t0)
            pic32.XferInstruction(0xAE690000u);  // sw t1, 0x0000(s3)
            pic32.SendCommand(5/*CONTROL*/, Etap.FastData);

            return pic32.XferFastData(0x00000000); // read from FastData
        }

        // PE loader, upper and lower half of each instruction
        private static uint[] PELoader =
        {
            0x3C07, 0xDEAD,
            0x3C06, 0xFF20,
            0x3C05, 0xFF20,
            0x8CC4, 0x0000,
            0x8CC3, 0x0000,
            0x1067, 0x000B,
            0x0000, 0x0000,
            0x1060, 0xFFFB,
            0x0000, 0x0000,
            0x8CA2, 0x0000,
            0x2463, 0xFFFF,
            0xAC82, 0x0000,
            0x2484, 0x0004,
            0x1460, 0xFFFB,
            0x0000, 0x0000,
            0x1000, 0xFFF3,
            0x0000, 0x0000,
            0x3C02, 0xA000,
            0x3442, 0x0900,
            0x0040, 0x0008,
            0x0000, 0x0000
        };
    }

}
