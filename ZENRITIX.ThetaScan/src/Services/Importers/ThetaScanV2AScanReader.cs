/*
 * Reads single A-scans from a pair of files: a header file at the given path and a companion
 * "_DATA" file that holds a Delphi-format C-scan record followed by raw 16-bit samples.
 * OpenAScanFile loads the C-scan index table, notes where the samples begin, opens both streams
 * and sizes the buffers. GetAscanBuffer reopens files only when the path changes and re-reads only
 * when the position changes, converting samples to bytes. Close releases both streams.
 */
using Milabex.IO.AScan;
using Milabex.IO.Delphi;
using Milabex.IO.THS;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZENRITIX.ThetaScan.Services.Importers
{
  /// <summary>
  /// Used by the ThetaScan V2 import code
  /// </summary>
  public class ThetaScanV2AScanReader : Milabex.DSP.UT.IAScanDataReader
  {
    private string activeAScanPath;
    private FileStream activeAScanDataStream;
    private FileStream activeAScanHeaderStream;

    /// <summary>
    /// (-1, -1) means no position is cached, so the next GetAscanBuffer call reads from disk.
    /// </summary>
    private Point activeDataPosition = new Point(-1, -1);
    /// <summary>
    /// The same array is passed to every SignalBuffer1D this reader returns.
    /// </summary>
    private byte[] dataBuffer;
    private byte[] tempBuffer;


    private AScanDataHeader header;
    /// <summary>
    /// Byte position in the _DATA file just after the C-scan record; index entries are added to it
    /// to locate samples.
    /// </summary>
    private long aScanOffset;
    private THSCScanData thsCScan;

    public AScanDataHeader AScanDataHeader
    {
      get { return header; }
      set { header = value; }
    }

    public ThetaScanV2AScanReader()
    {
    }

    #region IAScanDataReader Members

    public System.Collections.Generic.IEnumerable<int> SupportedDevices
    {
        get
        {
            yield return 302;
        }
    }

    public void Close()
    {
      if (activeAScanDataStream != null)
      {
        activeAScanDataStream.Close();
        activeAScanDataStream = null;
        // Clearing the path makes the next GetAscanBuffer call reopen the files.
        activeAScanPath = "";
      }

      if (activeAScanHeaderStream != null)
      {
        activeAScanHeaderStream.Close();
        activeAScanHeaderStream = null;
      }
    }

    public Milabex.DSP.SignalBuffer1D<Byte> GetAscanBuffer(string ascanPath, Point dataPosition, int dataWidth, int offset)
    {
      if (activeAScanPath != ascanPath)
      {
        OpenAScanFile(ascanPath);
        activeAScanPath = ascanPath;
      }

      if ((dataBuffer == null) || (activeDataPosition != dataPosition))
      {
        activeDataPosition = dataPosition;

        // Convert position into array indices
        int xIndex = (int)activeDataPosition.X;
        // Y is flipped: with 100 entries in dimension 1, Y = 0 maps to index 99 and Y = 99 to 0.
        int yIndex = (int)Math.Round(thsCScan.AScanIndex.GetLength(1) - activeDataPosition.Y - 1,0);

        // Positions outside the index table give a zeroed buffer; this relies on a file having
        // been opened so dataBuffer exists.
        if (xIndex < 0 || yIndex < 0 || xIndex > thsCScan.AScanIndex.GetUpperBound(0) || yIndex > thsCScan.AScanIndex.GetUpperBound(1))
        {
          Array.Clear(dataBuffer, 0, dataBuffer.Length);
          return new Milabex.DSP.SignalBuffer1D<Byte>(dataBuffer);
        }

        // A negative entry, or one whose full A-scan would run past the end of the data file,
        // gives a zeroed buffer.
        long aScanIndex = thsCScan.AScanIndex[xIndex, yIndex];

        //No AScan data for this position
        if (aScanIndex < 0 || aScanIndex + aScanOffset > (activeAScanDataStream.Length - tempBuffer.Length))
        {
          Array.Clear(dataBuffer, 0, dataBuffer.Length);
          return new Milabex.DSP.SignalBuffer1D<Byte>(dataBuffer);
        }

        activeAScanDataStream.Seek(aScanIndex + aScanOffset, SeekOrigin.Begin);
        activeAScanDataStream.Read(tempBuffer, 0, tempBuffer.Length);

        // Each Int16 sample is doubled and clamped to 0..255, so 100 becomes 200, 130 becomes 255
        // and -5 becomes 0.
        const float gain = 2.00f;

        // Copy from an int16 buffer to a byte buffer, using a hard limiter
        for (int i = 0; i < dataBuffer.Length; i++)
          dataBuffer[i] = (Byte)Math.Max(0, Math.Min(gain * BitConverter.ToInt16(tempBuffer, i << 1), 255));
      }

      return new Milabex.DSP.SignalBuffer1D<Byte>(dataBuffer);
    }

    public void OpenAScanFile(string sourcePath)
    {
      if (activeAScanDataStream != null)
      {
        activeAScanDataStream.Close();
        activeAScanDataStream.Dispose();
          
        activeAScanHeaderStream.Close();
        activeAScanHeaderStream.Dispose();
      }

      // The _DATA file is read here only to parse the record and find the sample offset; it is
      // reopened below for A-scan reads.
      using (var fs = File.OpenRead(sourcePath + "_DATA"))
      using (BinaryReader binaryReader = new BinaryReader(fs))
      {
        DelphiFileLoader<THSCScanData> loader = new DelphiFileLoader<THSCScanData>(true);
        thsCScan = loader.Load(binaryReader);
        aScanOffset = fs.Position;
      }

      activeAScanHeaderStream = File.OpenRead(sourcePath);
      activeAScanDataStream = File.OpenRead(sourcePath + "_DATA");
      header = AScanDataHeader.Read(activeAScanHeaderStream);
      activeDataPosition = new Point(-1, -1);

      // Samples are two bytes each, so AScanLengthForFile 1024 gives 512 output bytes; buffers are
      // reallocated only when that size changes.
      if ((dataBuffer == null) || (dataBuffer.Length != (thsCScan.AScanLengthForFile >> 1)))
      {
        dataBuffer = new byte[thsCScan.AScanLengthForFile >> 1]; //signed to unsigned
        tempBuffer = new byte[thsCScan.AScanLengthForFile];
      }
    }

    public bool SupportsDevice(int deviceType)
    {
      // True only for device type 302.
      return SupportedDevices.Contains(deviceType);
    }

    #endregion
  }
}
