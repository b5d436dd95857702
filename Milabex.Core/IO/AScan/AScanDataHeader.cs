using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Milabex.IO.AScan
{
    /// <summary>
    /// Header of an A-scan file: the shape of the sample data (kept in the file "&lt;path&gt;_DATA")
    /// and the gates set up when the data was recorded. Written by the importers, read by the A-scan readers.
    /// </summary>
    public class AScanDataHeader
    {
        private const string Signature = "ZASH";
        private const int FormatVersion = 1;

        public AScanDataHeader()
        {
            DataDimensionSizes = new int[0];
            Gates = new List<AScanGateInfo>();
        }

        /// <summary>Bits per sample.</summary>
        public int DataPointSize { get; set; }
        public int DataDimensionCount { get; set; }
        /// <summary>Size of each dimension; the last is the number of samples of one A-scan.</summary>
        public int[] DataDimensionSizes { get; set; }
        /// <summary>Samples to show.</summary>
        public int DisplayWindow { get; set; }
        /// <summary>Sample rate code (0..3 = 50, 25, 12.5, 6.25 MHz; see Milabex.DSP.SampleRate).</summary>
        public int SampleRate { get; set; }
        /// <summary>Sample rate in MHz where the device gives it; 0 when <see cref="SampleRate"/> holds a code.</summary>
        public double SampleRateMHz { get; set; }
        public List<AScanGateInfo> Gates { get; set; }

        public static void Write(AScanDataHeader header, Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(Encoding.ASCII.GetBytes(Signature));
                writer.Write(FormatVersion);
                writer.Write(header.DataPointSize);
                writer.Write(header.DataDimensionCount);
                int[] sizes = header.DataDimensionSizes ?? new int[0];
                writer.Write(sizes.Length);
                foreach (int size in sizes)
                    writer.Write(size);
                writer.Write(header.DisplayWindow);
                writer.Write(header.SampleRate);
                writer.Write(header.SampleRateMHz);
                List<AScanGateInfo> gates = header.Gates ?? new List<AScanGateInfo>();
                writer.Write(gates.Count);
                foreach (AScanGateInfo gate in gates)
                    WriteGate(writer, gate);
            }
        }

        public static AScanDataHeader Read(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != Signature)
                    throw new InvalidDataException("Not an A-scan header");
                int version = reader.ReadInt32();
                if (version != FormatVersion)
                    throw new InvalidDataException("Unknown A-scan header version " + version);

                var header = new AScanDataHeader();
                header.DataPointSize = reader.ReadInt32();
                header.DataDimensionCount = reader.ReadInt32();
                header.DataDimensionSizes = new int[reader.ReadInt32()];
                for (int i = 0; i < header.DataDimensionSizes.Length; i++)
                    header.DataDimensionSizes[i] = reader.ReadInt32();
                header.DisplayWindow = reader.ReadInt32();
                header.SampleRate = reader.ReadInt32();
                header.SampleRateMHz = reader.ReadDouble();
                int gateCount = reader.ReadInt32();
                for (int i = 0; i < gateCount; i++)
                    header.Gates.Add(ReadGate(reader));
                return header;
            }
        }

        private static void WriteGate(BinaryWriter writer, AScanGateInfo gate)
        {
            writer.Write(gate.Name ?? string.Empty);
            writer.Write(gate.Color ?? string.Empty);
            writer.Write(gate.IsActive);
            writer.Write((int)gate.Type);
            writer.Write(gate.GateStartX);
            writer.Write(gate.GateEndX);
            writer.Write(gate.GateStartY);
            writer.Write(gate.GateEndY);
            writer.Write(gate.Width);
            writer.Write(gate.IsTracking);
            writer.Write(gate.IndexOfGateToMeasureFrom);
            writer.Write(gate.IndexOfGateToSubtract);
            writer.Write(gate.IndexOfGateToAdd);
            writer.Write(gate.IndexOfGateToCompareMin);
            writer.Write(gate.IndexOfGateToCompareMax);
            writer.Write(gate.IndexOfGateToCalculateRatio);
            writer.Write((int)gate.MathOperation);
            writer.Write(gate.MathOperationOffset);
            writer.Write(gate.OffsetForPeak);
            writer.Write(gate.FlankOffset);
            writer.Write(gate.FlankToSelect);
            writer.Write(gate.FlankFloatingGateOn);
            writer.Write(gate.FlankFloatingGateLevel);
            writer.Write(gate.FlankFloatingInitPercentHeight);
            writer.Write(gate.FlankFloatingLimit);
            writer.Write(gate.DynamicPeakSelection);
            writer.Write(gate.Velocity);
            writer.Write(gate.InterfaceTriggerEnabled);
            writer.Write(gate.MeasureIndex);
            writer.Write(gate.PreviousGateValue);
            writer.Write(gate.PreviousGateIndex);
            writer.Write(gate.MeasurementName ?? string.Empty);
        }

        private static AScanGateInfo ReadGate(BinaryReader reader)
        {
            var gate = new AScanGateInfo();
            gate.Name = reader.ReadString();
            gate.Color = reader.ReadString();
            gate.IsActive = reader.ReadBoolean();
            gate.Type = (AScanGateType)reader.ReadInt32();
            gate.GateStartX = reader.ReadDouble();
            gate.GateEndX = reader.ReadDouble();
            gate.GateStartY = reader.ReadDouble();
            gate.GateEndY = reader.ReadDouble();
            gate.Width = reader.ReadDouble();
            gate.IsTracking = reader.ReadBoolean();
            gate.IndexOfGateToMeasureFrom = reader.ReadInt32();
            gate.IndexOfGateToSubtract = reader.ReadInt32();
            gate.IndexOfGateToAdd = reader.ReadInt32();
            gate.IndexOfGateToCompareMin = reader.ReadInt32();
            gate.IndexOfGateToCompareMax = reader.ReadInt32();
            gate.IndexOfGateToCalculateRatio = reader.ReadInt32();
            gate.MathOperation = (AScanMathOperation)reader.ReadInt32();
            gate.MathOperationOffset = reader.ReadDouble();
            gate.OffsetForPeak = reader.ReadDouble();
            gate.FlankOffset = reader.ReadDouble();
            gate.FlankToSelect = reader.ReadInt32();
            gate.FlankFloatingGateOn = reader.ReadBoolean();
            gate.FlankFloatingGateLevel = reader.ReadDouble();
            gate.FlankFloatingInitPercentHeight = reader.ReadDouble();
            gate.FlankFloatingLimit = reader.ReadDouble();
            gate.DynamicPeakSelection = reader.ReadDouble();
            gate.Velocity = reader.ReadDouble();
            gate.InterfaceTriggerEnabled = reader.ReadBoolean();
            gate.MeasureIndex = reader.ReadDouble();
            gate.PreviousGateValue = reader.ReadDouble();
            gate.PreviousGateIndex = reader.ReadDouble();
            string measurementName = reader.ReadString();
            gate.MeasurementName = measurementName.Length == 0 ? null : measurementName;
            return gate;
        }
    }
}
