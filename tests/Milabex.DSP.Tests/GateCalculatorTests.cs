using System.Collections.Generic;
using System.Linq;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Xunit;

namespace Milabex.DSP.Tests
{
    public class GateCalculatorTests
    {
        private const double SampleRateMHz = 50;
        private const double Velocity = 5.92; // mm/µs, steel

        // interface echo at sample 100, back wall at 300
        private static readonly byte[] AScan = SignalTests.EchoTrain(512, 100, 230, 300, 180);

        private static AScanGateInfo Gate(string name, AScanGateType type, double startX, double endX, int levelFromBottom, int measureFrom = -1)
        {
            return new AScanGateInfo
            {
                Name = name,
                Type = type,
                GateStartX = startX,
                GateEndX = endX,
                GateStartY = 255 - levelFromBottom,
                GateEndY = 255 - levelFromBottom,
                IndexOfGateToMeasureFrom = measureFrom,
                Velocity = Velocity
            };
        }

        private static void Calculate(List<AScanGateInfo> gates)
        {
            var buffer = new SignalBuffer1D<byte>(AScan);
            List<DataPoint1D<byte>> minima, maxima;
            buffer.PeakDetect(5, false, out minima, out maxima);
            new GateCalculator().CalculateGates(gates, buffer, minima, maxima, SampleRateMHz);
        }

        [Fact]
        public void CalculateGates_gives_each_gate_its_trigger_value_and_thickness()
        {
            var gates = new List<AScanGateInfo>
            {
                Gate("Interface", AScanGateType.Peak, 50, 150, 100),
                Gate("Back wall", AScanGateType.Peak, 250, 350, 100, measureFrom: 0),
                Gate("Formula", AScanGateType.Peak, 250, 350, 100),
                Gate("Interface 2", AScanGateType.Peak, 50, 150, 100),
                Gate("Missing", AScanGateType.Peak, 400, 500, 100)
            };
            gates[2].IndexOfGateToSubtract = 3; // 0 means no gate

            Calculate(gates);

            Assert.Equal(AScanGateStatus.Valid, gates[0].GateStatus);
            Assert.Equal(100, gates[0].TriggerPoint.Value.X);
            Assert.Equal(230, gates[0].TriggerPoint.Value.Y);

            // thickness = v * t / 2 with t = 200 samples / 50 MHz = 4 µs
            Assert.Equal(AScanGateStatus.Valid, gates[1].GateStatus);
            Assert.Equal(300, gates[1].TriggerPoint.Value.X);
            Assert.Equal(200, gates[1].GateValue);
            Assert.Equal(Velocity * 4 / 2, gates[1].CalculatedValue.Value, 9);

            // the formula gate: its own 300 samples less those of gate 3 (100)
            Assert.Equal(300, gates[2].GateValue);
            Assert.Equal(Velocity * 4 / 2, gates[2].CalculatedValue.Value, 9);

            Assert.Equal(AScanGateStatus.Out_of_Range, gates[4].GateStatus);
            Assert.Null(gates[4].TriggerPoint);
        }

        [Fact]
        public void Math_operation_offset_is_added_to_the_gate_value()
        {
            var gates = new List<AScanGateInfo>
            {
                Gate("Interface", AScanGateType.Peak, 50, 150, 100),
                Gate("Back wall", AScanGateType.Peak, 250, 350, 100, measureFrom: 0)
            };
            gates[1].MathOperationOffset = 0.5;

            Calculate(gates);

            Assert.Equal(Velocity * 4 / 2 + 0.5, gates[1].CalculatedValue.Value, 9);
        }

        [Fact]
        public void Scorpion_gates_of_option_1_are_evaluated_as_amplitude_and_threshold_gates()
        {
            // .bsn: Amplitude gates, the first and the interface gate after them measured from no gate (-1)
            var bsn = new List<AScanGateInfo>
            {
                Gate("Gate 1", AScanGateType.Amplitude, 50, 150, 100),
                Gate("Gate 2", AScanGateType.Amplitude, 250, 350, 100, measureFrom: 0),
                Gate("Interface", AScanGateType.Amplitude, 250, 350, 100)
            };
            Calculate(bsn);
            Assert.Equal(230 / 255.0 * 100, bsn[0].CalculatedValue.Value, 9);
            Assert.Equal(180 / 255.0 * 100, bsn[2].CalculatedValue.Value, 9);

            // V1 .xps: Coincidence gates trigger where the echo first rises over the gate level
            var v1 = new List<AScanGateInfo>
            {
                Gate("Gate 1", AScanGateType.Coincidence, 50, 150, 100),
                Gate("Gate 2", AScanGateType.Coincidence, 250, 350, 100, measureFrom: 0)
            };
            Calculate(v1);
            Assert.Equal(98, v1[0].TriggerPoint.Value.X);
            Assert.Equal(299 - 98, v1[1].GateValue);
            Assert.Equal(Velocity * (201 / SampleRateMHz) / 2, v1[1].CalculatedValue.Value, 9);
        }

