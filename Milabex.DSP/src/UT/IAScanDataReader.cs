using Milabex.IO.AScan;
using System.Collections.Generic;
using System.Windows;

namespace Milabex.DSP.UT
{
    /// <summary>
    /// Interface for typical ascan data file readers
    /// </summary>
    public interface IAScanDataReader
    {
        /// <summary>
        /// get device types that can be read with this reader
        /// </summary>
        IEnumerable<int> SupportedDevices { get; }

        /// <summary>
        /// Returns true if the specified device can be read with this reader
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        bool SupportsDevice(int deviceType);

        /// <summary>
        /// Read an ascan buffer from the data file at a specific location. Supports partial reads using the dataWidth and offset parameters.
        /// </summary>
        /// <param name="ascanPath"></param>
        /// <param name="scanPosition"></param>
        /// <param name="dataWidth"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        SignalBuffer1D<byte> GetAscanBuffer(string ascanPath, Point scanPosition, int dataWidth, int offset = 0);

        /// <summary>
        /// Header containing information about the ascan data.
        /// </summary>
        AScanDataHeader AScanDataHeader { get; }

        /// <summary>
        /// Open a data file for reading
        /// </summary>
        /// <param name="path"></param>
        void OpenAScanFile(string path);

        /// <summary>
        /// Close the data file
        /// </summary>
        void Close();
    }
}
