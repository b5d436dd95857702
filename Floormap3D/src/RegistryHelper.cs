using Microsoft.Win32;

namespace Floormap3D
{
	/// <summary>
	/// Reads the program's settings under a registry key: the user's value first, then the
	/// machine's.
	/// </summary>
	public static class RegistryHelper
	{
		/// <summary>The value, or null when neither hive has it.</summary>
		public static object GetRegistryValue(string key, string name)
		{
			foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
			{
				using (RegistryKey k = hive.OpenSubKey(key))
				{
					object value = k?.GetValue(name);
					if (value != null) return value;
				}
			}
			return null;
		}

		/// <summary>True for a non-zero number or the text "true" (any case); false when missing.</summary>
		public static bool GetBoolean(string key, string name)
		{
			object value = GetRegistryValue(key, name);
			if (value is int i) return i != 0;
			if (value is long l) return l != 0;
			bool b;
			return value != null && bool.TryParse(value.ToString(), out b) && b;
		}
	}
}
