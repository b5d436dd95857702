/*
 * Defines the two messages exchanged with the external filter process and how each is packed.
 * Every field is written with a SerializationWriter into one byte array stored under the key
 * "data", and the deserialization constructor reads it back in exactly the same order. Each
 * message starts with its format version; only V1 is read, and any other version leaves every
 * later field at its default. A field change must be made to the write and the read together, in
 * the same position.
 */
using System;
using System.Runtime.Serialization;
using FastSerializer.Serialization;

using MilaBex.FileFormats.FMTank;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    public class SandboxInput : ISerializable
    {
        /// <summary>
        /// Has no default here; the host sets it to FileFormat.Version before sending.
        /// </summary>
        public FileFormatVersion FileFormatVersion;

        public double[,] Data;
        public ConfigDetails Config;
        public bool OverrideByteSave;
        public decimal Thickness;
        public int FilterLength;
        public int ChannelsToDisable;
        public string TopBottomSettingsFile;

        public SandboxInput()
        {
        }

        public SandboxInput(SerializationInfo info, StreamingContext context)
        {
            using (var reader = new SerializationReader((byte[])info.GetValue("data", typeof(byte[]))))
            {
                FileFormatVersion = (FileFormatVersion)reader.ReadInt32();

                switch (FileFormatVersion)
                {
                    case FileFormatVersion.V1:
                        Config = (ConfigDetails)reader.ReadObject();
                        Thickness = reader.ReadDecimal();
                        OverrideByteSave = reader.ReadBoolean();

                        int rows = reader.ReadInt32(), cols = reader.ReadInt32();

                        // A null array is written as 0 by 0, and any dimension below 1 is read
                        // back as a null array with no values read.
                        if (rows < 1 || cols < 1)
                        {
                            Data = null;
                        }
                        else
                        {
                            Data = new double[rows, cols];

                            for (var i = 0; i < rows; i++)
                            {
                                for (var j = 0; j < cols; j++)
                                {
                                    Data[i, j] = reader.ReadDouble();
                                }
                            }
                        }
                        FilterLength = reader.ReadInt32();
                        ChannelsToDisable = reader.ReadInt32();
                        TopBottomSettingsFile = reader.ReadString();
                        break;
                    default:
                        return;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = new SerializationWriter())
            {
                writer.Write((int)FileFormatVersion);
                writer.WriteObject(Config);
                writer.Write(Thickness);
                writer.Write(OverrideByteSave);

                if (Data == null)
                {
                    writer.Write(0);
                    writer.Write(0);
                }
                else
                {
                    writer.Write(Data.GetLength(0));
                    writer.Write(Data.GetLength(1));

                    // Values are written row by row, matching the reader. A 2 by 3 array is stored
                    // as 2, then 3, then six doubles in the order [0,0], [0,1], [0,2], [1,0],
                    // [1,1], [1,2].
                    for (var rows = 0; rows < Data.GetLength(0); rows++)
                    {
                        for (var cols = 0; cols < Data.GetLength(1); cols++)
                        {
                            writer.Write(Data[rows, cols]);
                        }
                    }
                }
                writer.Write(FilterLength);
                writer.Write(ChannelsToDisable);
                writer.Write(TopBottomSettingsFile);

                info.AddValue("data", writer.ToArray());
            }
        }
    }

    [Serializable]
    public class SandboxOutput : ISerializable
    {
        /// <summary>
        /// Starts at the current version for outgoing messages; the deserialization constructor
        /// overwrites it with the version read from the stream.
        /// </summary>
        public FileFormatVersion FileFormatVersion = FileFormat.Version;

        public FilterSandbox Sandbox;
        public int MinimumDataLength;
        public bool Success;
        public Exception RunException;

        public SandboxOutput()
        {
        }

        public SandboxOutput(SerializationInfo info, StreamingContext context)
        {
            using (var reader = new SerializationReader((byte[])info.GetValue("data", typeof(byte[]))))
            {
                FileFormatVersion = (FileFormatVersion)reader.ReadInt32();

                switch (FileFormatVersion)
                {
                    case FileFormatVersion.V1:
                        MinimumDataLength = reader.ReadInt32();
                        Success = reader.ReadBoolean();
                        // The sandbox is in the stream only when Success was written as true, so
                        // the reader must test Success before reading an object.
                        Sandbox = Success ? (FilterSandbox)reader.ReadObject() : null;

                        // A flag comes before the exception, so an absent exception is read as
                        // null without reading an object.
                        var runException = reader.ReadBoolean();
                        RunException = runException ? (Exception)reader.ReadObject() : null;
                        break;
                    default:
                        return;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = new SerializationWriter())
            {
                writer.Write((int)FileFormatVersion);
                writer.Write(MinimumDataLength);
                writer.Write(Success);

                // Writing the sandbox only on success keeps the stream in step with the
                // constructor, which reads it only when Success is true.
                if (Success)
                {
                    writer.WriteObject(Sandbox);
                }

                writer.Write(RunException != null);
                if (RunException != null)
                {
                    writer.WriteObject(RunException);
                }

                info.AddValue("data", writer.ToArray());
            }
        }
    }
}
