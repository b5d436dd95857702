/*
 * Models one DS1822 temperature sensor: its 64-bit ID, raw temperature, TH and TL alarm bytes and
 * configuration byte. TH and TL also serve as a tag for where the sensor sits.
 * GetSensorTypeFromRegisters derives the SensorType from them, and PutSensorTypeToRegisters writes
 * it back. So setting Sensor rewrites TH and TL, and setting TH or TL re-derives Sensor. The
 * temperature is kept as a signed count of 1/16 degree and is only scaled when read.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Devices.OneWire
{
    public class DS1822
    {
        /// <summary>
        /// MFL0 to MFL3 must stay consecutive, because both register conversions do arithmetic on
        /// their offset from MFL0.
        /// </summary>
        public enum SensorType
        {
            MainBoard,
            Underpole,
            MFL0,
            MFL1,
            MFL2,
            MFL3,
            NotSet
        }

        private UInt64 _ID = 0;
        private byte _Conf = 0;
        private SensorType _sensorType = SensorType.NotSet;

        // Temperature
        private Int16 _TemperatureInt = 0;

        // Limits
        private byte _TH=0, _TL=0;

        public DS1822()
        {

        }

        public DS1822( UInt64 ID, Int16 Temperature, byte TL, byte TH,  byte Conf)
        {
            _ID = ID;
            _TemperatureInt = Temperature;
            _TH = TH;
            _TL = TL;
            _Conf = Conf;
            GetSensorTypeFromRegisters();
        }

        /// <summary>
        /// TH 0 with TL 0 or 1 gives MainBoard or Underpole, and TH 1 with TL 0 to 3 gives MFL0 to
        /// MFL3. Every other pair gives NotSet. Example: TH=1, TL=2 gives 2 + MFL0 = MFL2.
        /// </summary>
        private void GetSensorTypeFromRegisters()
        {
            if (_TH == 0)
            {
                if (_TL == 0)
                    _sensorType = SensorType.MainBoard;
                else if (_TL == 1)
                    _sensorType = SensorType.Underpole;
                else
                    _sensorType = SensorType.NotSet;
            }
            else if (_TH == 1 && _TL < 4)
                _sensorType = (SensorType)(_TL + (int)SensorType.MFL0);
            else
                _sensorType = SensorType.NotSet;
        }

        /// <summary>
        /// This is the inverse of GetSensorTypeFromRegisters. For NotSet only TH is changed, to
        /// 0xff, which the decoder maps back to NotSet whatever TL holds, so the type round-trips.
        /// </summary>
        private void PutSensorTypeToRegisters()
        {
            switch (_sensorType)
            {
                case SensorType.MainBoard:
                    _TH = 0;
                    _TL = 0;
                    break;
                case SensorType.Underpole:
                    _TH = 0;
                    _TL = 1;
                    break;
                case SensorType.MFL0:
                case SensorType.MFL1:
                case SensorType.MFL2:
                case SensorType.MFL3:
                    _TH = 1;
                    _TL = (byte)(_sensorType - SensorType.MFL0);
                    break;
                default:
                    _TH = 0xff;
                    break;
            }
        }

        public SensorType Sensor
        {
            get
            {
                return _sensorType;
            }
            set
            {
                _sensorType = value;
                PutSensorTypeToRegisters();
            }
        }

        public String ID
        {
            get
            {
                // The result is always 16 uppercase hex digits, zero-padded, so 0x28 becomes
                // 0000000000000028.
                return string.Format("{0:X16}", _ID);
            }
            set
            {
                // Parsed as hex, as the getter returns 16 hex digits, so a string taken from the
                // getter parses back to the same value.
                _ID = UInt64.Parse(value, System.Globalization.NumberStyles.HexNumber);
            }
        }

        public double Temperature
        {
            get
            {
                // Example: a raw value of 401 (0x0191) reads as 25.0625, and negative raw values
                // give negative degrees.
                return _TemperatureInt/16.0;
            }
            set
            {

            }
        }

        public int TH
        {
            get
            {
                // Returns the limit as a signed degree value. GetTH gives the raw byte instead.
                return ConvertLimitToTemp(_TH);
            }
            set
            {
                // The cast keeps only the low 8 bits, so -2 is stored as 0xFE and reads back as
                // -2. Each write re-derives Sensor from the new pair.
                _TH= (byte )value;
                GetSensorTypeFromRegisters();
            }
        }

        public int TL
        {
            get
            {
                return ConvertLimitToTemp(_TL);
            }
            set
            {
                _TL = (byte)value;
                GetSensorTypeFromRegisters();
            }
        }

        public byte Conf
        {
            get
            {
                return _Conf;
            }
            set
            {
                _Conf = value;
            }
        }

        public UInt64 GetID() { return _ID; }
        public void SetID( UInt64 id ) { _ID = id; }

        public void SetTH( byte th ) 
        { 
            _TH = th;
            GetSensorTypeFromRegisters();
        }
        public byte GetTH() { return _TH; }
        public void SetTL( byte TL ) 
        { 
            _TL = TL;
            GetSensorTypeFromRegisters();
        }
        public byte GetTL() { return _TL; }
        /// <summary>
        /// BitConverter uses machine byte order, so on a little-endian host TLSB becomes the low
        /// byte. For example, 0x91 and 0x01 give 401.
        /// </summary>
        public void SetT( byte TLSB, byte TMSB) 
        {
            List<Byte> i = new List<byte>();
            i.Add(TLSB);
            i.Add(TMSB);
            _TemperatureInt = BitConverter.ToInt16(i.ToArray(), 0);
        }

        /// <summary>
        /// Reads the byte as two's complement: 0xFE gives 126 - 128 = -2, while 0x7F stays 127.
        /// </summary>
        private int ConvertLimitToTemp( byte T)
        {
            if ((T & 0x80) != 0)
            {
                return (T & 0x7F) - 128;
            }
            else
                return T;
        }

    }
}
