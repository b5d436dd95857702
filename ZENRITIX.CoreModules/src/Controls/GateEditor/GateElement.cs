/*
 * Gate-editor node that stands for one measurement gate and turns a chosen gate measurement into
 * gate-program code. It wraps a GateInfo and copies that object's name and color into the node
 * header through a PropertyChanged handler. It exposes four outputs for positions and amplitude,
 * plus one tracking input. When a downstream node pulls code through one of its outputs, the
 * output connector's name is mapped to a measurement mode. The node then emits a push of the gate
 * index, a push of that mode and a lookup, followed, for position measurements, by a conversion
 * that uses the sample rate and material velocity.
 */
using Milabex.Core;
using Milabex.IO.AScan;
using Milabex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class GateElement : ElementViewModel, IHasProperties
    {
        /// <summary>
        /// These indices follow the order of the AddOutputConnector calls in the constructor (flank
        /// 0, peak 1, amplitude 2, start 3), so reordering those calls means updating these.
        /// </summary>
        private const int FLANK_OUTPUT_INDEX = 0;
        private const int PEAK_OUTPUT_INDEX = 1;
        private const int AMPLITUDE_OUTPUT_INDEX = 2;
        private const int FIXED_OUTPUT_INDEX = 3;

        public GateInfo GateInfo { get; private set; }
          
        public GateElement(GateInfo gateInfo)
        {
            this.GateInfo = gateInfo;
            // This subscription keeps Name and HeaderColor in step with later edits of the
            // GateInfo.
            this.GateInfo.PropertyChanged += GateInfo_PropertyChanged;

            Name = this.GateInfo.Name;

            HeaderColor = this.GateInfo.Color;            
            IsCollapsible = true;
            
            AddOutputConnector("oFlankPos", "Flank Position", ConnectionDataType.Distance);
            AddOutputConnector("oPeakPos", "Peak Position", ConnectionDataType.Distance);
            AddOutputConnector("oPeakAmp", "Peak Amplitude", ConnectionDataType.Percentage);
            AddOutputConnector("oStartPos", "Start Position", ConnectionDataType.Distance);

            // The tracking connector is the only input, which is why GetTrackingConnector returns
            // index 0.
            AddInputConnector("iTrack", "Track", ConnectionDataType.Distance, false, true);
        }

        public InputConnectorViewModel GetTrackingConnector()
        {
            return InputConnectors[0];            
        }

        void GateInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(GateInfo.Name):
                    Name = GateInfo.Name;
                    break;
                case nameof(GateInfo.Color):
                    HeaderColor = GateInfo.Color;
                    break;
            }
        }

        public override List<byte> GetGateCode(ConnectionViewModel linkConnection, float sampleRate, float materialVelocity)
        {
            List<byte> data = new List<byte>();

            // The measurement is chosen from the name of the output connector the link starts at,
            // so renaming a connector in the constructor makes this lookup throw.
            byte measurementIndex = GetMeasurementIndex(linkConnection.From.Name);
            
            // Each opcode and operand here is a single byte, so the gate index and the mode are
            // each cast to a byte.
            data.AddRange(new byte[]{          
                (byte)ZENRITIXGateCode.PUSH_PROPERTY,
                (byte)GateInfo.GateIndex,
                (byte)ZENRITIXGateCode.PUSH_PROPERTY,
                measurementIndex,
                (byte)ZENRITIXGateCode.FIND
            });



            // Amplitude results are emitted as they are. For positions, the sequence divides the
            // looked-up value by the sample rate and then multiplies it by half the material
            // velocity. For example, a rate of 100000000 and a velocity of 5920 give a factor of
            // 2960, so 50000 becomes 50000 / 100000000 * 2960 = 1.48.
            if(measurementIndex != (byte)GateMeasurementMode.PeakAmp && measurementIndex != (byte)GateMeasurementMode.Max)
            {
                data.Add((byte)ZENRITIXGateCode.PUSH_FLOAT_PROPERTY);
                // Each float operand is written as the 4 bytes BitConverter returns in the
                // machine's byte order, directly after its push opcode.
                data.AddRange(BitConverter.GetBytes(sampleRate));
                data.Add((byte)ZENRITIXGateCode.DIVIDE);

                data.Add((byte)ZENRITIXGateCode.PUSH_FLOAT_PROPERTY);
                data.AddRange(BitConverter.GetBytes(materialVelocity / 2f)); //dont forget to divide by 2
                data.Add((byte)ZENRITIXGateCode.MULTIPLY);
            }

            return data;
        }

        /// <summary>
        /// Mirrors GetGateCode step for step in mnemonics, using the symbols SAMPLE_RATE and
        /// MATERIAL_VELOCITY in place of the numbers, so it needs neither value.
        /// </summary>
        public override List<string> GetGateCodeAsText(ConnectionViewModel linkConnection)
        {
            List<string> data = new List<string>();

            byte measurementIndex = GetMeasurementIndex(linkConnection.From.Name);

            data.AddRange(new string[]{
                "PSH",
                GetNameForGate(GateInfo.GateIndex),
                "PSH",
                GetNameForMeasurement(measurementIndex),
                "LKP"
            });

            if (measurementIndex != (byte)GateMeasurementMode.PeakAmp && measurementIndex != (byte)GateMeasurementMode.Max)
            {
                data.AddRange(new string[]
                {
                    "PSHF", "SAMPLE_RATE", "DIV",
                    "PSHF", "MATERIAL_VELOCITY", "MUL",
                });
            }

            return data;
        }

        public override string GetGateCodeAsName(ConnectionViewModel linkConnection)
        {
            byte measurementIndex = GetMeasurementIndex(linkConnection.From.Name);

            // Example: a gate named Backwall, linked through its Peak Position output, gives
            // Backwall [Peaks Position].
            return string.Format("{0} [{1}]", GateInfo.Name, GetNiceNameForMeasurement(measurementIndex));
        }

        public string GetNameForGate(int GateIndex)
        {
            return string.Format("GATE_{0}", GateIndex);
        }

        /// <summary>
        /// Maps a mode to the symbol used in the text output; any mode not listed throws.
        /// </summary>
        public string GetNameForMeasurement(int measurementIndex)
        {
            switch(measurementIndex)
            {
                case (int)GateMeasurementMode.ReferenceStart:
                    return "FIXED_IDX";
                case (int)GateMeasurementMode.Flank:
                    return "FLANK_IDX";
                case (int)GateMeasurementMode.Peak:
                    return "PEAK_IDX";
                case (int)GateMeasurementMode.PeakAmp:
                    return "PEAK_AMPLITUDE";
                case (int)GateMeasurementMode.Max:
                    return "MAX_AMPLITUDE";
                case (int)GateMeasurementMode.Triggered:
                    return "TRIGGERED";

                default:
                    throw new Exception("Invalid measurement index");
            }
        }        

        public string GetNiceNameForMeasurement(int measurementIndex)
        {
            switch (measurementIndex)
            {
                case (int)GateMeasurementMode.ReferenceStart:
                    return "Start";
                case (int)GateMeasurementMode.Flank:
                    return "Flank Position";
                case (int)GateMeasurementMode.Peak:
                    return "Peaks Position";
                case (int)GateMeasurementMode.PeakAmp:
                    return "Peak Amplitude";
                case (int)GateMeasurementMode.Max:
                    return "Max Amplitude";
                case (int)GateMeasurementMode.Triggered:
                    return "Triggered";
                default:
                    throw new Exception("Invalid measurement index");
            }
        }

        /// <summary>
        /// Picks the output a gate type's result is read from. Amplitude types use the amplitude
        /// output, the fixed type uses the start output, and flank, interface and depth types use
        /// the flank output; any other type throws.
        /// </summary>
        public OutputConnectorViewModel GetOutputConnector(AScanGateType gateType)
        {
            switch (gateType)
            {
                case AScanGateType.Amplitude:
                case AScanGateType.AmplitudeTOF:
                    return OutputConnectors[AMPLITUDE_OUTPUT_INDEX];
                case AScanGateType.Flank:                    
                case AScanGateType.FlankTOF:
                case AScanGateType.AmplitudeFlankTOF:
                    return OutputConnectors[FLANK_OUTPUT_INDEX];
                case AScanGateType.Fixed:
                    return OutputConnectors[FIXED_OUTPUT_INDEX];
                case AScanGateType.Interface:    
                case AScanGateType.InterfaceTOF:
                case AScanGateType.Depth:
                    return OutputConnectors[FLANK_OUTPUT_INDEX];
                default:
                    throw new Exception("Unhandled gate type");

            }
        }

        /// <summary>
        /// Reverses the connector names set in the constructor; an unknown name throws, which makes
        /// GetGateCode and both text methods fail for that link.
        /// </summary>
        public byte GetMeasurementIndex(string name)
        {
            switch (name)
            {
                case "Flank Position":
                    return (byte)GateMeasurementMode.Flank;
                case "Peak Position":
                    return (byte)GateMeasurementMode.Peak;
                case "Peak Amplitude":
                    return (byte)GateMeasurementMode.PeakAmp;
                case "Fixed Position":
                case "Start Position":
                    return (byte)GateMeasurementMode.ReferenceStart;
                default:
                    throw new Exception("Invalid measurement");
            }
        }

        /// <summary>
        /// Returns the wrapped GateInfo rather than the node, so property editing acts on the gate
        /// settings themselves.
        /// </summary>
        public object GetProperties()
        {
            return this.GateInfo;
        }

        public override void Serialize(StringBuilder sw)
        {
            // Only the free-text gate name is XML-escaped; the other values are written in their
            // default string forms.
            sw.Append(string.Format("<Gate x='{0}' y='{1}' color='{2}'>", X, Y, BackgroundColor.ToHtmlColor()));
            sw.Append(string.Format("<GateInfo name='{0}' color='{1}' start='{2}' end='{3}' level='{4}' trackindex='{5}' trackoffset='{6}' trackvalue='{7}' floating='{8}' floatpercent='{9}' dpspercent='{10}' reference='{11}' flankadjust='{12}' flankindex='{13}' />", 
                System.Security.SecurityElement.Escape(GateInfo.Name), GateInfo.Color.ToHtmlColor(), GateInfo.Start, GateInfo.End, GateInfo.Level, GateInfo.TrackGateIndex, GateInfo.TrackOffset, GateInfo.TrackValue, 
                GateInfo.IsFloating, GateInfo.MinFloatPercentage, GateInfo.DPSPercentage, GateInfo.IsReferenceGate, GateInfo.FlankAdjustment, GateInfo.FlankIndex));
            sw.Append("</Gate>");

        }
    }
}
