/*
 * Finds the system path of a present device by walking the interfaces of one device interface
 * class with the SetupAPI functions and taking the first path that contains a given vendor and
 * product code. FindDeviceFromGuid gets a device information set, enumerates its members by index
 * until enumeration fails or a match turns up, and for each member asks for the detail size,
 * allocates an unmanaged buffer and reads the path out of it. The buffer and the information set
 * are released in a finally block, and any exception is logged through DisplayException before it
 * is rethrown.
 */
#region Using Directives

using System;
using System.IO.Ports;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32.SafeHandles;
#endregion

namespace MilaBex.USB
{
	/// <summary>
	/// Finds device paths of attached devices by using the operating system's Plug and Play functions.
	/// </summary>
	sealed class DeviceManagement
	{
		/// <summary>
		/// Shared by all instances; DisplayException writes through it.
		/// </summary>
		static private NLog.Logger logger = NLog.LogManager.GetLogger("DeviceManagement");

		private const string ModuleName = "Device Management";

		/// <summary>
		/// Structs are passed by reference to setupapi.dll, so their cbSize field must be set
		/// before a call, as done at the start of the enumeration.
		/// </summary>
		internal static class NativeMethods
		{
			internal const int DIGCF_PRESENT = 0x00000002;
			internal const int DIGCF_DEVICEINTERFACE = 0x00000010;

			internal struct SP_DEVICE_INTERFACE_DATA
			{
				internal int cbSize;
				internal Guid InterfaceClassGuid;
				internal int Flags;
				internal IntPtr Reserved;
			}

			internal struct SP_DEVICE_INTERFACE_DETAIL_DATA 
			{
				internal int cbSize;
				internal string DevicePath;
			}

			internal struct SP_DEVINFO_DATA 
			{
				internal int cbSize;
				internal Guid ClassGuid;
				internal int DevInst;
				internal int Reserved;
			}

			#region Methods
				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", SetLastError=true)]
				internal static extern IntPtr SetupDiCreateDeviceInfoList( ref Guid ClassGuid, IntPtr hwndParent );

				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", SetLastError=true)]
				internal static extern int SetupDiDestroyDeviceInfoList( IntPtr DeviceInfoSet );
		
				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", SetLastError=true)]
				internal static extern bool SetupDiEnumDeviceInterfaces(
					IntPtr DeviceInfoSet, 
					IntPtr DeviceInfoData, 
					ref Guid InterfaceClassGuid, 
					Int32 MemberIndex, 
					ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData); 
		
				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
				internal static extern IntPtr SetupDiGetClassDevs( 
					ref Guid ClassGuid, 
					IntPtr Enumerator, 
					IntPtr hwndParent, 
					Int32 Flags
					);

				/// <summary>
				/// This overload takes the class GUID as a pointer, so IntPtr.Zero can be passed in
				/// place of a GUID.
				/// </summary>
				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
				internal static extern IntPtr SetupDiGetClassDevs( 
					IntPtr ClassGuid, 
					IntPtr Enumerator, 
					IntPtr hwndParent, 
					Int32 Flags
					);


