/*
 * Compiles A-scan gates into byte programs for a small stack machine, one program per gate.
 * CompileGates loops over the list and copies each program into its own MAX_PROGRAM_SIZE slot.
 * CompileGate builds one gate's program from the gate's own lookup, then adds optional blocks for
 * other gates it names by list index. SubtractTrigger decides, by gate type, whether the
 * measure-from gate is subtracted.
 */
namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    using Milabex.IO.AScan;
    using System;
    using System.Collections.Generic;

    public class GateCompiler
    {
        /// <summary>
        /// Bytes reserved per gate. CompileGate's largest program is 48 bytes: a 5-byte lead-in,
        /// six optional 6-byte blocks, 6 bytes for the scaling step and 1 for RET.
        /// </summary>
        public const Int32 MAX_PROGRAM_SIZE = 50;

        private const byte NOP = 0x00;	// No operation
        private const byte PSH = 0x01;	// Push gate result to value stack
        private const byte LKP = 0x02;	// Lookup value 
        private const byte SUB = 0x03;	// Subtract - POP value1, POP value2, STORE value2 - value1
        private const byte ADD = 0x04;	// Add - POP value1, POP value2, STORE value2 + value1
        private const byte MUL = 0x05;	// Multiply - POP value1, POP value2, STORE value2 * value1
        private const byte DIV = 0x06;	// Divide - POP value1, POP value2, STORE value2 / value1
        private const byte SWP = 0x07;	// Swap - POP value1, POP value2, PSH value1, PSH value2
        private const byte MIN = 0x08;	// Min
        private const byte MAX = 0x09;	// Max
        private const byte RET = 0xff;	// Return, pop result to userdefined field in AscanInfo struct

        public static byte[] CompileGates(List<AScanGateInfo> gates, double sampleRate)
        {
            // Unwritten bytes stay zero, which is the NOP opcode, so each slot is padded with NOPs
            // after its program. An empty list gives an empty array.
            byte[] code = new byte[MAX_PROGRAM_SIZE * gates.Count];

            // Compile all gates
            for (int i = 0; i < gates.Count; i++)
            {
                var programCode = CompileGate(gates, i, sampleRate);
                if (programCode.Length > MAX_PROGRAM_SIZE)
                {
                    throw new Exception("Compiled gate program is too large");
                }

                // Copy gate code to gate array
                System.Array.Copy(programCode, 0, code, i * MAX_PROGRAM_SIZE, programCode.Length);
            }

            // Gate i's program starts at byte i * 50; for example, gate 2 occupies bytes 100 to
            // 149.
            return code;
        }

        private static byte[] CompileGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, double sampleRate)
        {
            List<byte> code = new List<byte>();

            AScanGateInfo gateToCalcInfo = gates[indexOfGateToCalculate];
            // Lead-in: pushes the gate's result index and its own list index, then LKP. Each later
            // block repeats this PSH, PSH, LKP pattern for another gate and adds one arithmetic
            // opcode.
            code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(gateToCalcInfo), PSH, (byte)indexOfGateToCalculate, LKP });

            // Skipped for gate types that SubtractTrigger rejects, and when the measure-from index
            // is the gate itself.
            if (SubtractTrigger(gateToCalcInfo) && gateToCalcInfo.IndexOfGateToMeasureFrom != indexOfGateToCalculate)
            {
                var subtractGateInfo = gates[gateToCalcInfo.IndexOfGateToMeasureFrom];
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(subtractGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToMeasureFrom, LKP, SUB });
            }

            // An index of 0 means no link, so gate 0 can never be an add, subtract, min, max or
            // ratio partner.
            if (gateToCalcInfo.IndexOfGateToAdd != 0)
            {
                var addGateInfo = gates[gateToCalcInfo.IndexOfGateToAdd];
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(addGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToAdd, LKP, ADD });
            }

            if (gateToCalcInfo.IndexOfGateToSubtract != 0)
            {
                var subGateInfo = gates[gateToCalcInfo.IndexOfGateToSubtract];
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(subGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToSubtract, LKP, SUB });
            }

            if (gateToCalcInfo.IndexOfGateToCompareMin != 0)
            {
                var compMinGateInfo = gates[gateToCalcInfo.IndexOfGateToCompareMin];
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(compMinGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToCompareMin, LKP, MIN });
            }

            if (gateToCalcInfo.IndexOfGateToCompareMax != 0)
            {
                var compMaxGateInfo = gates[gateToCalcInfo.IndexOfGateToCompareMax];
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(compMaxGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToCompareMax, LKP, MAX });
            }

            if (gateToCalcInfo.IndexOfGateToCalculateRatio != 0)
            {
                var divGateInfo = gates[gateToCalcInfo.IndexOfGateToCalculateRatio];
                // Blocks follow a fixed order: measure-from, add, subtract, min, max, ratio. By
                // the DIV comment, the ratio therefore divides the value already combined by the
                // earlier blocks.
                code.AddRange(new byte[] { PSH, (byte)GateInfo.GetGateResultIndex(divGateInfo), PSH, (byte)gateToCalcInfo.IndexOfGateToCalculateRatio, LKP, DIV });
            }

            // Looks up result index 6 of this gate with the same PSH, PSH, LKP pattern and
            // multiplies the running value by it before RET.
            code.AddRange(new byte[] { PSH, 6,
                                       PSH, (byte)indexOfGateToCalculate, LKP, 
                                       MUL });
            code.Add(RET);

            return code.ToArray();
        }

        private static Int32 CalculateMathOffsetSamples(AScanGateInfo gateToCalculate, double sampleRate)
        {
            // Converts the offset to samples as offset * 2 * sampleRate / velocity, truncated
            // toward zero; for example, 0.01 * 2 * 100,000,000 / 5,900 = 338.98 gives 338.
            return (Int32)((gateToCalculate.MathOperationOffset * 2.0 * sampleRate) / (gateToCalculate.Velocity));
        }

        private static bool SubtractTrigger(AScanGateInfo gateInfo)
        {
            // Any gate type not listed throws, so a new AScanGateType value must be added here
            // before gates of that type can be compiled.
            switch (gateInfo.Type)
            {
                case AScanGateType.Fixed:
                case AScanGateType.Index:
                    return false;

                case AScanGateType.Amplitude:
                case AScanGateType.LeftFlank:
                case AScanGateType.Width:
                    return true;

                case AScanGateType.RightFlank:
                    return false;

                case AScanGateType.InterfaceFlank:
                case AScanGateType.BjErrorFlank:
                case AScanGateType.DeadZone:
                    return true;

                default:
                    throw new Exception("Unhandled gate type");
            }
        }
    }
}
