/*
 * Runs the filter chain on a data set in a separate filter.exe process and returns the filtered
 * FilterSandbox to the caller. The host side, RunExternal with ref arguments, creates the server
 * ends of two named pipes, starts the child, writes a SandboxInput to FM3ToFilter and reads a
 * SandboxOutput from FM3FromFilter. RunExternalPipe is the matching client side by pipe name: it
 * reads the input, runs the stream overload of RunExternal, buffers the result and sends it back.
 * RunInternal runs the sandbox steps in the current process without pipes. The static
 * MinimumFilterLength and the MinimumDataLength event pass the minimum data length from each host
 * run to the rest of the program.
 */
using FastSerializer.Serialization;
using MilaBex.FileFormats.FMTank;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace MilaBex.SignalProcessing
{
    public class SandboxHelper
    {
        private const bool useExternal = true;
        /// <summary>
        /// Backing delegate for the MinimumDataLength event; the accessors change it only through
        /// compare-exchange, and the host reads it directly when it raises the event.
        /// </summary>
        private static MinimumDataLengthDlgt fn;

        /// <summary>
        /// Set on each host run to the minimum data length the child reported, before the run's
        /// success or failure is checked.
        /// </summary>
        public static int MinimumFilterLength;
        /// <summary>
        /// The top/bottom settings file (TopBottomSettings.xml) the filter chain reads.
        /// </summary>
        public static string TopBottomSettingsFile;

        public delegate void MinimumDataLengthDlgt(int length);

        /// <summary>
        /// The accessors add and remove handlers without a lock: each reads the current list,
        /// builds a combined or reduced delegate, and swaps it in only if fn still holds the value
        /// it read. If another thread changed fn in the meantime, the loop retries with the newer
        /// value, so no subscription is lost.
        /// </summary>
        public static event MinimumDataLengthDlgt MinimumDataLength
        {
            add
            {
                MinimumDataLengthDlgt ev = fn;
                MinimumDataLengthDlgt temp;

                do
                {
                    temp = ev;
                    var newVal = (MinimumDataLengthDlgt)Delegate.Combine(temp, value);
                    ev = System.Threading.Interlocked.CompareExchange(ref fn, newVal, temp);
                } while (ev != temp);
            }

            remove
            {
                MinimumDataLengthDlgt ev = fn;
                MinimumDataLengthDlgt temp;

                do
                {
                    temp = ev;
                    var newValue = (MinimumDataLengthDlgt)Delegate.Remove(temp, value);
                    ev = Interlocked.CompareExchange(ref fn, newValue, temp);
                } while (ev != temp);
            }
        }

        /// <summary>
        /// Client side of the pipe pair: connects to FM3ToFilter for input, and only after the
        /// whole filter run has finished connects to FM3FromFilter and sends the result.
        /// </summary>
        public static void RunExternalPipe(object reset)
        {
            using (var inPipe = new NamedPipeClientStream(".", "FM3ToFilter", PipeDirection.In, PipeOptions.Asynchronous))
            {
                inPipe.Connect();

                // The result is buffered in memory, so the output pipe is opened only once the
                // complete SandboxOutput bytes exist.
                using (var result = new MemoryStream())
                {
                    RunExternal(inPipe, result);

                    result.Seek(0, SeekOrigin.Begin);

                    using (var outPipe = new NamedPipeClientStream(".", "FM3FromFilter", PipeDirection.Out, PipeOptions.Asynchronous))
                    {
                        outPipe.Connect();

                        result.CopyTo(outPipe);
                        outPipe.Flush();
                        try { outPipe.WaitForPipeDrain(); } catch (PlatformNotSupportedException) { } // Mono has no pipe drain
                    }
                }
            }
        }

        /// <summary>
        /// Runs the filter chain for one serialized SandboxInput and writes a SandboxOutput in the
        /// finally block. Deserialization comes before the try, so if reading the input throws, the
        /// exception propagates and no output is written. Exceptions from the filter steps are
        /// stored in RunException instead of propagating.
        /// </summary>
        public static void RunExternal(Stream inStream, Stream outStream)
        {
            var formatter = new BinaryFormatter();
            // The binder maps only the SandboxInput type name; any other type in the stream throws
            // SerializationException.
            formatter.Binder = new SandboxInputBinder();
            var input = (SandboxInput)formatter.Deserialize(inStream);
            var output = new SandboxOutput();

            try
            {
                var sandbox = new FilterSandbox(input.Data, input.Config) { OverrideByteSave = input.OverrideByteSave };
                sandbox.ModulatingFilterLength = input.FilterLength;
                sandbox.ChannelsToDisable = input.ChannelsToDisable;

                // The input must have more rows than this minimum. For example, with a minimum of
                // 100, a 100-row data set is rejected with Success false and a null Sandbox, while
                // a 101-row data set is filtered.
                output.MinimumDataLength = sandbox.GetMinimumDataLength();

                if (input.Data.GetLength(0) <= output.MinimumDataLength)
                {
                    sandbox = null;
                    output.Success = false;
                }
                else
                {
                    if (input.Config != null)
                    {
                        sandbox.SetCalibrationPeaks(input.Config, input.TopBottomSettingsFile);
                    }

                    sandbox.SetPlateThickness(input.Thickness);
                    sandbox.ModulatingFilterLength = input.FilterLength;
                    sandbox.Filter(128, 4);

                    sandbox.PreSaveProcessing();

                    output.Success = true;
                }

                output.Sandbox = sandbox;
            }
            catch (Exception ex)
            {
                output.RunException = ex;
            }
            finally
            {
                using (var partialInMemBuff = new MemoryStream())
                {
                    // The output is serialized into memory first, so only the finished bytes reach
                    // outStream.
                    BinarySerialize.Save(partialInMemBuff, output);

                    // GetBuffer returns the whole internal array, which can be longer than the
                    // data written, so only Length bytes are copied.
                    outStream.Write(partialInMemBuff.GetBuffer(), 0, (int)partialInMemBuff.Length);
                    outStream.Flush();
                }
            }
        }

        /// <summary>
        /// Turns raw scan bytes into a rows-by-256 array: each complete 320-byte record becomes one
        /// row made of bytes 64 to 319 of that record. For example, 700 bytes give 2 rows, with row
        /// 1 taken from bytes 384 to 639, and the last 60 bytes are dropped by the integer
        /// division.
        /// </summary>
        public static double[,] ConverScannerDataToFilter(byte[] scanData)
        {
            var result = new double[scanData.Length / 320, 256];

            for (var col = 0; col < result.GetLength(0); col++)
            {
                var colOffset = 320 * col + 64;

                for (var channel = 0; channel < 256; channel++)
                {
                    result[col, channel] = scanData[colOffset + channel];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the data has no more rows than the sandbox's minimum length; otherwise
        /// it returns the filtered sandbox.
        /// </summary>
        private static FilterSandbox RunInternal(ref ConfigDetails config, ref double[,] data, bool overrideByteSave, decimal thickness,
            int filterLength)
        {
            var sandbox = new FilterSandbox(data, config)
            {
                OverrideByteSave = overrideByteSave
            };

            var minLength = sandbox.GetMinimumDataLength();

            if (data.GetLength(0) <= minLength)
            {
                sandbox = null;
            }
            else
            {
                if (config != null)
                {
                    sandbox.SetCalibrationPeaks(config, TopBottomSettingsFile);
                }

                sandbox.SetPlateThickness(thickness);
                sandbox.Filter(128, 4);

                sandbox.PreSaveProcessing();
            }

            return sandbox;
        }

        /// <summary>
        /// Host side of an external run. It returns the filtered sandbox, or null after a message
        /// box when the child reports too little data or when any other exception occurs. A
        /// Win32Exception, such as Process.Start failing to launch filter.exe, ends the whole
        /// application with exit code 1.
        /// </summary>
        public static FilterSandbox RunExternal(ref ConfigDetails config, ref double[,] data, bool overrideByteSave, decimal thickness,
            int filterLength, int channelsToRemove)
        {
            var input = new SandboxInput()
            {
                FileFormatVersion = FileFormat.Version,
                Config = config,
                Data = data,
                OverrideByteSave = overrideByteSave,
                Thickness = thickness,
                FilterLength = filterLength,
                ChannelsToDisable = channelsToRemove,
                TopBottomSettingsFile = TopBottomSettingsFile
            };

            Process process = null;
            try
            {
                // Both server pipes exist before the child starts, so the child's client
                // connections can succeed; each pipe allows only one instance.
                using (NamedPipeServerStream inPipe = new NamedPipeServerStream("FM3FromFilter", PipeDirection.In, 1, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous))
                using (var outPipe = new NamedPipeServerStream("FM3ToFilter", PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "filter.exe");
                    process.StartInfo.CreateNoWindow = true;

                    process.Start();

                    // Order matters: RunExternalPipe connects to FM3ToFilter and reads its input
                    // first, and connects to FM3FromFilter only after filtering, so the host sends
                    // the input before waiting on inPipe.
                    outPipe.WaitForConnection();

                    BinarySerialize.Save(outPipe, input);
                    try { outPipe.WaitForPipeDrain(); } catch (PlatformNotSupportedException) { } // Mono has no pipe drain

                    inPipe.WaitForConnection();

                    var output = BinarySerialize.Load<SandboxOutput>(inPipe);

                    // Updated even when the run failed or the child reported an exception.
                    MinimumFilterLength = output.MinimumDataLength;

                    FilterSandbox result = null;

                    // An exception caught in the child is rethrown here and handled by the general
                    // catch below, which shows its stack trace and returns null.
                    if (output.RunException != null)
                        throw output.RunException;

                    if (output.Success && output.Sandbox != null)
                    {
                        result = output.Sandbox;

                        // Handlers are told the minimum length only for successful runs.
                        if (fn != null)
                        {
                            fn.Invoke(output.MinimumDataLength);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Icons.SandboxHelper_RunExternal_Data_too_short, Icons.SandboxHelper_RunExternal_Error);
                    }

                    return result;
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.StackTrace, "External Filter Error", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);

                Environment.Exit(1);

                return null;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.StackTrace, "Internal Filter Error", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);

                return null;
            }
            finally
            {
                // WaitForExit throws InvalidOperationException when no process is associated, for
                // example if Start failed, so that case is ignored before disposal.
                if (process != null)
                {
                    try
                    {
                        process.WaitForExit();
                    }
                    catch (InvalidOperationException)
                    {
                    }

                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Limits BinaryFormatter to the single expected type; only the full type name is checked,
        /// not the assembly name.
        /// </summary>
        private sealed class SandboxInputBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(SandboxInput).FullName)
                    return typeof(SandboxInput);

                throw new SerializationException("Unexpected type in filter input: " + typeName);
            }
        }
    }
}
