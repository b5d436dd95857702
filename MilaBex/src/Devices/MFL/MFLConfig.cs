using System;
using System.IO;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// Settings of the MFL scanner head: the batches (sensor groups) it reads, their gains and
    /// biases, the sensor order and the sample mode. ToBytes/FromBytes give the byte form that is
    /// kept in calibration files.
    /// </summary>
    [Serializable]
    public class MFLConfig
    {
        public byte NoOfBatches = 4;
        public ushort[] BatchSize = { 64, 64, 64, 64 };
        public ushort[] Gain = new ushort[4];
        public byte[] Bias = new byte[4];
        public byte[] SensorChannels = new byte[256];
        public byte SampleMode;
        public byte ChannelStart;
        public byte ChannelEnd = 255;
        public byte BiasFinished;
        public int PreferredScanWidth = 300;

        /// <summary>
        /// Sensors left out at each edge of every 64-sensor batch: those before ChannelStart
        /// within its batch.
        /// </summary>
        public int ChannelsToRemove()
        {
            var batchSize = BatchSize.Length > 0 && BatchSize[0] > 0 ? BatchSize[0] : 64;
            return Math.Min(batchSize / 2, ChannelStart % batchSize);
        }

        /// <summary>
        /// Sensors left out at each edge of every batch for a track narrower than the 300 mm
        /// scan head: those outside the track, at least ChannelsToRemove().
        /// </summary>
        public int ChannelsToRemove(int trackWidth)
        {
            const int scanheadWidth = 300;
            var batchSize = BatchSize.Length > 0 && BatchSize[0] > 0 ? BatchSize[0] : 64;
            var outside = Math.Max(0, scanheadWidth - trackWidth) * batchSize / (2 * scanheadWidth);
            return Math.Min(batchSize / 2, Math.Max(ChannelsToRemove(), outside));
        }

        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(NoOfBatches);
                WriteArray(writer, BatchSize);
                WriteArray(writer, Gain);
                writer.Write(Bias.Length);
                writer.Write(Bias);
                writer.Write(SensorChannels.Length);
                writer.Write(SensorChannels);
                writer.Write(SampleMode);
                writer.Write(ChannelStart);
                writer.Write(ChannelEnd);
                writer.Write(BiasFinished);
                writer.Write(PreferredScanWidth);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The configuration held in the bytes, or null for no bytes.
        /// </summary>
        public static MFLConfig FromBytes(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var config = new MFLConfig();
                config.NoOfBatches = reader.ReadByte();
                config.BatchSize = ReadArray(reader);
                config.Gain = ReadArray(reader);
                config.Bias = reader.ReadBytes(reader.ReadInt32());
                config.SensorChannels = reader.ReadBytes(reader.ReadInt32());
                config.SampleMode = reader.ReadByte();
                config.ChannelStart = reader.ReadByte();
                config.ChannelEnd = reader.ReadByte();
                config.BiasFinished = reader.ReadByte();
                config.PreferredScanWidth = reader.ReadInt32();
                return config;
            }
        }

        private static void WriteArray(BinaryWriter writer, ushort[] values)
        {
            writer.Write(values.Length);
            foreach (var value in values)
                writer.Write(value);
        }

        private static ushort[] ReadArray(BinaryReader reader)
        {
            var values = new ushort[reader.ReadInt32()];
            for (var i = 0; i < values.Length; i++)
                values[i] = reader.ReadUInt16();
            return values;
        }
    }

    /// <summary>
    /// How a calibration was made; stored as an int in calibration files.
    /// </summary>
    public enum CalibrationType
    {
        AutoBias,
        Full,
        MFLAxial,
        NAW,
        V2
    }
}
