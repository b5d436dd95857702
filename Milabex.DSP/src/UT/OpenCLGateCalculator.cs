/*
 * Computes ultrasonic gate results over byte A-scan data, either on the CPU per gate or through an
 * OpenCL kernel that fills a float C-scan grid. Each gate yields GATE_RESULT_SIZE floats: start,
 * flank index, peak index, peak amplitude in percent, maximum amplitude, level used and a
 * triggered flag. For the GPU path, GetDevices supplies a platform and device for
 * InitializeOpenCL, which creates the context and queue and normally builds the kernel from an
 * embedded resource. ExecuteReprocessKernel can then run repeatedly. A-scan and C-scan device
 * buffers persist across runs until ClearData or Dispose.
 */
using System;
using System.Collections.Generic;

using Cloo;
using System.Windows;
using Milabex.Maths;
using System.Reflection;
using System.IO;
using System.Text;

namespace Milabex.DSP.UT
{
  
    public partial class OpenCLGateCalculator : IDisposable
    {

        #region Constants
        public const int MAX_PROGRAM_LENGTH = 100;
        /// <summary>
        /// Sizes the CPU result array at 10 * 7 = 70 floats, so a gateCount above 10 writes past it
        /// and throws IndexOutOfRangeException.
        /// </summary>
        public const int MAX_GATES = 10;
        /// <summary>
        /// Full scale of a byte sample, used to turn amplitudes into percentages (128 gives about
        /// 50.2%) and percentages into levels.
        /// </summary>
        public const float MAX_DATA_RANGE = 255;

        #endregion

        #region Variables

        ComputePlatform platform;
        ComputeDevice device;
        ComputeContext context;
        ComputeProgram program;

        ComputeKernel reprocessKernel;

        /// <summary>
        /// Set by the first ExecuteReprocessKernel and cleared by ClearData; while set, later runs
        /// reuse the existing A-scan and C-scan device buffers instead of creating them from that
        /// call's arrays.
        /// </summary>
        bool buffersCreated = false;
        ComputeBuffer<byte> device_ascanDataBuffer;
        ComputeBuffer<float> device_cscanDataBuffer;
        /// <summary>
        /// Created and disposed within every ExecuteReprocessKernel call, unlike the two buffers
        /// above.
        /// </summary>
        ComputeBuffer<OpenCLGateInfo> device_gateBuffer;
        ComputeBuffer<byte> device_gateCalculationsBuffer;

        ComputeCommandQueue commands;
        #endregion

        public OpenCLGateCalculator()
        {
     
        }

        #region CPU Kernel Simulator

