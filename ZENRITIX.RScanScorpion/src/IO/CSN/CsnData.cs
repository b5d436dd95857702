/*
 * The settings record at the start of a Scorpion .bsn file: a packed Delphi record read by
 * DelphiFileLoader<CsnData>(true), followed directly by DataLength x TbLength A-scan samples as
 * 2 hex characters each. Units as in XPSHeader.
 */
using Milabex.IO.Delphi;

namespace Milabex.IO.CSN
{
	public class CsnData
	{
		[DelphiString(40)] public string Company;
		[DelphiString(40)] public string Client;
		[DelphiString(40)] public string Location;
		[DelphiString(40)] public string Component;
		[DelphiString(40)] public string Operator;
		[DelphiString(40)] public string TestDate;
		[DelphiString(40)] public string Scanner;
		[DelphiString(40)] public string Probe;

		public int DataLength;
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
	}
}
