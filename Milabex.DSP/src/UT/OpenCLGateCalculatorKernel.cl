// Gate re-analysis on the OpenCL device (OpenCLGateCalculator.ExecuteReprocessKernel).
// One work item per C-scan pixel: it evaluates the gates on the pixel's A-scan as
// OpenCLGateCalculator.CalculateGatesKernel_CPU does, then runs the gate program that the
// gate editor compiled (op codes of ZENRITIXGateCode) and writes its result to the C-scan.

#define MAX_GATES 10
#define MAX_PROGRAM_LENGTH 100
#define MAX_STACK 16
#define MAX_DATA_RANGE 255.0f

// index into the gate result (OpenCLGateCalculatorData.cs)
#define START_IDX 0
#define FLANK_IDX 1
#define PEAK_IDX 2
#define PEAK_AMPLITUDE 3
#define MAX_AMPLITUDE 4
#define FLOAT_LEVEL 5
#define TRIGGERED 6
#define GATE_RESULT_SIZE 7

// OpenCLGateFlags
#define GATE_TRACKING 1
#define GATE_FLOATING 2

// ZENRITIXGateCode
#define OP_NOP 0x00
#define OP_PUSH_PROPERTY 0x01
#define OP_FIND 0x02
#define OP_SUBTRACT 0x03
#define OP_ADD 0x04
#define OP_MULTIPLY 0x05
#define OP_DIVIDE 0x06
#define OP_SWAP 0x07
#define OP_MIN 0x08
#define OP_MAX 0x09
#define OP_PUSH_FLOAT_PROPERTY 0x10
#define OP_RETURN 0xff

// Same fields, order and alignment as the C# struct OpenCLGateInfo.
typedef struct
{
    uchar Level;
    uint Start;
    uint End;
    uchar GateFlags;
    uchar TrackGate;
    uchar TrackValue;
    uint TrackOffset;
    float MinFloatPercentage;
    float FlankAdjustment;
    uchar FlankIndex;
    float DPSPercentage;
} GateInfo;

int Amplitude(int gateStart, int gateEnd, __global const uchar* ascan, float dataMultiplier)
{
    int maxAmplitude = 0;
    for (int idx = gateStart; idx < gateEnd; idx++)
    {
        int data = (int)(ascan[idx] * dataMultiplier);
        if (data > maxAmplitude)
            maxAmplitude = data;
    }
    return maxAmplitude;
}

void AnalyseFlank(int gateIndex, int gateStart, int gateEnd, int gateLevel, int flankIndex, int flankAdjustment,
                  __global const uchar* ascan, float* gateResults, float dataMultiplier)
{
    for (int idx = gateStart; idx < gateEnd - 1; idx++)
    {
        float dataValue = ascan[idx] * dataMultiplier;
        float dataValueNext = ascan[idx + 1] * dataMultiplier;
        if (dataValue < gateLevel && dataValueNext >= gateLevel)
        {
            flankIndex--;
            if (flankIndex == 0)
            {
                gateResults[gateIndex * GATE_RESULT_SIZE + FLANK_IDX] = idx + flankAdjustment;
                gateResults[gateIndex * GATE_RESULT_SIZE + TRIGGERED] = 1;
                return;
            }
        }
    }

    gateResults[gateIndex * GATE_RESULT_SIZE + FLANK_IDX] = 0;
    gateResults[gateIndex * GATE_RESULT_SIZE + TRIGGERED] = 0;
}

void AnalysePeak(int gateIndex, int gateStart, int gateEnd, int gateLevel, __global const uchar* ascan, float maxAmplitude,
                 float* gateResults, float dataMultiplier, float dpsPercentage)
{
    for (int idx = gateStart; idx < gateEnd; idx++)
    {
        float dataValue = ascan[idx] * dataMultiplier;
        if (dataValue >= gateLevel && dataValue >= maxAmplitude)
        {
            gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_IDX] = idx;
            gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_AMPLITUDE] = (maxAmplitude / MAX_DATA_RANGE) * 100;
            if (dpsPercentage > 0)
            {
                float value = -1;
                for (int dpsidx = idx - 1; dpsidx > gateStart + 1; dpsidx--)
                {
                    // descending
                    float desc = (ascan[dpsidx - 1] * dataMultiplier) - (ascan[dpsidx] * dataMultiplier);
                    if (value >= 0 && desc < 0)
                    {
                        dataValue = ascan[dpsidx] * dataMultiplier;
                        float calcDPS = ((maxAmplitude - dataValue) / maxAmplitude) * 100.0f;
                        if (calcDPS <= dpsPercentage)
                        {
                            gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_IDX] = dpsidx;
                            gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_AMPLITUDE] = (dataValue / MAX_DATA_RANGE) * 100;
                        }
                    }
                    value = desc;
                }
            }
            return;
        }
    }
}

