namespace ZENRITIX.Minoza.Services.Importers
{
	public enum OmniScanDataGroupType
	{
		None = -1,//!< Unknown data group type
		Ascan = 0,//!< A-Scan data group type
		AscanVideo = 1,//!< A-Scan Video data group type
		AscanPeak = 2,//!< A-Scan Peak data group type
		CscanPeak = 10,//!< C-Scan Peak data group type
		CscanTimeOfFlight = 11,//!< C-Scan Time of Flight data group type
		CscanCrossing = 12,//!< C-Scan Crossing data group type
		Analog = 15,
	}
	public enum OmniScanGateType
	{
		None = -1,//!< Unknown gate type
		Synchro = 0,//!< Synchro gate type
		GateA = 1,//!< Gate A type
		GateB = 2,//!< Gate B type. Can be used as a reference when doing, e.g., a <i>TOP-OD</i>.
		Main = 3,//!< Acquisition gate (A-Scan) type
		MainVideo = 4,//!< Video gate type
		MainPeak = 5,//!< Peak gate type
		Gate2Gate1 = 6,//!< Special A-Scan ratio type
		SoftGate = 7,//!< Software gate type
		GateC = 8,//!< Gate C type
		GateD = 9,//!< Gate D type
		ThicknessGate = 10,//!< Thickness gate type
		SoftI = 10,//!< Software I gate type
		SoftA = 11,//!< Software A gate type
		SoftB = 12,//!< Software B gate type
		SoftC = 13,//!< Software C gate type
		SoftD = 14,//!< Software D gate type
	}
	public enum OmniScanMathOp
	{
		None = 0,//!< No mathematical operation applied yet
		Minus = 1,//!< A('G'ate1) - B('G'ate2)
		Plus = 2,//!< A('G'ate1) + B('G'ate2)
	}
}
