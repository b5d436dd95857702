using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace Milabex.Input
{
    /// <summary>Turns a WPF key into the character it types with the current keyboard layout and modifier state.</summary>
    public static class KeyMapper
    {
        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] keyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint code, uint mapType);

        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint virtualKey, uint scanCode, byte[] keyState,
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeConst = 64)] StringBuilder buffer, int bufferSize, uint flags);

        /// <summary>The character for the key, or '\0' when the key types none.</summary>
        public static char GetCharFromKey(Key key)
        {
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyState = new byte[256];
            GetKeyboardState(keyState);
            uint scanCode = MapVirtualKey((uint)virtualKey, 0);
            StringBuilder buffer = new StringBuilder(2);
            int count = ToUnicode((uint)virtualKey, scanCode, keyState, buffer, buffer.Capacity, 0);
            return count > 0 ? buffer[0] : '\0';
        }
    }
}
