/*
 * Opens a data file through the RDTiff data access library and exposes its channels, beams, gates
 * and data groups to the importer. The constructor opens the file, and Dispose closes it again.
 * GetDataGroup finds a data group by gate type and data group type. GetCScan and GetAScan read
 * data through it. GetGateInfos first finds the Main gate's start and sample count, then turns
 * each Synchro, A, B, C or D gate into an AScanGateInfo through ConvertGateInfo. AddTags copies
 * channel 1 settings into scan tags. All library collections are walked from index 1 up to Count.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Milabex.IO.AScan;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Minoza.Services.Importers
{
    public class RDTiffWrapper : IDisposable
    {
        public RDTiffDataFile.IRDTiffDataFile DataFile;
        /// <summary>
        /// ARGB colour strings, picked by the gate's position i modulo 6. Because i starts at 1,
        /// the first gate gets "#ff0000ff" and the sixth gate wraps to "#ffff0000".
        /// </summary>
        private List<string> gateColors = new List<string>{ "#ffff0000", "#ff0000ff", "#ff00ff00", "#ff00ffff", "#ffff00ff", "#ffffff00" };
        private string filePath;
        /// <summary>
        /// Multiplies lengths into millimetres for the tags and divides the material sound
        /// velocity, so 5900 becomes 5.9.
        /// </summary>
        private const double MtoMM = 1000;

        /// <summary>
        /// The library collections are indexed from 1, so the first channel and beam are number 1.
        /// </summary>
        public const int DEFAULT_BEAM = 1;
        public const int DEFAULT_CHANNEL = 1;


        /// <summary>
        /// filePath is stored only once OpenFile succeeds. Any exception from opening is replaced
        /// by an IOException carrying a fixed message.
        /// </summary>
        public RDTiffWrapper(string filePath)
        {
            RDTiffDataAccess.IRDTiffData tiffDataAccess = new RDTiffDataAccess.RDTiffDataClass();
            DataFile = tiffDataAccess.RDTiffDataFile;

            try
            {
                DataFile.OpenFile(filePath);
                this.filePath = filePath;
            }
            catch(Exception)
            {
                throw new IOException("Error Opening File! MINOZA Key installed?");
            }
        }

        /// <summary>
        /// Gate and data group types are compared by their int values, because the library uses its
        /// own enums. The first match wins. ThicknessGate and SoftI share the value 10, so asking
        /// for either matches the same gates. If nothing matches, it throws.
        /// </summary>
        public RDTiffDefinition.DataGroup GetDataGroup(int channelNumber, int beamNumber, OmniScanGateType importGate, OmniScanDataGroupType importDataGroup)
        {
            var gates = DataFile.Channels[channelNumber].Beams[beamNumber].Gates;
            for(int i = 1; i <= gates.Count; i++)
            {
                if((int)gates[i].Type == (int)importGate)
                {
                    RDTiffDefinition.Gate itemGate = gates[i];
                    for(int j = 1; j <= itemGate.DataGroups.Count; j++)
                    {
                        RDTiffDefinition.DataGroup itemDataGroup = itemGate.DataGroups[j];
                        if((int)itemDataGroup.Type == (int)importDataGroup)
                        {
                            return itemDataGroup;
                        }
                    }
                }
            }

            throw new Exception($"Can't find data group {importDataGroup} in gate {importGate}");
        }

        public float[] GetCScan(OmniScanGateType importGate, OmniScanDataGroupType importDataGroup, out RDTiffDefinition.DataGroup dataGroup, out byte[] error)
        {
            return GetCScan(DEFAULT_CHANNEL, DEFAULT_BEAM, importGate, importDataGroup, out dataGroup, out error);
        }

        /// <summary>
        /// ReadData and GetDataErrorBuffer return object, so these casts throw InvalidCastException
        /// if the group holds other element types. dataGroup is passed out so callers can read the
        /// group's metadata alongside the values.
        /// </summary>
        public float[] GetCScan(int channelNumber, int beamNumber, OmniScanGateType importGate, OmniScanDataGroupType importDataGroup, out RDTiffDefinition.DataGroup dataGroup, out byte[] error)
        {
            dataGroup = GetDataGroup(channelNumber, beamNumber, importGate, importDataGroup);

            object dataValue = dataGroup.DataAccess.ReadData();
            object errorValue = dataGroup.DataAccess.GetDataErrorBuffer();

            error = (byte[])errorValue;
            return (float[])dataValue;
        }

        public List<OmniScanGateInfo> GetGateInfos()
        {
            return GetGateInfos(DEFAULT_CHANNEL, DEFAULT_BEAM);
        }

        /// <summary>
        /// The Main gate gives the offset and length against which every other gate's position is
        /// measured. A beam with no gates skips this loop and leaves the offset and length at 0.
        /// </summary>
        public List<OmniScanGateInfo> GetGateInfos(int channelNumber, int beamNumber)
        {
            var gateList = new List<OmniScanGateInfo>();

            double digitizingFrequency = DataFile.Channels[channelNumber].DigitizingFrequency;

            var channel = DataFile.Channels[channelNumber];
            var gates = DataFile.Channels[channelNumber].Beams[beamNumber].Gates;
            double aScanOffset = 0;
            int aScanLength = 0;

            //Find the AScan Gate (so we can find the ascan offset)
            for (int i = 1; i <= gates.Count; i++)
            {
                var oGate = gates[i];
                if ((int)oGate.Type == (int)OmniScanGateType.Main)
                {
                    aScanOffset = oGate.Start;
                    // The A-scan length is the sample count of the Main gate's first data group.
                    aScanLength = oGate.DataGroups[1].SampleQuantity;
                    break;
                }

                // This is only reached when the last gate is not Main. A Main gate at the last
                // position breaks out of the loop before this check runs.
                if (i == gates.Count)
                    throw new Exception("No A-Scan gate found");
            }

            //Cycle through all gates
            for (int i = 1; i <= gates.Count; i++)
            {
                var oGate = gates[i];

                var returnedGate = new AScanGateInfo();
                bool convertedGate;

                // Only the five listed gate types produce entries; every other gate, Main
                // included, is skipped.
                switch ((OmniScanGateType)(int)oGate.Type)
                {
                    case OmniScanGateType.Synchro:
                    case OmniScanGateType.GateA:
                    case OmniScanGateType.GateB:
                    case OmniScanGateType.GateC:
                    case OmniScanGateType.GateD:
                        // Velocity is stored in the channel's velocity divided by 1000.
                        returnedGate.Velocity = (channel.PartParameters.MaterialSoundVelocity / MtoMM);
                        returnedGate.Type = AScanGateType.Silver;
                        returnedGate.Color = gateColors[i % gateColors.Count];

                        // The Y and X positions are filled in by ConvertGateInfo. Its result
                        // becomes IsWithinAScan, so gates that lie outside the A-scan are still
                        // returned, just flagged.
                        convertedGate = ConvertGateInfo(oGate, channel, aScanOffset, ref returnedGate, aScanLength);
                        gateList.Add(new OmniScanGateInfo { BeamNumber = beamNumber, ChannelNumber = channelNumber, GateType = oGate.Type, AScanGate = returnedGate, IsWithinAScan = convertedGate });

                        break;
                }

            }
            return gateList;
        }

        /// <summary>
        /// Always reads channel 1, whatever channel the scan was imported from. Effective frequency
        /// is frequency divided by compression, so 100 with compression 4 gives 25.
        /// </summary>
        public void AddTags(Scan scan, TagController tagController)
        {
            tagController.AddTag(scan, "Source Type", "Omniscan (CScan)");
            tagController.AddTag(scan, "Source Filename", System.IO.Path.GetFileName(filePath));

            tagController.AddTag(scan, "Notes", "", TagGroup.ScanProcess, TagDataType.LongString, false);

            tagController.AddTag(scan, "Digitizing Frequency", DataFile.Channels[1].DigitizingFrequency.ToString());
            tagController.AddTag(scan, "Compression", DataFile.Channels[1].Compression.ToString());
            tagController.AddTag(scan, "Effective Digitizing Frequency", (DataFile.Channels[1].DigitizingFrequency / DataFile.Channels[1].Compression).ToString());

            tagController.AddTag(scan, "Inspection Type", DataFile.Channels[1].PartParameters.InspectionType.ToString());
            tagController.AddTag(scan, "Material Sound Velocity", DataFile.Channels[1].PartParameters.MaterialSoundVelocity.ToString());
            tagController.AddTag(scan, "Interface Sound Velocity", DataFile.Channels[1].PartParameters.InterfaceSoundVelocity.ToString());
            tagController.AddTag(scan, "Probe Delay", DataFile.Channels[1].PartParameters.ProbeDelay.ToString());
            tagController.AddTag(scan, "Probe Separation (mm)", (DataFile.Channels[1].PartParameters.ProbeSeparation * MtoMM).ToString());
            tagController.AddTag(scan, "Radius (mm)", (DataFile.Channels[1].PartParameters.Radius * MtoMM).ToString());
            tagController.AddTag(scan, "Surface", DataFile.Channels[1].PartParameters.Surface.ToString());
            tagController.AddTag(scan, "Thickness (mm)", (DataFile.Channels[1].PartParameters.Thickness * MtoMM).ToString());

            try
            {
                // A NotImplementedException from PulserVoltage is swallowed, so the tag is left
                // out rather than failing the import.
                tagController.AddTag(scan, "Pulser Voltage", DataFile.Channels[1].PulserVoltage, TagGroup.ScanProcess, TagDataType.Integer);
            }
            catch(NotImplementedException)
            {

            }
        }

        /// <summary>
        /// The gate level percentage maps onto an inverted 0 to 255 Y scale. 100% gives 0, 0% gives
        /// 255, and 80% gives 51.
        /// </summary>
        private bool ConvertGateInfo(RDTiffDefinition.Gate minozaGate, RDTiffDefinition.Channel minozaChannel, double aScanOffset, ref AScanGateInfo ourGate, int aScanLength)
        {
            bool gateWasValid = false;

            double gateValuePercentage = minozaGate.Level;
            double gateValueInAScanPixels = 255 * (1 - (gateValuePercentage / 100d));

            //General settings for gate
            ourGate.IsActive = true;
            ourGate.IndexOfGateToMeasureFrom = 0;
            ourGate.GateStartY = gateValueInAScanPixels;
            ourGate.GateEndY = gateValueInAScanPixels;

            // This converts time from the A-scan start into a sample index. If Start minus
            // aScanOffset is 8e-6 and frequency divided by compression is 50e6, the gate starts at
            // X 400.
            ourGate.GateStartX = (minozaGate.Start - aScanOffset) * minozaChannel.DigitizingFrequency / minozaChannel.Compression;
            ourGate.GateEndX = ourGate.GateStartX + ((minozaGate.Width * minozaChannel.DigitizingFrequency / minozaChannel.Compression));

            // Only the start is tested against the A-scan range. An end past aScanLength still
            // counts as valid.
            if (double.IsNaN(ourGate.GateStartX) || double.IsNaN(ourGate.GateEndX) || ourGate.GateStartX >= aScanLength || ourGate.GateStartX < 0)
            {
                // Need to check for certain conditions, so that if a gate isn't within the A-Scan range we can either let it go off screen or put it in the middle.
                if ((OmniScanGateType)(int)minozaGate.Type == OmniScanGateType.Synchro)
                {
                    // A Synchro gate outside the range is stretched across the whole A-scan, from
                    // sample 0 to the last sample.
                    ourGate.GateStartX = 0;
                    ourGate.GateEndX = aScanLength - 1;
                    gateWasValid = true;
                }
                else // The gate cannot be set, because it isn't in the index range, it falls outside of it.
                {
                    gateWasValid = false;
                }
            }
            else
            {
                gateWasValid = true;
            }

            ourGate.Name = minozaGate.Name;
            ourGate.Type = AScanGateType.ThresholdGate;
            ourGate.FlankToSelect = 1;
            ourGate.GateValue = gateValueInAScanPixels;

            return gateWasValid;
        }

        public void Dispose()
        {
            // DataFile is assigned before OpenFile is attempted, so CloseFile runs whenever the
            // library object exists.
            if (DataFile != null)
            {
                DataFile.CloseFile();
            }
        }

        /// <summary>
        /// Returns the A-scan data group of the Main gate on the default channel and beam; the
        /// caller reads the samples from it.
        /// </summary>
        public RDTiffDefinition.DataGroup GetAScan()
        {
            return GetDataGroup(DEFAULT_CHANNEL, DEFAULT_BEAM, OmniScanGateType.Main, OmniScanDataGroupType.Ascan);
        }
    }
}