void CalculateGates(__global const GateInfo* gates, int gateCount, __global const uchar* ascan, int ascanLength,
                    float* gateResults, float dataMultiplier)
{
    for (int gateIndex = 0; gateIndex < gateCount && gateIndex < MAX_GATES; gateIndex++)
    {
        GateInfo gate = gates[gateIndex];
        int gateStart = (int)gate.Start;
        int gateEnd = (int)gate.End;
        int gateLength = gateEnd - gateStart;
        int gateLevel = gate.Level;

        if ((gate.GateFlags & GATE_TRACKING) == GATE_TRACKING)
        {
            gateStart = (int)((int)gateResults[gate.TrackGate * GATE_RESULT_SIZE + gate.TrackValue] + gate.TrackOffset);
            gateEnd = gateStart + gateLength;
        }

        gateStart = clamp(gateStart, 0, ascanLength - 1);
        gateEnd = clamp(gateEnd, 0, ascanLength - 1);

        gateResults[gateIndex * GATE_RESULT_SIZE + START_IDX] = gateStart;

        float maxAmplitude = Amplitude(gateStart, gateEnd, ascan, dataMultiplier);
        gateResults[gateIndex * GATE_RESULT_SIZE + MAX_AMPLITUDE] = maxAmplitude;

        if ((gate.GateFlags & GATE_FLOATING) == GATE_FLOATING)
        {
            float floatGateLevel = (gate.Level / MAX_DATA_RANGE) * maxAmplitude;
            float minFloatLevel = (gate.MinFloatPercentage / 100.0f) * MAX_DATA_RANGE;
            gateLevel = (int)fmax(floatGateLevel, minFloatLevel);
        }
        gateResults[gateIndex * GATE_RESULT_SIZE + FLOAT_LEVEL] = gateLevel;

        AnalyseFlank(gateIndex, gateStart, gateEnd, gateLevel, gate.FlankIndex, (int)gate.FlankAdjustment, ascan, gateResults, dataMultiplier);
        AnalysePeak(gateIndex, gateStart, gateEnd, gateLevel, ascan, maxAmplitude, gateResults, dataMultiplier, gate.DPSPercentage);
    }
}

// Runs a gate program: a stack machine over floats. PUSH_PROPERTY b pushes the byte b,
// PUSH_FLOAT_PROPERTY pushes the next 4 bytes as a little-endian float, FIND pops a result
// index and a gate index and pushes that gate result; the operators pop value1 (top), then
// value2, and push value2 op value1; RETURN pops the result.
float RunProgram(__global const uchar* program, const float* gateResults)
{
    float stack[MAX_STACK];
    int sp = 0;
    int pc = 0;

    while (pc < MAX_PROGRAM_LENGTH)
    {
        uchar op = program[pc++];
        float value1, value2;

        if (op == OP_NOP)
            continue;
        if (op == OP_RETURN)
            return sp > 0 ? stack[sp - 1] : 0;
        if (op == OP_PUSH_PROPERTY)
        {
            if (pc >= MAX_PROGRAM_LENGTH || sp >= MAX_STACK)
                return 0;
            stack[sp++] = program[pc++];
            continue;
        }
        if (op == OP_PUSH_FLOAT_PROPERTY)
        {
            if (pc + 4 > MAX_PROGRAM_LENGTH || sp >= MAX_STACK)
                return 0;
            uint bits = (uint)program[pc] | ((uint)program[pc + 1] << 8) | ((uint)program[pc + 2] << 16) | ((uint)program[pc + 3] << 24);
            stack[sp++] = as_float(bits);
            pc += 4;
            continue;
        }

        // the rest take two values
        if (sp < 2)
            return 0;
        value1 = stack[--sp];
        value2 = stack[--sp];

        switch (op)
        {
            case OP_FIND:
            {
                int gateIndex = (int)value2;
                int resultIndex = (int)value1;
                if (gateIndex < 0 || gateIndex >= MAX_GATES || resultIndex < 0 || resultIndex >= GATE_RESULT_SIZE)
                    return 0;
                stack[sp++] = gateResults[gateIndex * GATE_RESULT_SIZE + resultIndex];
                break;
            }
            case OP_SUBTRACT: stack[sp++] = value2 - value1; break;
            case OP_ADD: stack[sp++] = value2 + value1; break;
            case OP_MULTIPLY: stack[sp++] = value2 * value1; break;
            case OP_DIVIDE: stack[sp++] = value2 / value1; break;
            case OP_SWAP: stack[sp++] = value1; stack[sp++] = value2; break;
            case OP_MIN: stack[sp++] = fmin(value2, value1); break;
            case OP_MAX: stack[sp++] = fmax(value2, value1); break;
            default: return 0;
        }
    }

    return sp > 0 ? stack[sp - 1] : 0;
}

__kernel void ReprocessKernel(__global const GateInfo* gates, int gateCount, __global const uchar* program,
                              __global const uchar* ascanData, int ascanDataLength, int ascanWidth,
                              __global float* cscanData, int cscanWidth, int cscanHeight, int alternateRowFlip,
                              float dataMultiplier)
{
    int gid = get_global_id(0);
    if (gid >= cscanWidth * cscanHeight)
        return;

    int x = gid % cscanWidth;
    int y = gid / cscanWidth;

    // rows scanned in alternate directions are stored right to left
    int sourceX = (alternateRowFlip != 0 && (y & 1) == 1) ? cscanWidth - 1 - x : x;
    long ascanOffset = ((long)y * cscanWidth + sourceX) * ascanWidth;
    if (ascanOffset + ascanWidth > ascanDataLength)
    {
        cscanData[gid] = 0;
        return;
    }

    float gateResults[MAX_GATES * GATE_RESULT_SIZE];
    for (int i = 0; i < MAX_GATES * GATE_RESULT_SIZE; i++)
        gateResults[i] = 0;

    CalculateGates(gates, gateCount, ascanData + ascanOffset, ascanWidth, gateResults, dataMultiplier);

    cscanData[gid] = RunProgram(program, gateResults);
}
