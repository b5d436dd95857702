/*
 * Plain data holder that pairs an A-scan gate with its channel, beam, gate type and whether it
 * lies within the A-scan.
 */
using RDTiffDefinition;
using Milabex.IO.AScan;

namespace ZENRITIX.Minoza.Services
{
    public class OmniScanGateInfo
    {
        public int ChannelNumber { get; set; }
        public int BeamNumber { get; set; }
        public AScanGateInfo AScanGate { get; set; }
        public EGateType GateType { get; set; }
        public bool IsWithinAScan { get; set; }
    }
}
