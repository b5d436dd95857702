// Stand-in for the RDTiff COM SDK (a device SDK behind a hardware key, Windows only): the members
// the OmniScan importer calls. The COM class "Rdtiff.Data" is not registered here, so the Minoza
// module does not register its importer; a file opened through this stand-in always fails, as it
// does where the SDK or its key is absent.
using System;
using System.Collections.Generic;

namespace RDTiffDefinition
{
    public enum EGateType
    {
        eGateSynchro = 0,
        eGateA = 1,
        eGateB = 2,
        eGateMain = 3,
        eGateDepth = 15,
    }

    public enum EDataGroupType
    {
        eDataGroupAscan = 0,
        eDataGroupCscanPeak = 10,
        eDataGroupCscanTimeOfFlight = 11,
        eDataGroupCscanCrossing = 12,
    }

    public enum EDataSliceType
    {
        dsAscan = 0,
    }

    /// <summary>A 1-based collection, as COM collections are.</summary>
    public class RDTiffCollection<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index] => items[index - 1];
    }

    public class DataAccess
    {
        public object ReadData() { throw new InvalidOperationException("RDTiff SDK not installed"); }
        public object GetDataErrorBuffer() { throw new InvalidOperationException("RDTiff SDK not installed"); }
        public object ReadDataSlice(EDataSliceType sliceType, int index) { throw new InvalidOperationException("RDTiff SDK not installed"); }
    }

    public class DataGroup
    {
        public EDataGroupType Type { get; set; }
        public int SampleQuantity { get; set; }
        public int ScanQuantity { get; set; }
        public int IndexQuantity { get; set; }
        public double ScanResolution { get; set; }
        public double IndexResolution { get; set; }
        public DataAccess DataAccess { get; } = new DataAccess();
    }

    public class Gate
    {
        public EGateType Type { get; set; }
        public double Start { get; set; }
        public double Width { get; set; }
        public double Level { get; set; }
        public string Name { get; set; }
        public RDTiffCollection<DataGroup> DataGroups { get; } = new RDTiffCollection<DataGroup>();
    }

    public class Beam
    {
        public RDTiffCollection<Gate> Gates { get; } = new RDTiffCollection<Gate>();
    }

    public class PartParameters
    {
        public double MaterialSoundVelocity { get; set; }
        public double InterfaceSoundVelocity { get; set; }
        public int InspectionType { get; set; }
        public double ProbeDelay { get; set; }
        public double ProbeSeparation { get; set; }
        public double Radius { get; set; }
        public int Surface { get; set; }
        public double Thickness { get; set; }
    }

    public class Channel
    {
        public RDTiffCollection<Beam> Beams { get; } = new RDTiffCollection<Beam>();
        public double DigitizingFrequency { get; set; }
        public int Compression { get; set; } = 1;
        public int PulserVoltage { get; set; }
        public PartParameters PartParameters { get; } = new PartParameters();
    }
}

namespace RDTiffDataFile
{
    using RDTiffDefinition;

    public interface IRDTiffDataFile
    {
        RDTiffCollection<Channel> Channels { get; }
        void OpenFile(string filePath);
        void CloseFile();
    }
}

namespace RDTiffDataAccess
{
    using RDTiffDataFile;
    using RDTiffDefinition;

    public interface IRDTiffData
    {
        IRDTiffDataFile RDTiffDataFile { get; }
    }

    public class RDTiffDataClass : IRDTiffData
    {
        public IRDTiffDataFile RDTiffDataFile { get; } = new AbsentDataFile();

        private class AbsentDataFile : IRDTiffDataFile
        {
            public RDTiffCollection<Channel> Channels { get; } = new RDTiffCollection<Channel>();

            public void OpenFile(string filePath)
            {
                throw new System.Runtime.InteropServices.COMException("RDTiff SDK or its hardware key not found");
            }

            public void CloseFile() { }
        }
    }
}
