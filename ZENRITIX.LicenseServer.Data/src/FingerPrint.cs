/*
 * Builds a machine fingerprint from the hardware addresses of the network adapters and checks a
 * given address against them. Value gets the adapters from GetNetworkInterfaces, drops loopback
 * adapters and those whose address is null or all zero, and returns the rest as distinct strings.
 * It throws LicenseException when no adapter exists or none has a usable address. IsValid reads
 * the adapters again itself and reports whether any usable one has the given address.
 */
namespace ZENRITIX.LicenseServer.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;

    public class FingerPrint
    {
        private static string fingerPrint = string.Empty;

        public static List<string> Value()
        {
            List<NetworkInterface> listNet = GetNetworkInterfaces();

            if (listNet.Count == 0)
            {
                throw new LicenseException("No network interfaces found, cannot generate fingerprint!");
            }

            // This order replaces the fastest-first order from GetNetworkInterfaces and is the
            // order callers get back.
            listNet = listNet.OrderBy(p => p.GetPhysicalAddress().GetHashCode()).ToList();

            List<string> addresses = new List<string>();

            for (int i = 0; i < listNet.Count; i++)
            {
                NetworkInterface ni = listNet[i];

                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }

                PhysicalAddress address = ni.GetPhysicalAddress();
                if (address == null || IsEmptyAddress(address))
                {
                    continue;
                }

                // The result is uppercase hex with no separators, so the bytes 00-1A-2B-3C-4D-5E
                // become "001A2B3C4D5E".
                addresses.Add(address.ToString());
            }
            

            // This case covers adapters that exist but are all loopback or empty, which the
            // earlier count check cannot catch.
            if (addresses.Count == 0)
            {
                throw new LicenseException("No valid network interface found, cannot generate fingerprint!");
            }

            // Two adapters can report the same address, and Distinct drops the repeats.
            addresses = addresses.Select(p => p).Distinct().ToList();

            return addresses;
        }

        /// <summary>
        ///  Check if physical address only contains zero byte
        /// </summary>
        public static bool IsEmptyAddress(PhysicalAddress physicalAddress)
        {
            byte[] bytes = physicalAddress.GetAddressBytes();

            // A zero-length address never enters the loop, so it also counts as empty.
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static List<NetworkInterface> GetNetworkInterfaces()
        {
            List<NetworkInterface> listNetWorkInterfaces = new List<NetworkInterface>();

            listNetWorkInterfaces.AddRange(NetworkInterface.GetAllNetworkInterfaces());

            // Speed is in bits per second, so the fastest adapters come first.
            return listNetWorkInterfaces.OrderByDescending(ni => ni.Speed).ToList();
        }

        /// <summary>
        /// Compares case-insensitively against every adapter with a usable address; empty
        /// (loopback) and all-zero addresses never match, so a blank hid is not valid anywhere.
        /// </summary>
        public static bool IsValid(string checkAddress)
        {
            NetworkInterface[] netWorkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in netWorkInterfaces)
            {
                PhysicalAddress address = ni.GetPhysicalAddress();
                // The adapter side has no separators, so a dashed form such as "00-1A-2B-3C-4D-5E"
                // never matches.
                if (address != null && !IsEmptyAddress(address) && address.ToString().ToUpper() == checkAddress.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
