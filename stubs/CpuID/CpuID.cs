// Stand-in for the outside CpuID helper used by ZENRITIX.LicenseServer.Data.LicenseChecker:
// runs the x86-64 CPUID instruction from a small block of executable memory (mmap on Linux/Mono,
// VirtualAlloc on Windows) and returns EAX, EBX, ECX, EDX of the requested leaf (16 bytes).
using System;
using System.IO;
using System.Runtime.InteropServices;

public static class CpuID
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void CpuIdFunction(int level, IntPtr buffer);

    // push rbx; mov eax, <level>; mov r8, <buffer>; xor ecx, ecx; cpuid;
    // mov [r8], eax; mov [r8+4], ebx; mov [r8+8], ecx; mov [r8+12], edx; pop rbx; ret
    private static readonly byte[] unixCode = { 0x53, 0x89, 0xF8, 0x49, 0x89, 0xF0, 0x31, 0xC9, 0x0F, 0xA2,
        0x41, 0x89, 0x00, 0x41, 0x89, 0x58, 0x04, 0x41, 0x89, 0x48, 0x08, 0x41, 0x89, 0x50, 0x0C, 0x5B, 0xC3 };
    private static readonly byte[] windowsCode = { 0x53, 0x89, 0xC8, 0x49, 0x89, 0xD0, 0x31, 0xC9, 0x0F, 0xA2,
        0x41, 0x89, 0x00, 0x41, 0x89, 0x58, 0x04, 0x41, 0x89, 0x48, 0x08, 0x41, 0x89, 0x50, 0x0C, 0x5B, 0xC3 };

    [DllImport("libc", SetLastError = true)]
    private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    private static extern int munmap(IntPtr addr, UIntPtr length);

    [DllImport("kernel32", SetLastError = true)]
    private static extern IntPtr VirtualAlloc(IntPtr address, UIntPtr size, uint allocationType, uint protect);

    [DllImport("kernel32")]
    private static extern bool VirtualFree(IntPtr address, UIntPtr size, uint freeType);

    public static byte[] Invoke(int level)
    {
        if (IntPtr.Size != 8 || RuntimeInformation.ProcessArchitecture != Architecture.X64)
            throw new PlatformNotSupportedException("CPUID needs an x86-64 process");

        bool windows = Path.DirectorySeparatorChar == '\\';
        byte[] code = windows ? windowsCode : unixCode;
        UIntPtr size = new UIntPtr((uint)code.Length);
        // read|write|execute; private anonymous mapping (Linux) / commit|reserve (Windows)
        IntPtr memory = windows ? VirtualAlloc(IntPtr.Zero, size, 0x3000, 0x40) : mmap(IntPtr.Zero, size, 7, 0x22, -1, IntPtr.Zero);
        if (memory == IntPtr.Zero || memory == new IntPtr(-1))
            throw new InvalidOperationException("Cannot allocate executable memory for CPUID");

        IntPtr buffer = Marshal.AllocHGlobal(16);
        try
        {
            Marshal.Copy(code, 0, memory, code.Length);
            var function = (CpuIdFunction)Marshal.GetDelegateForFunctionPointer(memory, typeof(CpuIdFunction));
            function(level, buffer);

            byte[] result = new byte[16];
            Marshal.Copy(buffer, result, 0, 16);
            return result;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
            if (windows)
                VirtualFree(memory, UIntPtr.Zero, 0x8000);
            else
                munmap(memory, size);
        }
    }
}