        /// <summary>
        /// Gates are handled in array order, and a tracking gate reads another gate's slot from the
        /// same result array, so it sees real values only from gates earlier in that order.
        /// Example: gate 0's flank at 120, and gate 1 tracks its slot 1 with offset 10 and length
        /// 50, so gate 1 runs 130 to 180.
        /// </summary>
        public float[] CalculateGatesKernel_CPU(OpenCLGateInfo[] gates, int gateCount, ref byte[] ascanData)
        {
            // The array starts zeroed, so gates past gateCount, and slots a gate never writes,
            // read as 0.
            float[] gateResults = new float[MAX_GATES * GATE_RESULT_SIZE];

            // Stays 0 in this path, so gate positions index ascanData directly.
            int ascanOffset = 0;
            for (int gateIndex = 0; gateIndex < gateCount; gateIndex++)
            {
                int gateStart = (int)gates[gateIndex].Start;
                int gateEnd = (int)gates[gateIndex].End;
                int gateLength = gateEnd - gateStart;

                int gateLevel = gates[gateIndex].Level;
                if ((gates[gateIndex].GateFlags & OpenCLGateFlags.Tracking) == OpenCLGateFlags.Tracking)
                {
                    // The tracked value sits at TrackGate * GATE_RESULT_SIZE + TrackValue; the
                    // gate keeps its configured length from the new start.
                    gateStart = (int)((int)gateResults[gates[gateIndex].TrackGate * GATE_RESULT_SIZE + gates[gateIndex].TrackValue] + gates[gateIndex].TrackOffset);
                    gateEnd = gateStart + gateLength;
                }

                // Start and end are passed to MathUtil.Clamp with limits 0 and ascanData.Length -
                // 1 after any tracking shift.
                gateStart = (int)MathUtil.Clamp(gateStart, 0, ascanData.Length - 1);
                gateEnd = (int)MathUtil.Clamp(gateEnd, 0, ascanData.Length - 1);

                gateResults[gateIndex * GATE_RESULT_SIZE + START_IDX] = gateStart;

                float maxAmplitude = Amplitude_CPU(gateIndex, gateStart, gateEnd, gateLevel, ascanOffset, ref ascanData, 1.0f);
                gateResults[gateIndex * GATE_RESULT_SIZE + MAX_AMPLITUDE] = maxAmplitude;

                // A floating level scales Level by the gate's maximum and is floored at
                // MinFloatPercentage of full scale. Level 128, maximum 200 and 20% give 100.4
                // against 51, so the level becomes 100.
                if ((gates[gateIndex].GateFlags & OpenCLGateFlags.Floating) == OpenCLGateFlags.Floating)
                {
                    float floatGateLevel = (float)((gates[gateIndex].Level / MAX_DATA_RANGE) * maxAmplitude);
                    float minFloatLevel = (float)((gates[gateIndex].MinFloatPercentage / 100.0) * MAX_DATA_RANGE);
                    gateLevel = (int)Math.Max(floatGateLevel, minFloatLevel);
                }
                // Records the level actually used, floating or fixed.
                gateResults[gateIndex * GATE_RESULT_SIZE + FLOAT_LEVEL] = gateLevel;


                // The flank search uses the possibly floated level; the peak search also gets the
                // maximum found before floating.
                AnalyseFlank_CPU(gateIndex, gateStart, gateEnd, gateLevel, gates[gateIndex].FlankIndex, (int)gates[gateIndex].FlankAdjustment, ascanOffset, ref ascanData, ref gateResults, 1.0f);
                AnalysePeak_CPU(gateIndex, gateStart, gateEnd, gateLevel, ascanOffset, ref ascanData, maxAmplitude, ref gateResults, 1.0f, gates[gateIndex].DPSPercentage);
            }

            return gateResults;
        }

        /// <summary>
        /// Returns the largest scaled sample in [gateStart, gateEnd), starting from 0, so an empty
        /// range gives 0. Each product is truncated to an int.
        /// </summary>
        public int Amplitude_CPU(int gateIndex, int gateStart, int gateEnd, int gateLevel, int ascanOffset, ref byte[] sourceData, float dataMultiplier = 1.0f)
        {
            int maxAmplitude = 0;
            for (int idx = gateStart; idx < gateEnd; idx++)
            {
                int sourceIndex = ascanOffset + idx;
                int data = (int)(sourceData[sourceIndex] * dataMultiplier);
                if (data > maxAmplitude)
                {
                    maxAmplitude = data;
                }
            }

            return maxAmplitude;
        }


