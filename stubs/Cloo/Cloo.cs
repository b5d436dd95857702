// Stand-in for Cloo, the OpenCL binding library (not served; no OpenCL device here).
// Only the members that the project calls. No platform is ever found: ComputePlatform.Platforms is empty,
// so callers take their "no OpenCL device" paths; creating a context or program throws ComputeException.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cloo
{
    public class ComputeException : Exception
    {
        public ComputeException(string message) : base(message) { }

        internal static ComputeException NoPlatform()
        {
            return new ComputeException("No OpenCL platform is available.");
        }
    }

    public abstract class ComputeResource : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ComputePlatform
    {
        private static readonly ReadOnlyCollection<ComputePlatform> platforms =
            new ReadOnlyCollection<ComputePlatform>(new List<ComputePlatform>());

        private ComputePlatform()
        {
        }

        /// <summary>The OpenCL platforms installed: none here.</summary>
        public static ReadOnlyCollection<ComputePlatform> Platforms
        {
            get { return platforms; }
        }

        public string Name { get; private set; }

        public ReadOnlyCollection<ComputeDevice> Devices { get; private set; }
    }

    public class ComputeDevice
    {
        private ComputeDevice()
        {
        }

        public string Name { get; private set; }
        public long MaxMemoryAllocationSize { get; private set; }
        public long MaxWorkGroupSize { get; private set; }
        public ComputePlatform Platform { get; private set; }
    }

    public class ComputeContextPropertyList
    {
        public ComputeContextPropertyList(ComputePlatform platform)
        {
            Platform = platform;
        }

        public ComputePlatform Platform { get; private set; }
    }

    public delegate void ComputeContextNotifier(string errorInfo, IntPtr clDataPtr, IntPtr clDataSize, IntPtr userDataPtr);

    public delegate void ComputeProgramBuildNotifier(Bindings.CLProgramHandle programHandle, IntPtr notifyDataPtr);

    public class ComputeContext : ComputeResource
    {
        public ComputeContext(ICollection<ComputeDevice> devices, ComputeContextPropertyList properties, ComputeContextNotifier notify, IntPtr notifyDataPtr)
        {
            throw ComputeException.NoPlatform();
        }
    }

    [Flags]
    public enum ComputeCommandQueueFlags : long
    {
        None = 0,
        OutOfOrderExecution = 1,
        Profiling = 2
    }

    [Flags]
    public enum ComputeMemoryFlags : long
    {
        None = 0,
        ReadWrite = 1,
        WriteOnly = 2,
        ReadOnly = 4,
        UseHostPointer = 8,
        AllocateHostPointer = 16,
        CopyHostPointer = 32
    }

    [Flags]
    public enum ComputeMemoryMappingFlags : long
    {
        None = 0,
        Read = 1,
        Write = 2
    }

    public abstract class ComputeMemory : ComputeResource
    {
    }

    public class ComputeBuffer<T> : ComputeMemory where T : struct
    {
        public ComputeBuffer(ComputeContext context, ComputeMemoryFlags flags, T[] data)
        {
            throw ComputeException.NoPlatform();
        }

        public ComputeBuffer(ComputeContext context, ComputeMemoryFlags flags, long count)
        {
            throw ComputeException.NoPlatform();
        }
    }

    public class ComputeEventBase
    {
    }

    public class ComputeCommandQueue : ComputeResource
    {
        public ComputeCommandQueue(ComputeContext context, ComputeDevice device, ComputeCommandQueueFlags properties)
        {
            throw ComputeException.NoPlatform();
        }

        public void Flush() { }

        public void Finish() { }

        public IntPtr Map<T>(ComputeBuffer<T> buffer, bool blocking, ComputeMemoryMappingFlags flags, long offset, long region, ICollection<ComputeEventBase> events) where T : struct
        {
            throw ComputeException.NoPlatform();
        }

        public void Unmap(ComputeMemory memory, ref IntPtr mappedPtr, ICollection<ComputeEventBase> events)
        {
            throw ComputeException.NoPlatform();
        }

        public void Execute(ComputeKernel kernel, long[] globalWorkOffset, long[] globalWorkSize, long[] localWorkSize, ICollection<ComputeEventBase> events)
        {
            throw ComputeException.NoPlatform();
        }

        public void ReadFromBuffer<T>(ComputeBuffer<T> source, ref T[] destination, bool blocking, ICollection<ComputeEventBase> events) where T : struct
        {
            throw ComputeException.NoPlatform();
        }
    }

    public class ComputeProgram : ComputeResource
    {
        public ComputeProgram(ComputeContext context, string source)
        {
            throw ComputeException.NoPlatform();
        }

        public void Build(ICollection<ComputeDevice> devices, string options, ComputeProgramBuildNotifier notify, IntPtr notifyDataPtr)
        {
            throw ComputeException.NoPlatform();
        }

        public string GetBuildLog(ComputeDevice device)
        {
            return string.Empty;
        }

        public ComputeKernel CreateKernel(string functionName)
        {
            throw ComputeException.NoPlatform();
        }
    }

    public class ComputeKernel : ComputeResource
    {
        private ComputeKernel()
        {
        }

        public void SetMemoryArgument(int index, ComputeMemory memObj)
        {
            throw ComputeException.NoPlatform();
        }

        public void SetValueArgument<T>(int index, T data) where T : struct
        {
            throw ComputeException.NoPlatform();
        }
    }
}

namespace Cloo.Bindings
{
    public struct CLProgramHandle
    {
        public IntPtr Value { get; private set; }
    }
}