        [Fact]
        public void A_flank_before_the_gate_is_not_counted()
        {
            // the second flank inside the window is asked for, but only one echo lies inside it
            var gates = new List<AScanGateInfo> { Gate("Flank", AScanGateType.Flank, 250, 350, 90, measureFrom: 0) };
            gates[0].FlankToSelect = 2;

            Calculate(gates);

            Assert.Equal(AScanGateStatus.Out_of_Range, gates[0].GateStatus);

            gates[0].FlankToSelect = 1;
            Calculate(gates);
            Assert.Equal(AScanGateStatus.Valid, gates[0].GateStatus);
            Assert.Equal(298, gates[0].TriggerPoint.Value.X);
        }

        [Fact]
        public void OmniPeak_gate_triggers_on_the_highest_peak_in_its_window()
        {
            var gates = new List<AScanGateInfo> { Gate("Omni", AScanGateType.OmniPeak, 50, 350, 100) };

            Calculate(gates);

            Assert.Equal(AScanGateStatus.Valid, gates[0].GateStatus);
            Assert.Equal(100, gates[0].TriggerPoint.Value.X);
        }

        [Fact]
        public void OmniPeak_gate_saturated_through_its_end_triggers_in_the_middle_of_the_saturation()
        {
            var data = new byte[512];
            for (int i = 100; i <= 200; i++) data[i] = 255;
            var buffer = new SignalBuffer1D<byte>(data);
            var gates = new List<AScanGateInfo> { Gate("Omni", AScanGateType.OmniPeak, 50, 150, 100) };

            new GateCalculator().CalculateGates(gates, buffer, new List<DataPoint1D<byte>>(), new List<DataPoint1D<byte>>(), SampleRateMHz);

            Assert.Equal(AScanGateStatus.Valid, gates[0].GateStatus);
            Assert.Equal(125, gates[0].TriggerPoint.Value.X);
        }

        [Fact]
        public void Kernel_simulator_agrees_with_the_gate_calculator()
        {
            var gates = new List<AScanGateInfo>
            {
                Gate("Interface", AScanGateType.Peak, 50, 150, 100),
                Gate("Back wall", AScanGateType.Peak, 250, 350, 100, measureFrom: 0)
            };
            Calculate(gates);

            var openCLGates = gates.Select(g => new OpenCLGateInfo
            {
                Level = (byte)(255 - g.GateStartY),
                Start = (uint)g.GateStartX,
                End = (uint)g.GateEndX,
                FlankIndex = 1
            }).ToArray();
            byte[] data = AScan;
            float[] results = new OpenCLGateCalculator().CalculateGatesKernel_CPU(openCLGates, openCLGates.Length, ref data);

            int size = OpenCLGateCalculator.GATE_RESULT_SIZE;
            Assert.Equal(gates[0].TriggerPoint.Value.X, results[OpenCLGateCalculator.PEAK_IDX]);
            Assert.Equal(gates[1].TriggerPoint.Value.X, results[size + OpenCLGateCalculator.PEAK_IDX]);
            Assert.Equal(gates[1].GateValue.Value, results[size + OpenCLGateCalculator.PEAK_IDX] - results[OpenCLGateCalculator.PEAK_IDX]);
            Assert.Equal(gates[0].TriggerPoint.Value.Y, results[OpenCLGateCalculator.MAX_AMPLITUDE]);
            Assert.Equal(1, results[size + OpenCLGateCalculator.TRIGGERED]);
        }

        [Fact]
        public void Kernel_simulator_gives_the_dps_peak_amplitude_as_a_percentage()
        {
            // an echo of 200 just before the highest (240): within 20 % of it, so the DPS peak is the earlier one
            byte[] data = SignalTests.EchoTrain(512, 90, 200, 100, 240);
            var gates = new[] { new OpenCLGateInfo { Level = 100, Start = 50, End = 150, FlankIndex = 1, DPSPercentage = 20 } };

            float[] results = new OpenCLGateCalculator().CalculateGatesKernel_CPU(gates, 1, ref data);

            Assert.Equal(90, results[OpenCLGateCalculator.PEAK_IDX]);
            Assert.Equal(200 / 255.0 * 100, results[OpenCLGateCalculator.PEAK_AMPLITUDE], 3);
        }
    }
}