        /// <summary>
        /// The first index in the gate whose sample reaches both gateLevel and maxAmplitude becomes
        /// the peak, with its amplitude stored as a percentage of 255. If no sample qualifies, the
        /// peak slots keep their earlier values. The method returns after that first match.
        /// </summary>
        void AnalysePeak_CPU(int gateIndex, int gateStart, int gateEnd,int gateLevel, int ascanOffset, ref byte[] sourceData, float maxAmplitude, ref float[] gateResults, float dataMultiplier, float dpsPercentage)
        {
            for (int idx = gateStart; idx < gateEnd; idx++)
            {
                int sourceIndex = ascanOffset + idx;
                float dataValue = sourceData[sourceIndex] * dataMultiplier;
                if (dataValue >= gateLevel && dataValue >= maxAmplitude)
                {
                    gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_IDX] = idx;
                    gateResults[gateIndex * GATE_RESULT_SIZE + PEAK_AMPLITUDE] = (maxAmplitude / MAX_DATA_RANGE) * 100;
                    // Walks backward from just before the peak. A sample is treated as an earlier
                    // local maximum when it rises from its left neighbour and is not below its
                    // right one. Each such maximum within dpsPercentage of the peak replaces it,
                    // so the leftmost qualifying one is kept. Example: peak 200, 10%, local
                    // maximum 185 gives 7.5%, so it moves there.
                    if (dpsPercentage > 0)
                    {
                        float value = -1;
                        for (int dpsidx = idx - 1; dpsidx > gateStart + 1; dpsidx--)
                        {
                                sourceIndex = ascanOffset + dpsidx;
                                // descending
                                float desc = (sourceData[sourceIndex - 1] * dataMultiplier) - (sourceData[sourceIndex] * dataMultiplier);
                                // value starts at -1, so the sample right before the peak cannot
                                // qualify on the first step.
                                if (value >= 0 && desc < 0)
                                {
                                    dataValue = sourceData[sourceIndex] * dataMultiplier;
                                    var calcDPS = ((maxAmplitude - dataValue )/ maxAmplitude) * 100.0;
                                    if(calcDPS <= dpsPercentage)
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

        /// <summary>
        /// Counts upward crossings, where one sample is below gateLevel and the next is at or above
        /// it. The flankIndex-th crossing is recorded as the index before it plus flankAdjustment,
        /// and the gate is marked triggered. With flankIndex 2 and crossings at 40 and 90, the
        /// result is 90 + adjustment. A flankIndex of 0 never reaches 0 after decrementing, so it
        /// never triggers.
        /// </summary>
        void AnalyseFlank_CPU(int gateIndex, int gateStart, int gateEnd,int gateLevel, int flankIndex, int flankAdjustment, int ascanOffset, ref byte[] sourceData, ref float[] gateResults, float dataMultiplier)
        {
            for (int idx = gateStart; idx < gateEnd - 1; idx++)
            {
                int sourceIndex = ascanOffset + idx;
                float dataValue = sourceData[sourceIndex] * dataMultiplier;
                float dataValueNext = sourceData[sourceIndex + 1] * dataMultiplier;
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

            // Without the requested crossing, both slots are zeroed; TRIGGERED tells this apart
            // from a real flank at index 0.
            gateResults[gateIndex * GATE_RESULT_SIZE + FLANK_IDX] = 0;
            gateResults[gateIndex * GATE_RESULT_SIZE + TRIGGERED] = 0;
        }
        #endregion

        #region Interface

        /// <summary>
        /// Releases buffers, then kernel, program, queue and context, nulling each field, so a
        /// repeated call releases nothing more.
        /// </summary>
        public void Dispose()
        {
            ClearData();
            if (reprocessKernel != null) { reprocessKernel.Dispose(); reprocessKernel = null; }
            if (program != null) { program.Dispose(); program = null; }
            if (commands != null) { commands.Dispose(); commands = null; }
            if (context != null) { context.Dispose(); context = null; }
        }

        /// <summary>
        /// Lists every device on every platform except those whose trimmed name starts with the
        /// literal prefix below.
        /// </summary>
        public List<OpenCLDeviceInfo> GetDevices()
        {
            List<OpenCLDeviceInfo> devices = new List<OpenCLDeviceInfo>();
            foreach (ComputePlatform platform in ComputePlatform.Platforms)
            {
                foreach (var device in platform.Devices)
                {
                    string validDevice = device.Name.Trim();
                    if (!validDevice.StartsWith("Intel(R) Core(TM)"))
                    {
                        devices.Add(new OpenCLDeviceInfo() { Platform = platform, Device = device });
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Does nothing before InitializeOpenCL; otherwise Flush submits queued commands and Finish
        /// blocks until they complete.
        /// </summary>
        public void Reset()
        {
            if (commands == null)
                return;
            commands.Flush();
            commands.Finish();
        }
        
        /// <summary>
        /// ClearData runs first because the existing device buffers belong to the old context. The
        /// context spans all devices of the platform, but the queue and the kernel build target
        /// only the chosen device. With createKernel false, reprocessKernel is left as it was,
        /// which TestBuildKernel does not need but ExecuteReprocessKernel does.
        /// </summary>
        public void InitializeOpenCL(ComputePlatform platform, ComputeDevice device, bool createKernel = true)
        {
            ClearData();

            this.platform = platform;
            this.device = device;

            var properties = new ComputeContextPropertyList(this.platform);
            if (context != null)
            {
                context.Dispose();
                context = null;
            }

            context = new ComputeContext(this.platform.Devices, properties, null, IntPtr.Zero);

            if (commands != null)
            {
                commands.Dispose();
                commands = null;
            }

            commands = new ComputeCommandQueue(context, this.device, ComputeCommandQueueFlags.None);

            if (createKernel)
            {
                CreateGateCalculatorKernel();
            }
        }

        void ShowDeviceInfo(ComputeDevice device)
        {
            StringBuilder sb = new StringBuilder();
            System.Reflection.PropertyInfo[] properties = device.GetType().GetProperties();
            foreach (PropertyInfo propertyInfo in properties)
            {
                sb.AppendLine(String.Format("{0} : {1}", propertyInfo.Name, propertyInfo.GetValue(device)));
            }
            MessageBox.Show(sb.ToString(), "OpenCL Device Information");
        }

        /// <summary>
        /// If no resource has this name, GetManifestResourceStream returns null and the
        /// StreamReader constructor throws ArgumentNullException.
        /// </summary>
        void CreateGateCalculatorKernel()
        {
            string programSource;

            using (StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Milabex.DSP.UT.OpenCLGateCalculatorKernel.cl")))
            {
                programSource = streamReader.ReadToEnd();
            }

            if (program != null)
            {
                program.Dispose();
                program = null;
            }

            program = new ComputeProgram(context, programSource);

            try
            {
                List<ComputeDevice> computeDevices = new List<ComputeDevice>();
                computeDevices.Add(device);

                // If the build fails, the device's build log is shown in a message box and the
                // exception is thrown again.
                program.Build(computeDevices, null, NotificationHandler, IntPtr.Zero);
                // nvidia retains the build log
                string buildLog = program.GetBuildLog(device);
            }
            catch (Exception ex)
            {
                MessageBox.Show(program.GetBuildLog(device));

                throw ex;
            }

            if (reprocessKernel != null)
            {
                reprocessKernel.Dispose();
                reprocessKernel = null;
            }

            // This name must match a kernel function in the embedded source.
            reprocessKernel = program.CreateKernel("ReprocessKernel");
        }

        /// <summary>
        /// The flag makes repeated calls harmless; the per-run gate buffers are not touched here.
        /// </summary>
        public void ClearData()
        {
            if (buffersCreated)
            {
                buffersCreated = false;
                device_ascanDataBuffer.Dispose();
                device_ascanDataBuffer = null;
                device_cscanDataBuffer.Dispose();
                device_cscanDataBuffer = null;
            }
        }

        /// <summary>
        /// Reads the chosen device, so it throws NullReferenceException before InitializeOpenCL.
        /// </summary>
        public long DeviceMaxMemoryAllocationSize
        {
            get { return device.MaxMemoryAllocationSize; }
        }

        /// <summary>
        /// Returns a new array of cscanWidth * cscanHeight floats read back from the kernel. Gates
        /// and gate calculations are copied into fresh device buffers on every call. The A-scan
        /// buffer wraps the host array given on the first call after ClearData.
        /// </summary>
        public float[] ExecuteReprocessKernel(OpenCLGateInfo[] gates, ref byte[] gateCalculations,
            ref byte[] ascanBuffer, int ascanWidth, int cscanWidth, int cscanHeight, int alternateRowFlip,float dataMultiplier)
        {
            int dataBufferSize = cscanWidth * cscanHeight;
            float[] cscanBuffer = new float[dataBufferSize];
            
            // create buffers
            if(!buffersCreated)
            {
                buffersCreated = true;
                device_ascanDataBuffer = new ComputeBuffer<byte>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.UseHostPointer, ascanBuffer);
                device_cscanDataBuffer = new ComputeBuffer<float>(context, ComputeMemoryFlags.WriteOnly | ComputeMemoryFlags.AllocateHostPointer, dataBufferSize);
            }

            // create gate buffers for this execution
            device_gateBuffer = new ComputeBuffer<OpenCLGateInfo>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer, gates);
            device_gateCalculationsBuffer = new ComputeBuffer<byte>(context, ComputeMemoryFlags.ReadOnly | ComputeMemoryFlags.CopyHostPointer, gateCalculations);

            // Argument positions must match the kernel's parameter order.
            reprocessKernel.SetMemoryArgument(0, device_gateBuffer);
            reprocessKernel.SetValueArgument<int>(1, gates.Length);
            reprocessKernel.SetMemoryArgument(2, device_gateCalculationsBuffer);
            reprocessKernel.SetMemoryArgument(3, device_ascanDataBuffer);
            reprocessKernel.SetValueArgument<int>(4, ascanBuffer.Length);
            reprocessKernel.SetValueArgument<int>(5, ascanWidth);
            reprocessKernel.SetMemoryArgument(6, device_cscanDataBuffer);
            reprocessKernel.SetValueArgument<int>(7, cscanWidth);
            reprocessKernel.SetValueArgument<int>(8, cscanHeight);
            reprocessKernel.SetValueArgument<int>(9, alternateRowFlip);
            // MAX_GATES is used as the index here; its value of 10 makes dataMultiplier the
            // eleventh argument, after the ten set above.
            reprocessKernel.SetValueArgument<float>(MAX_GATES, dataMultiplier);

            // Calculate work units
            long localWorkSize = (int)device.MaxWorkGroupSize;
            // round global work size up to be a multiple of local work size
            long globalWorkSize = (long)(Math.Ceiling(((float)(cscanWidth * cscanHeight)) / (float)localWorkSize) * localWorkSize);

            // The map is non-blocking; the Finish after it waits for the mapping to complete
            // before the kernel is queued. The region is unmapped once the read is queued.
            IntPtr mappedAscanData = commands.Map<byte>(device_ascanDataBuffer, false, ComputeMemoryMappingFlags.Read, 0, ascanBuffer.Length, null);
            
            commands.Finish();
            commands.Execute(reprocessKernel, null, new long[] { globalWorkSize }, new long[] { localWorkSize }, null);

            // Read output
            commands.ReadFromBuffer(device_cscanDataBuffer, ref cscanBuffer, false, null);
            commands.Unmap(device_ascanDataBuffer, ref mappedAscanData, null);

            // The read above is non-blocking, so this wait must come before cscanBuffer is
            // returned.
            commands.Finish();
            
            device_gateBuffer.Dispose();
            device_gateBuffer = null;
            device_gateCalculationsBuffer.Dispose();
            device_gateCalculationsBuffer = null;

            return cscanBuffer;
        }


        /// <summary>
        /// Compiles the given source for every device in the current context and returns "Success",
        /// or the exception message followed by the build log. The temporary program is disposed in
        /// every case.
        /// </summary>
        public string TestBuildKernel(string kernelSource)
        {
            ComputeProgram testProgram = null;
            try
            {
                testProgram = new ComputeProgram(context, kernelSource);

                testProgram.Build(null, null, NotificationHandler, IntPtr.Zero);
                return "Success";
            }
            catch (Exception ex)
            {
                string buildLog = testProgram != null ? testProgram.GetBuildLog(device) : string.Empty;
                return ex.Message + "\r\n" + buildLog;
            }
            finally
            {
                if (testProgram != null) testProgram.Dispose();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// An empty build callback passed to every program build.
        /// </summary>
        void NotificationHandler(Cloo.Bindings.CLProgramHandle programHandle, IntPtr userDataPtr)
        {
        }

        #endregion
    }
}
