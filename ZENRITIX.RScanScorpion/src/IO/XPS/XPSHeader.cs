/*
 * The 552-byte header of a Scorpion .xps file: a packed Delphi record, then DataLength x TbLength
 * A-scan samples as 2 hex characters each. Gate positions and lengths are percentages of the time
 * base, levels percentages of full height; Velocity is in m/s.
 */
using Milabex.IO.Delphi;

namespace Milabex.IO.XPS
{
	public class XPSHeader
	{
		public const int Size = 552;

		[DelphiString(40)] public string Company;
		[DelphiString(40)] public string Client;
		[DelphiString(40)] public string Location;
		[DelphiString(40)] public string Component;
		[DelphiString(40)] public string Operator;
		[DelphiString(40)] public string TestDate;
		[DelphiString(40)] public string Scanner;
		[DelphiString(40)] public string Probe;

		/// <summary>Number of A-scans (rows).</summary>
		public int DataLength;
		/// <summary>Samples per A-scan.</summary>
		public int TbLength;
		public int Velocity;

		public bool Gate1Active;
		public DelphiColor Gate1Color;
		public int Gate1Level;
		public int Gate1Start;
		public int Gate1Length;
		public int Gate1Option;

		public bool Gate2Active;
		public DelphiColor Gate2Color;
		public int Gate2Level;
		public int Gate2Start;
		public int Gate2Length;
		public int Gate2Option;

		public bool IFGateActive;
		public int IFGateLevel;
		public int IFGateStart;
		public int IFGateEnd;
		public int IFGateOption;
		public bool IFaceTriggerActive;

		/// <summary>Unused rest of the header, up to its 552 bytes.</summary>
		[DelphiArray(152)] public byte[] Reserved;

		public static XPSHeader Load(string path)
		{
			return new DelphiFileLoader<XPSHeader>(true).Load(path);
		}
	}
}
