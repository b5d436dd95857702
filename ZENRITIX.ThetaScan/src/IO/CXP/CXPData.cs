/*
 * A first-generation ThetaScan .cxp file: an unpacked (aligned) Delphi record read by
 * DelphiFileLoader<CXPData>(false), ending with the fixed 751 x 376 C-scan grid, indexed [x, y].
 */
using Milabex.IO.Delphi;

namespace Milabex.IO.CXP
{
	public class CXPData
	{
		[DelphiString(40)] public string Company;
		[DelphiString(40)] public string Client;
		[DelphiString(40)] public string Location;
		[DelphiString(40)] public string Component;
		[DelphiString(40)] public string Operator;
		[DelphiString(40)] public string TestDate;
		[DelphiString(40)] public string Scanner;
		[DelphiString(40)] public string Probe;

		public double Gain;
		public double Delay;
		public int TbLength;
		public int Velocity;
		public int GateLevel;
		public int GateStart;
		public int GateEnd;
		public double Resolution;

		[DelphiArray(751, 376)] public float[,] CScanData;
	}
}
