using Microsoft.Win32;

namespace Milabex.Core
{
    public static class RegistryHelper
    {
        /// <summary>True when a COM class with the ProgID is registered.</summary>
        public static bool FindClass(string progId)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId))
            {
                return key != null;
            }
        }
    }
}
