/*
 * The .CScan companion of a ThetaScan V2 file: a packed Delphi record read by
 * DelphiFileLoader<THSCScanData>(true). Its arrays are sized by the width and height before them,
 * indexed [x, y]. AScanIndex holds the byte offset of each point's A-scan in the .AScan file
 * (-1 where there is none); an A-scan is AScanLengthForFile bytes of int16 samples.
 */
using Milabex.IO.Delphi;

namespace Milabex.IO.THS
{
	public class THSCScanData
	{
		public int CScanWidth;
		public int CScanHeight;
		public int AScanLengthForFile;

		[DelphiArray(nameof(CScanWidth), nameof(CScanHeight))] public float[,] DataArray_gate_1;
		[DelphiArray(nameof(CScanWidth), nameof(CScanHeight))] public float[,] DataArray_gate_2;
		[DelphiArray(nameof(CScanWidth), nameof(CScanHeight))] public int[,] AScanIndex;
	}
}