				[System.Runtime.InteropServices.DllImportAttribute("setupapi.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
				internal static extern bool SetupDiGetDeviceInterfaceDetail( 
					IntPtr DeviceInfoSet, 
					ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, 
					IntPtr DeviceInterfaceDetailData, 
					Int32 DeviceInterfaceDetailDataSize, 
					ref Int32 RequiredSize, 
					IntPtr DeviceInfoData );

				#endregion
		}

		/// <summary>
		/// Uses plug and play functions (setupapi.dll) to find the device path which is used to access the device. 
		/// </summary>
		/// <param name="myGuid">Input: The device interface class GUID to enumerate.</param>
		/// <param name="devicePathName">Output: A Device path that can be used to open read and write handles to the device.</param>
		/// <param name="vid">Input: The vendor ID the device path must contain.</param>
		/// <param name="pid">Input: The product ID the device path must contain.</param>
		/// <returns>True on success, False on failure.</returns>
		internal bool FindDeviceFromGuid(System.Guid myGuid, ref String devicePathName, Int32 vid, Int32 pid)
		{
			Int32 requiredSize					= 0;
			IntPtr deviceInfoSet				= new IntPtr();
			IntPtr deviceInterfaceDetailData	= new IntPtr();
			bool lastDevice						= false;
			bool result							= false;
			NativeMethods.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
			// With vid 0x403 and pid 0x6001 this gives "VID_0403&PID_6001"; the X4 format pads
			// each code to four uppercase hex digits.
			string vidPid = string.Format("VID_{0,4:X4}&PID_{1,4:X4}", vid, pid);

			try {
				// The two flags limit the set to devices that are present and make myGuid an
				// interface class rather than a setup class.
				deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref myGuid, IntPtr.Zero, IntPtr.Zero, NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE);

				bool foundDevice = false;
				int i = 0;

				// Without this size, SetupDiEnumDeviceInterfaces rejects the struct and the loop
				// ends at once with no device found.
				deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);

				do {
					// Begin with 0 and increment through the device interfaces until you find the one you're looking for.
					bool result1 = NativeMethods.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref myGuid, i, ref deviceInterfaceData);

					// Find out if a device information set was retrieved.
					if (! result1)
					{
						// Enumeration failing for index i, whether past the last member or for
						// another reason, ends the loop.
						lastDevice = true;
					}
					else
					{
						// A device is present. Retrieve information about the device interface.
						// Get the device path name to pass to CreateFile.
						NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, IntPtr.Zero, 0, ref requiredSize, IntPtr.Zero);

						// Release the buffer of the previous device interface.
						if (deviceInterfaceDetailData != IntPtr.Zero) {
							// Only one detail buffer is live at a time; the finally block frees
							// whichever one is left.
							Marshal.FreeHGlobal(deviceInterfaceDetailData);
							// Clearing the pointer keeps the finally block from freeing this
							// buffer a second time if the next allocation throws.
							deviceInterfaceDetailData = IntPtr.Zero;
						}

						// Allocate memory for the buffer.
						deviceInterfaceDetailData = Marshal.AllocHGlobal(requiredSize);
						// Store cbSize in the first four bytes of the array. (varies w/ 32bit vs 64bit)
						Marshal.WriteInt32(deviceInterfaceDetailData, (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8 );

						// Call SetupDiGetDeviceInterfaceDetail again.
						// This time, pass a pointer to DetailDataBuffer and the returned required buffer size.
						NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, deviceInterfaceDetailData, requiredSize, ref requiredSize, IntPtr.Zero);

						// Skip over cbsize (4 bytes) to get the address of the devicePathName.
						IntPtr pDevicePathName = new IntPtr(deviceInterfaceDetailData.ToInt64() + 4);

						// Get the String containing the devicePathName.
						devicePathName = Marshal.PtrToStringAuto(pDevicePathName);

						// The path is uppercased so that it matches the uppercase hex in vidPid
						// whatever the case of the letters in the returned path.
						foundDevice = devicePathName.ToUpper().Contains(vidPid);
						
						// Leaving here keeps the matching path in devicePathName; its buffer is
						// still freed in finally.
						if (foundDevice) { break; }
					}
					i++;
				} while (! (lastDevice));

				// On false, devicePathName holds the last path examined, or its value from the
				// caller if no interface was enumerated.
				result = foundDevice;
			}
			catch (Exception ex) {
				DisplayException(ModuleName, ex);
				// A bare throw keeps the original stack trace, and the finally block still
				// releases the unmanaged resources.
				throw;
			}
			finally {
				// Free up memory.
				if (deviceInterfaceDetailData != IntPtr.Zero) {
					Marshal.FreeHGlobal(deviceInterfaceDetailData);
				}

				if (deviceInfoSet != IntPtr.Zero) {
					NativeMethods.SetupDiDestroyDeviceInfoList(deviceInfoSet);
				}
			}

			return result;
		}

		//<summary>
		// If an exception occurs, log the name of the module and routine that caused the exception.
		//</summary>
		//<param name="Name">The module where the exception occurred.</param>
		//<param name="e">Exception object.</param>
		internal static void DisplayException(String Name, Exception e)
		{
			try {
				// TargetSite names the method that threw, so the log line carries module, method
				// and message together.
				string ex = "Exception: " + e.Message + Environment.NewLine + "Module: " + Name + Environment.NewLine + "Method: " + e.TargetSite.Name;

				logger.ErrorException(ex, e);

			}
			catch (Exception ex) {
				DisplayException(ModuleName, ex);
				throw;
			}
		}
	}
}
