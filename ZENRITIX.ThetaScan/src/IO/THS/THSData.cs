/*
 * The settings record at the start of a ThetaScan V2 .ths (or .csn) file: a packed Delphi record
 * read by DelphiFileLoader<THSData>(true). Fields lie in this order.
 */
using Milabex.IO.Delphi;

namespace Milabex.IO.THS
{
	public class THSData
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
		/// <summary>Time-base length in samples.</summary>
		public int TbLength;
		/// <summary>Sound velocity in m/s.</summary>
		public int Velocity;
		public double ScanningResolution;

		// Gate positions and lengths are percentages of the time base, levels percentages of full height.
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
		/// <summary>Gate 2 tracking distance, in percent of the time base.</summary>
		public double Gate2TrackingDistance;

		public bool IFGateActive;
		public int IFGateLevel;
		public int IFGateStart;
		public int IFGateEnd;
		public int IFGateOption;
		public bool IFaceTriggerActive;
	}
}
