/*
 * Runs the main window: on load it shows a splash, finds the data folders through the registry,
 * checks the licence (a key file, then the licensing server, then a local licence file), picks the
 * program mode from command-line flags and licensed modules, loads or seeds the colour maps,
 * creates a hardware or simulated scanner and reopens the last inspection. Navigation swaps the
 * form's single child control through ShowControl, between the designer-built home layout and the
 * panels made in InitialisePanels, each of which is given this form. Panels and helpers share
 * state through public fields (activeTank, activePlate, Fm3Scanner, ColourSettings,
 * InspectionStat) and static ones (Mode, DataLocation, DataLocation2). LoadInspection uses the
 * panels, the scanner and the colour maps, so it needs OnLoad to have built them first.
 * ReprocessOldInspection regenerates every calibration before it refilters each plate's segments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Floormap3D.Panels;
using Floormap3D.Forms;
using MilaBex;
using MilaBex.Controls;
using MilaBex.Controls.Forms;
using static MilaBex.ColourSettings;
using MilaBex.Devices.MFL;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using MilaBex.Controls.Universal;
using SevenZip;
using ZENRITIX.LicenseServer.Data;
using System.Text;
using NLog;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;

namespace Floormap3D
{
	/// <summary>
	/// The main entry class. This class does the main start up and also contains the main form.
	/// </summary>
	[Localizable(true)]
	public partial class MainForm : Form
	{
		#region variables and constructs

		/// <summary>
		/// Some constants and statics
		/// </summary>
		public const string productName = "FM3Di";
		// not to be changed - pointless anyway

		public const int FileVersionNumber = 1;

		/// <summary>
		/// One static NLog logger named "MainForm" serves every instance and the static MyHandler,
		/// so unhandled-exception logging works without a form reference.
		/// </summary>
		private static NLog.Logger logger = NLog.LogManager.GetLogger("MainForm");

		/// <summary>
		/// Stays None until OnLoad resolves it from the licence. The static MultiplyFilterLength
		/// and every mode check in LoadInspection, PopulateFields and the calibration code read it,
		/// so it has to be set before any filter run that should use the MFLi3000 length.
		/// </summary>
		public static MainForm.ProgramMode Mode = MainForm.ProgramMode.None;

		/// <summary>
		/// When true, " BETA" is appended both to the version on the splash screen and to the
		/// window title.
		/// </summary>
		public static bool isBeta = false;
		/// <summary>
		/// OnLoad sets this from the licence: true while the scanning or MFLi3000 module has not
		/// yet expired, and false in desktop mode. FindScanner creates the hardware scanner only
		/// when it is true.
		/// </summary>
		public static bool ScanButtonActive = false;

		/// <summary>
		/// Win32 SendMessage from user32, declared with a bool wParam so that SuspendDrawing and
		/// ResumeDrawing can pass the redraw flag directly.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

		/// <summary>
		/// Win32 WM_SETREDRAW message id: wParam false stops a window from repainting and true lets
		/// it repaint again.
		/// </summary>
		private const int WM_SETREDRAW = 11;

		/// <summary>
		/// Freezes painting of the control and its children until ResumeDrawing is called on the
		/// same control. Reading Handle creates the window if it does not exist yet. Every call
		/// must be paired, or the control stays frozen.
		/// </summary>
		public static void SuspendDrawing(Control parent)
		{
			SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
		}

		public static void ResumeDrawing(Control parent)
		{
			// Turning redraw back on does not repaint what was invalidated while it was off, so
			// the next line forces a full repaint.
			SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
			parent.Refresh();
		}

		/// <summary>
		/// The state that the machine first boots in
		/// </summary>
		private ScannerBase.State startupState = ScannerBase.State.Waiting;

		/// <summary>
		/// Registry location
		/// </summary>
		public const string RegistryBase = @"Software\Milabex (UK) Ltd\FM3Di";

		/// <summary>
		/// Colour maps keyed by ColourMaps member names. After OnLoad every enum name is present: a
		/// loaded file gets a dummy entry for each missing name, and the seed branch adds all seven
		/// explicitly. Lookups such as ColourSettings[ColourMaps.Calibrated.ToString()] rely on
		/// this.
		/// </summary>
		public volatile Dictionary<string, ColourSettingsList> ColourSettings;

		/// <summary>
		/// Set in OnLoad to DataLocation2\ConfigurationFiles\ColourSettings.dat. SaveColourSettings
		/// writes to this path, so it stays null until OnLoad has run.
		/// </summary>
		private string colourSettingsFile;

		/// <summary>
		/// The state last shown in the status bar. Fm3ScannerChanged ignores a report equal to it,
		/// so repeated reports of one state do not redraw the status.
		/// </summary>
		public ScannerBase.State LatestState;

		/// <summary>
		/// The physical location on the disk of where we save the tanks to
		/// </summary>
		public static string DataLocation;

		/// <summary>
		/// Root data folder, taken from the registry value DataLocation or else
		/// CommonDesktop\FM3DiTanks. The licence, configuration, colour, top/bottom settings and
		/// global calibration files are all found under it. DataLocation starts as its Inspections
		/// subfolder, but LoadInspection later moves DataLocation to the parent folder of the
		/// opened inspection's folder.
		/// </summary>
		public static string DataLocation2;

		/// <summary>
		/// Display name picked in OnLoad from DesiredMode. It becomes the window title and appears
		/// in the missing-licence message.
		/// </summary>
		public static string Product;

		/// <summary>
		/// Persisted settings: language, the universal-language flag stored as the string "true" or
		/// "false", the last inspection path for each mode, and the simulated-scanner permission.
		/// OnLoad loads them from DataLocation and OnFormClosing saves them back there.
		/// </summary>
		public InspectionStatus InspectionStat;

		/// <summary>
		/// The serial number of the scanner
		/// </summary>
		public string ScannerSerial;

		/// <summary>
		/// The central point in handling the scanner communication
		/// </summary>
		public ScannerBase Fm3Scanner;

		/// <summary>
		/// The nuts and bolts of how the scanner operates
		/// </summary>
		public ScannerConfiguration ScanConfig;

		/// <summary>
		/// The current plate selected for either recalibration or just reprocessing prior to further manipulation
		/// </summary>
		public Plate activePlate;

		/// <summary>
		/// The current tank view shown
		/// </summary>
		public Tank activeTank;

		/// <summary>
		/// Holds the window placement. SetSize restores from it, and OnLoad uses it to maximise the
		/// window.
		/// </summary>
		public FormState fs = new FormState();

		/// <summary>
		/// The archiving panel
		/// </summary>
		[Localizable(true)]
		public PnlArchive pnlArchive;

		/// <summary>
		/// The calibration panel
		/// </summary>
		[Localizable(true)]
		public PnlCalibrate pnlCalibrate;

		/// <summary>
		/// The debug information panel
		/// </summary>
		[Localizable(true)]
		public PnlDebug pnlDebug;

		/// <summary>
		/// The inspection loading panel
		/// </summary>
		[Localizable(true)]
		public PnlInspection pnlInspection;

		/// <summary>
		/// The panel to select which plate will be rescanned
		/// </summary>
		[Localizable(true)]
		public PnlListPlates pnlListPlates;

		/// <summary>
		/// The panel where pre-scanned plate details are entered.
		/// </summary>
		[Localizable(true)]
		public PnlNewPlate pnlNewPlate;

		/// <summary>
		/// The calibration / setup panel
		/// </summary>
		[Localizable(true)]
		public PnlOptions pnlOptions;

		/// <summary>
		/// The scanning panel
		/// </summary>
		[Localizable(true)]
		public PnlScan pnlScan;

		/// <summary>
		/// The panel used to show inspections after the scanning is complete.
		/// </summary>
		[Localizable(true)]
		public PnlTankView pnlTankView;

		/// <summary>
		/// Filled by SetMinimumDataLength while OnLoad's trial filter run is subscribed to
		/// SandboxHelper.MinimumDataLength. It stays 0 if that event is never raised.
		/// </summary>
		public int MinimumDistance = 0;

		/// <summary>
		/// Read from EncoderRatio.dat in invariant culture and defaults to 1. Desktop mode never
		/// reads the file, so it stays 1 there.
		/// </summary>
		public double EncoderRatio;

		/// <summary>
		/// True switches every IUniversalControl to its universal mode in UniversalLanguageCheck.
		/// UpdateLanguageMenus resets it to false.
		/// </summary>
		public bool UniversalLanguage;

		/// <summary>
		/// Path of TopBottomSettings.xml under DataLocation2. OnLoad also hands it to
		/// SandboxHelper, and ReprocessPlate passes it into each segment's filter sandbox.
		/// </summary>
		public string RatioFilename;

		/// <summary>
		/// Defaults to the FM3Di logo and is switched to MFLi3000 in OnLoad when that mode is
		/// licensed. It is then applied to both the splash screen and the logo control.
		/// </summary>
		private static volatile MilaBex.Controls.FloormapLogo.LogoE logo = FloormapLogo.LogoE.FM3Di;

		/// <summary>
		/// Read from the registry value SimulatedScanner. When true, FindScanner always creates the
		/// simulated scanner, whatever the licence says.
		/// </summary>
		private bool forceSimulatedScanner = false;

		/// <summary>
		/// Watches *.fm3cal files below the opened inspection's parent folder, subdirectories
		/// included. Each LoadInspection creates a new watcher.
		/// </summary>
		private FileSystemWatcher fswCalibrations;

		/// <summary>
		/// Member names act as the keys of ColourSettings. When an existing colour file is loaded,
		/// a new member gets the dummy map automatically, but the seed branch in OnLoad adds each
		/// key by hand, so a new member also needs its own Add there.
		/// </summary>
		public enum ColourMaps
		{
			Calibrated,
			MFL,
			MFLi,
			STARS,
			Realtime,
			RealtimeBinary,
			Dynamic,
		};

		/// <summary>
		/// None means no licensed mode has been resolved yet. OnLoad exits the application if Mode
		/// is still None after the licence switch.
		/// </summary>
		public enum ProgramMode
		{
			None,
			FM3Di,
			FM3DiDesktop,
			MFLi3000,
		};

		/// <summary>
		/// Mode requested on the command line. OnLoad then fills it in or narrows it according to
		/// the licensed modules.
		/// </summary>
		private ProgramMode DesiredMode;

		/// <summary>
		/// Only the branch of CheckLicence that finds licensekey.xml assigns this field. A key
		/// entered through the dialog is saved to the file but not stored here.
		/// </summary>
		public static string LicenseKey = "";

		public MainForm()
		{
			InitializeComponent();

			// Element 0 is the executable path. Lower-casing every argument makes the flag matches
			// below case-insensitive.
			string[] args = Environment.GetCommandLineArgs();

			for (int i = 0; i < args.Length; i++)
			{
				args[i] = args[i].ToLower();
			}

			// first look for the old way of doing things

			if (args.Contains("-mfl"))
			{
				// Flag priority is -mfl, then -fm3di, then -desktop. DesiredMode is still None at
				// this point, so the first flag found in that order decides.
				DesiredMode = ProgramMode.MFLi3000;
			}
			else if ((DesiredMode == ProgramMode.None) && args.Contains("-fm3di"))
			{
				DesiredMode = ProgramMode.FM3Di;
			}
			else if ((DesiredMode == ProgramMode.None) && args.Contains("-desktop"))
			{
				DesiredMode = ProgramMode.FM3DiDesktop;
			}

			// Each change to the Enabled state of these two buttons is written to the trace log.
			BtnCalibrate.EnabledChanged += new EventHandler(Btn_EnabledChanged);
			BtnFreeScan.EnabledChanged += new EventHandler(Btn_EnabledChanged);
		}

		private void Btn_EnabledChanged(object sender, EventArgs e)
		{
			// For a WinForms button, ToString gives the type name followed by the button text,
			// which identifies which button changed.
			logger.Trace("enabled changed {0}", sender.ToString());
		}

		#endregion variables and constructs

		/// <summary>
		/// Verifies that a licence exists for this product. It gets the licence key from file or
		/// from a dialog (cancelling exits), refreshes license.xml from the licensing server when
		/// the reply's signature checks, and loads the local licence file or asks the user to
		/// choose one. It exits when no valid licence names "ANY" or productName. Application.Exit
		/// does not stop the caller, so OnLoad checks the result again after this returns.
		/// </summary>
		private void CheckLicence(string licenceLocation)
		{
			// Both paths are joined with a backslash, so licenceLocation is expected without a
			// trailing separator.
			string licenseFile = licenceLocation + @"\ConfigurationFiles\license.xml";
			string licenseKeyFile = licenceLocation + @"\ConfigurationFiles\licensekey.xml";

			// get license key, show dialog if not found
			string licenseKey = null;

			if (File.Exists(licenseKeyFile))
			{
				// The key is stored as an XML-serialised string.
				licenseKey = XmlSerialize.LoadFromXml<string>( licenseKeyFile );

				LicenseKey = licenseKey;

				logger.Trace("loaded license key");
			}
			else
			{
				FrmLicenseKey frm = new FrmLicenseKey();

				DialogResult result = frm.ShowDialog();

				if (result == DialogResult.OK)
				{
					licenseKey = frm.Key;

					XmlSerialize.SaveToXml<string>( licenseKey, licenseKeyFile );

					logger.Trace("saved license key");
				}
				else
				{
					// Application.Exit only asks the message loop to end, so the return is what
					// stops the rest of the licence checks.
					Application.Exit();
					return;
				}
			}

			// try server license first
			try
			{
				// Any exception here, such as the server being unreachable, is logged and the
				// method goes on with whatever license.xml is already on disk.
				LicensingClient.Login("<licensing-user>", "<licensing-password>");

				string licenseContents = LicensingClient.AquireLicense(licenseKey);

				// An empty reply or a bad signature leaves the existing local licence file
				// untouched.
				if (!string.IsNullOrWhiteSpace(licenseContents))
				{
					if (LicensingClient.CheckSignature(licenseContents))
					{
						// The local licence is overwritten only with content whose signature has
						// been verified.
						File.WriteAllText(licenseFile, licenseContents);

						logger.Trace("received license\n {0}", licenseContents);
					}
					else
					{
						logger.Trace("signature doesn't match ignore update");
					}
				}
				else
				{
					logger.Trace("empty response of server ignore update");
				}

				// When an earlier call throws, the catch is reached without logging out.
				LicensingClient.Logout();
			}
			catch (Exception ex)
			{
				logger.TraceException("licensing server exception", ex);
			}

			if (File.Exists(licenseFile))
			{
				LicensingClient.LoadLicense(licenseFile, productName);
				logger.Trace("loaded license file {0}", licenseFile);
			}
			else
			{
				logger.Trace("no local license file, asking user to load");

				FrmMessageBox boxes = new FrmMessageBox();

				// This is just a notice: its result is overwritten by the file dialog below.
				DialogResult result = boxes.Show(Properties.Resources.License_Not_Found, Properties.Resources.Dialog_Question, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				OpenFileDialog ofd = new OpenFileDialog();

				// Loop rules: cancelling the dialog ends it; a load that throws shows an error and
				// asks again; any load that does not throw ends the loop. The file is copied into
				// place only when it produced a valid licence.
				while (true)
				{
					ofd.Filter = "License files (*.xml)|*.xml|All files (*.*)|*.*";
					ofd.InitialDirectory = licenceLocation;

					result = ofd.ShowDialog();

					if (result != DialogResult.OK) break;
					try
					{
						LicensingClient.LoadLicense(ofd.FileName, productName);
						if (LicensingClient.FoundValidLicense)
						{
							// No overwrite flag is needed, because this branch runs only when
							// license.xml did not exist.
							File.Copy(ofd.FileName, licenseFile);
						}
					}
					catch
					{

						boxes.Show("Error loading license file", Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						continue;
					}

					break;
				}
			}

			// A licence passes when it is valid and its product name is either "ANY" or exactly
			// productName ("FM3Di"). The comparison is case-sensitive.
			if (!LicensingClient.FoundValidLicense
				|| (!LicensingClient.LicenseProductName.Equals("ANY") && !LicensingClient.LicenseProductName.Equals(productName)))
			{
				FrmMessageBox boxes = new FrmMessageBox();
				boxes.Show("No valid licence found", Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}
		}

		/// <summary>
		/// Builds one text block per exception in the chain, going inward through InnerException.
		/// For example, an exception with one inner exception gives a "level 0" block, then a
		/// "level 1" block, each holding the message, the stack trace and a dashed separator.
		/// </summary>
		private string MakeExceptionText(Exception ex, int level)
		{
			string result;

			result = string.Format("level {0}\n{1}\n{2}\n--------------\n", level, ex.Message, ex.StackTrace);

			if (ex.InnerException != null)
			{
				result = result + MakeExceptionText(ex.InnerException, level + 1);
			}

			return result;
		}


		/// <summary>
		/// Restores the stored placement, then forces the client size to 1000 by 700, so the saved
		/// size is overridden while the rest of the restored state is kept.
		/// </summary>
		private void SetSize()
		{
			fs.Restore(this);

			Width = 1000;
			Height = 700;
		}

		/// <summary>
		/// Handler for AppDomain.UnhandledException: it logs the exception first and then shows its
		/// message, so the log has the entry even if the process ends after the dialog.
		/// </summary>
		private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
		{
			Exception ex = (Exception)args.ExceptionObject;

			FrmMessageBox boxes = new FrmMessageBox();

			logger.ErrorException("UnhandledException", ex);

			boxes.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Chooses the hardware scanner only when all three hold: scanning is licensed and not
		/// expired, no simulated scanner is forced through the registry, and the inspection status
		/// does not allow the simulated scanner. Any one of them failing gives SimulatedScanner. It
		/// writes to pnlOptions, so InitialisePanels must have run before this.
		/// </summary>
		public void FindScanner()
		{
			if (ScanButtonActive && (!forceSimulatedScanner) && !(InspectionStat != null && InspectionStat.AllowSimulatedScanner))
			{
				Fm3Scanner = new ScannerWinUSB();
			}
			else
			{
				Fm3Scanner = new SimulatedScanner();
			}

			// Keeps the options panel's simulation checkbox in line with the scanner that was
			// actually created.
			pnlOptions.chkBxSim.Checked = (Fm3Scanner is SimulatedScanner);
		}

		/// <summary>
		/// Reloads the calibrations listed on activeTank from the folder of the current mode's last
		/// inspection file. It sends the selected calibration's scanner configuration, applies the
		/// Calibrated and MFL colour maps, and enables Scan only when the selected calibration has
		/// a filtered top scan. It needs activeTank to be set, and CurrentlySelectedCalibration to
		/// be in range whenever calibrations are found.
		/// </summary>
		public void LoadAllCalibrationFiles()
		{
			string inspectionFileName;

			if (Mode == ProgramMode.MFLi3000)
			{
				inspectionFileName = InspectionStat.MFLiInspectionLocation;
			}
			else
			{
				inspectionFileName = InspectionStat.InspectionLocation;
			}

			if (inspectionFileName != string.Empty)
			{
				if (File.Exists(inspectionFileName))
				{
					if (activeTank.CalibrationFile != null)
					{
						activeTank.Calibration = new List<MFLScannerCalibration>();
						foreach (string filename in activeTank.CalibrationFile)
						{
							// Each calibration file name is taken as relative to the inspection
							// file's folder.
							string path = Path.GetDirectoryName(inspectionFileName) + "/" + filename;
							activeTank.Calibration.Add(BinarySerialize.Load<MFLScannerCalibration>(path));
						}

						if (activeTank.Calibration.Count > 0)
						{
							Fm3Scanner.SetConfig(activeTank.Calibration[activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
						}

						foreach (MFLScannerCalibration cal in activeTank.Calibration)
						{
							cal.SetColourArray(ColourSettings[ColourMaps.Calibrated.ToString()]);
							cal.SetGreyScaleArray(ColourSettings[ColourMaps.MFL.ToString()]);
						}

						BtnScan.Enabled = ((activeTank.Calibration.Count > 0) && (activeTank.Calibration[activeTank.CurrentlySelectedCalibration].TopFilteredScan != null));
					}
				}
			}
		}

		private void Fm3Scanner_StateChanged(ScannerBase.State state)
		{
			startupState = state;
			Fm3ScannerChanged(state);
		}

		/// <summary>
		/// Builds a new instance of every panel, passing this form to each, so any state held by
		/// earlier panel instances is lost. OnLoad calls it, and so does UniversalLanguageCheck,
		/// which means a universal-language switch rebuilds every panel. It ends with the
		/// inspection detail labels hidden.
		/// </summary>
		private void InitialisePanels()
		{
			pnlInspection = new PnlInspection(this);
			pnlInspection.Dock = DockStyle.Fill;

			pnlNewPlate = new PnlNewPlate(this);
			pnlNewPlate.Dock = DockStyle.Fill;

			pnlScan = new PnlScan(this);
			pnlScan.Dock = DockStyle.Fill;

			pnlCalibrate = new PnlCalibrate(this);
			pnlCalibrate.Dock = DockStyle.Fill;

			pnlOptions = new PnlOptions(this);
			pnlOptions.Dock = DockStyle.Fill;

			pnlArchive = new PnlArchive(this);
			pnlArchive.Dock = DockStyle.Fill;

			pnlListPlates = new PnlListPlates(this);
			pnlListPlates.Dock = DockStyle.Fill;

			pnlTankView = new PnlTankView(this);
			pnlTankView.Dock = DockStyle.Fill;

			pnlDebug = new PnlDebug(this);
			pnlDebug.Dock = DockStyle.Fill;

			if (BtnLoadInspection != null)
			{
				if (BtnLoadInspection.Parent != null)
				{
					// The load button is taken out of its designer cell. PopulateFields puts it
					// back into the top button bar, but only when no tank is open.
					BtnLoadInspection.Parent.Controls.Remove(BtnLoadInspection);
				}
			}

			// At this point we should have controls in place for the tank

			FormBorderStyle = FormBorderStyle.Fixed3D;
			ShowInspectionDetails(false);
		}
		/// <summary>
		/// Switches every IUniversalControl on the form into or out of universal mode, then
		/// rebuilds the panels. Besides the form's direct children, it searches each Panel child
		/// recursively. TableLayoutPanel derives from Panel, so the buttons inside the home layout
		/// are reached. Panels not on the form at that moment are replaced by InitialisePanels
		/// anyway.
		/// </summary>
		public void UniversalLanguageCheck()
		{
			if (UniversalLanguage)
			{
				// forms specific controls
				IEnumerable<IUniversalControl> of = this.Controls.OfType<IUniversalControl>();
				foreach( IUniversalControl iu in of)
				{
					iu.UniversalEnabled();
				}

				// then direct child controls of the form
				foreach (Control v in this.Controls)
				{
					if (v is Panel)
					{
						Panel pab = v as Panel;
						// GetAll returns every matching descendant at any depth, not only direct
						// children.
						var childControls = GetAll(pab, typeof(IUniversalControl));
						foreach (var ii in childControls)
						{
							IUniversalControl iu = (IUniversalControl)ii;
							iu.UniversalEnabled();
						}
					}
				}
			}
			else
			{
				// forms specific controls
				IEnumerable<IUniversalControl> of = this.Controls.OfType<IUniversalControl>();
				foreach (IUniversalControl iu in of)
				{
					iu.UniversalDisabled();
				}

				// then direct child controls of the form
				foreach (Control v in this.Controls)
				{
					if (v is Panel)
					{
						Panel pab = v as Panel;
						var childControls = GetAll(pab, typeof(IUniversalControl));
						foreach (var ii in childControls)
						{
							IUniversalControl iu = (IUniversalControl)ii;
							iu.UniversalDisabled();
						}
					}
				}
			}
			InitialisePanels();
		}

		/// <summary>
		/// Recursively collects every descendant of control that is an instance of type: for each
		/// level, the matches found deeper come first, then the matching direct children. For
		/// example, a panel holding a table that holds a button yields the button and then the
		/// table, when both match. The result is a deferred LINQ query, so the tree is walked when
		/// it is enumerated.
		/// </summary>
		public IEnumerable<Control> GetAll(Control control, Type type)
		{
			var controls = control.Controls.Cast<Control>();

			return controls.SelectMany(ctrl => GetAll(ctrl, type)).Concat(controls).Where(c => type.IsInstanceOfType(c));
		}

		/// <summary>
		/// Re-applies localised resources to each control, keyed by the control's Name, and
		/// recurses into its children. This only takes effect for controls whose names match
		/// entries in the form's resx resources.
		/// </summary>
		private void applyResources(ComponentResourceManager resources, Control.ControlCollection ctls)
		{
			foreach (Control ctl in ctls)
			{
				resources.ApplyResources(ctl, ctl.Name);
				applyResources(resources, ctl.Controls);
			}
		}

		/// <summary>
		/// Re-localises the form from its resources: ApplyResources(this, "$this") resets the form
		/// itself, and applyResources walks every control currently on it. ApplyResources without a
		/// culture argument reads the thread's UI culture, which OnLoad sets before calling this.
		/// </summary>
		public void UpdateLanguageMenus(CultureInfo culture)
		{
			UniversalLanguage = false;

			Application.CurrentCulture = CultureInfo.GetCultureInfo(culture.Name);

			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			// This line looks strange - but it just resets the set from the resx file.
			resources.ApplyResources(this, "$this");
			// Only the controls currently hosted by the form are reached, which is the home layout
			// or whichever panel ShowControl last put in place.
			applyResources(resources, Controls);
		}

		private void cultureManager_UICultureChanged(CultureInfo newCulture)
		{
			UpdateLanguageMenus(newCulture);
		}

		/// <summary>
		/// Finds the most recently written file under directory and all its subdirectories whose
		/// extension matches any entry in extensions. It returns null when none match. Ties keep
		/// the first file found.
		/// </summary>
		public FileInfo GetNewestFile(DirectoryInfo directory, string[] extensions)
		{
			string fileExtensions = "";
			int l;
			for (l = 0; l < extensions.Length; l++)
			{
				if (l > 0)
				{
					fileExtensions = fileExtensions + "|";
				}
				// Each extension is escaped and joined with "|". For example, [".a", ".b"] becomes
				// \.a|\.b. The pattern is unanchored and case-sensitive, so it also matches
				// extensions that merely contain an entry, and an empty array gives an empty
				// pattern that matches every file.
				fileExtensions = fileExtensions + @"\" + extensions[l];
			}
			Regex reSearchPattern = new Regex(fileExtensions);
			IEnumerable<string> result =
				from file in Directory.EnumerateFiles(directory.FullName, "*.*", SearchOption.AllDirectories)
				where reSearchPattern.IsMatch(Path.GetExtension(file))
				select file;

			FileInfo newestFile = null;

			foreach (string currentFile in result)
			{
				FileInfo fi = new FileInfo(currentFile);

				if (newestFile == null)
				{
					newestFile = fi;
				}
				else
				{
					if( fi.LastWriteTime>newestFile.LastWriteTime )
						newestFile = fi;
				}
			}
			return newestFile;
		}


		#region main form overrides

		/// <summary>
		/// Shutdown order: stop the translation helper and the mouse hook, detach from and dispose
		/// the scanner, save the inspection status to DataLocation, and remove the
		/// unhandled-exception handler before the base class raises FormClosing.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			TranslationHelper.Stop();

			MouseHook.Stop();

			if (Fm3Scanner != null)
			{
				Fm3Scanner.StateChanged -= Fm3ScannerChanged;
				Fm3Scanner.Dispose();
			}

			if (InspectionStat != null)
				InspectionStat.Save(DataLocation);

			AppDomain.CurrentDomain.UnhandledException -= MyHandler;

			base.OnFormClosing(e);
		}

		/// <summary>
		/// Reflects a scanner state change in the status light and the status label, and skips it
		/// when the state equals the last one shown. On an Idle state with no serial known yet, it
		/// reads the serial from the scanner, stamps it on an open tank that lacks one (saving the
		/// tank only if its file still exists), and pushes it to the inspection panel's serial box.
		/// </summary>
		private void Fm3ScannerChanged(ScannerBase.State state)
		{
			if (state != LatestState)
			{
				string text;
				switch (state)
				{
					case ScannerBase.State.Error:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Error;
						pbStatus.Image = Properties.Resources.red_light;
						break;
					case ScannerBase.State.Scanning:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Scanning;
						pbStatus.Image = Properties.Resources.green_light;
						break;
					case ScannerBase.State.Calibrating:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Calibrating;
						pbStatus.Image = Properties.Resources.green_light;
						break;
					case ScannerBase.State.Disconnected:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Disconnected;
						pbStatus.Image = Properties.Resources.red_light;
						break;
					case ScannerBase.State.Idle:
					// A resetting scanner is shown with the Idle text and the green light.
					case ScannerBase.State.Resetting:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Idle;
						pbStatus.Image = Properties.Resources.green_light;
						break;
					case ScannerBase.State.Waiting:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Waiting;
						pbStatus.Image = Properties.Resources.green_light;
						break;
					default:
						text = Properties.Resources.MainForm_Fm3ScannerChanged_Status__Unknown;
						pbStatus.Image = Properties.Resources.red_light;
						break;
				}
				// SetText marshals to the label's thread when needed. The status image above is
				// assigned directly.
				SetText(LblFM3Status, text, false);
				LatestState = state;

				if (state == ScannerBase.State.Idle)
					if (string.IsNullOrWhiteSpace(ScannerSerial))
					{
						ScannerSerial = Fm3Scanner.GetSerial();

						if (activeTank != null)
						{
							if (string.IsNullOrWhiteSpace(activeTank.EquipmentSerial))
							{
								activeTank.EquipmentSerial = ScannerSerial;

								// don't do anything if the file doesn't exist
								// at this point the tank file could have been deleted

								string fpath = Path.Combine(TankFileHelper.GetTankDir(DataLocation, activeTank), activeTank.GetName()) + ".fm3insp";

								if (File.Exists(fpath))
									TankFileHelper.SaveTank(DataLocation, activeTank, Mode == ProgramMode.MFLi3000);

								// BeginInvoke queues the update on the text box's owning thread
								// and returns at once.
								pnlInspection.TxtBxEquipSerial.BeginInvoke((MethodInvoker)delegate()
								{
									pnlInspection.TxtBxEquipSerial.Text = ScannerSerial;
									pnlInspection.TxtBxEquipSerial.Invalidate();
								});
							}
						}
						else
						{
							// BeginInvoke throws InvalidOperationException when no window handle
							// exists. The check covers a panel that has never been shown, and the
							// catch covers a handle destroyed between the check and the call.
							if (pnlInspection.IsHandleCreated)
							{
								try
								{
									pnlInspection.TxtBxEquipSerial.BeginInvoke((MethodInvoker)delegate()
									{
										pnlInspection.TxtBxEquipSerial.Text = ScannerSerial;
										pnlInspection.TxtBxEquipSerial.Invalidate();
									});
								}
								catch( InvalidOperationException )
								{
								}
							}
						}
					}
			}
		}
		#endregion main form overrides

		/// <summary>
		/// Callback for SandboxHelper.MinimumDataLength. OnLoad subscribes it only around its
		/// single trial filter run.
		/// </summary>
		private void SetMinimumDataLength(int length)
		{
			MinimumDistance = length;
		}

		private delegate void SetTextCallback(Control c, string text, bool append);

		/// <summary>
		/// Sets or appends text from any thread. Off the UI thread it uses BeginInvoke, so the call
		/// returns before the text changes. With append true, "Status: " followed by "Idle" gives
		/// "Status: Idle". Any exception, for example from a control without a handle, is logged at
		/// trace level and not rethrown.
		/// </summary>
		public void SetText(Control c, string text, bool append)
		{
			try
			{
				if (c.InvokeRequired)
				{
					c.BeginInvoke( (MethodInvoker)delegate()
					{
						if (append)
						{
							c.Text = c.Text + text;
						}
						else
						{
							c.Text = text;
						}
					});
				}
				else
				{
					if (append)
					{
						c.Text = c.Text + text;
					}
					else
					{
						c.Text = text;
					}
				}
			}
			catch( Exception e )
			{
				logger.TraceException("SetText", e);
			}
		}

		/// <summary>
		/// Every time the mainForm is redrawn, we turn this on because it is the first paint event that needs to be turned off, 
		/// hence the splash screen is up and the form painting has been shuffled round to align.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			paintCounter++;
		}

		int paintCounter = 0;

		/// <summary>
		/// Startup sequence: splash, registry paths, required folders, licence, mode, inspection
		/// status and culture, colour maps, encoder ratio, panels, scanner, window size, a trial
		/// filter run, and reopening the last inspection. Each failing check shows a message, calls
		/// Application.Exit and returns. Drawing is suspended partway through and resumed only once
		/// the splash has closed.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			#region Create the splash screen, scanner object and filters

			// No logo is shown at first, because the licensed mode that decides the logo is not
			// known yet.
			FrmSplashScreen splashForm = new FrmSplashScreen(FloormapLogo.LogoE.None);

			string version = this.GetType().Assembly.GetName().Version.ToString();

			if (isBeta)
			{
				version = version + " BETA";
			}

			splashForm.SetVersion(version);

			splashForm.UpdateStatus("Acquiring License");

			splashForm.Show();
			// Pumps pending messages so the splash paints before the blocking work that follows.
			Application.DoEvents();

			forceSimulatedScanner = RegistryHelper.GetBoolean(RegistryBase, "SimulatedScanner");

			object registry = RegistryHelper.GetRegistryValue(RegistryBase, "DataLocation");

			// Without a registry entry, both folders fall back to the common desktop: FM3DiTanks
			// as the root and FM3DiTanks\Inspections as the inspection folder.
			if (registry == null)
			{
				logger.Warn("no DataLocation in registry, using fallback");

				string desktop = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

				DataLocation = Path.Combine(desktop, "FM3DiTanks", "Inspections");
				DataLocation2 = Path.Combine(desktop, "FM3DiTanks");
			}
			else
			{
				DataLocation2 = (string)registry;
				DataLocation = Path.Combine(DataLocation2, "Inspections");
			}

			logger.Trace("DataLocation '{0}'", DataLocation2);

			bool failFlag = false;

			StringBuilder sb = new StringBuilder();
			// Both folders must already exist, since nothing here creates them. Each missing one
			// is added on its own line, so if both are absent the message lists both paths.
			foreach (string path in new string[] { DataLocation, DataLocation2 })
			{
				if (!Directory.Exists(path))
				{
					logger.Fatal("'{0}' not existing", path);

					sb.Append("\n");
					sb.Append(path);
					failFlag = true;
				}
			}

			if (failFlag)
			{
				FrmMessageBox boxes = new FrmMessageBox();

				boxes.Show(string.Format("Folder missing!\n{0}", sb.ToString()), Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
				return;
			}

			RatioFilename = Path.Combine(DataLocation2, "TopBottomSettings.xml");
			// SandboxHelper is a static helper, so it needs the settings file path before any
			// filter run, including the trial run later in this method.
			SandboxHelper.TopBottomSettingsFile = RatioFilename;

			// CheckLicence may already have called Application.Exit, which does not stop this
			// method, so the same licence test is repeated here to return early.
			CheckLicence(DataLocation2);

			if (!LicensingClient.FoundValidLicense
				|| (!LicensingClient.LicenseProductName.Equals("ANY") && !LicensingClient.LicenseProductName.Equals(productName)))
			{
				return;
			}


			// Mode is set only below, once a matching licensed module is found.
			Mode = ProgramMode.None;

			// depends on available licenses 
			if (DesiredMode == ProgramMode.None)
			{
				// Without a flag the licence decides, in this order: scanning, MFLi3000, desktop.
				// For example, a licence holding both the MFLi3000 and FM3Di Desktop modules opens
				// in MFLi3000 mode.
				if (LicensingClient.Modules.ContainsKey("FM3Di Scanning") )
				{
					DesiredMode = ProgramMode.FM3Di;
				}
				else if (LicensingClient.Modules.ContainsKey("MFLi3000"))
				{
					DesiredMode = ProgramMode.MFLi3000;
				}
				else if (LicensingClient.Modules.ContainsKey("FM3Di Desktop"))
				{
					DesiredMode = ProgramMode.FM3DiDesktop;
				}
			}
			else if (DesiredMode == ProgramMode.FM3Di)
			{
				// A -fm3di request falls back to the desktop edition when scanning is not
				// licensed.
				if (!LicensingClient.Modules.ContainsKey("FM3Di Scanning"))
				{
					DesiredMode = ProgramMode.FM3DiDesktop;
				}
			}

			switch (DesiredMode)
			{
				case ProgramMode.FM3Di:
					{
						Product = "Floormap 3Di";

						if (LicensingClient.Modules.ContainsKey("FM3Di Scanning"))
						{
							Mode = ProgramMode.FM3Di;
							// An expired scanning module still sets Mode, so the program opens,
							// but ScanButtonActive is false and FindScanner then creates the
							// simulated scanner.
							ScanButtonActive = DateTime.Now < LicensingClient.Modules["FM3Di Scanning"].Expires;
						}
					}
					break;
				case ProgramMode.FM3DiDesktop:
					{
						Product = "Floormap 3Di Desktop Edition";

						if (LicensingClient.Modules.ContainsKey("FM3Di Desktop"))
						{
							Mode = ProgramMode.FM3DiDesktop;
							ScanButtonActive = false;
						}
					}
					break;
				case ProgramMode.MFLi3000:
					{
						Product = "MFLi3000";

						if (LicensingClient.Modules.ContainsKey("MFLi3000"))
						{
							logo = FloormapLogo.LogoE.MFLi3000;
							Mode = ProgramMode.MFLi3000;
							ScanButtonActive = DateTime.Now < LicensingClient.Modules["MFLi3000"].Expires;
						}
					}
					break;
			}

			// For example, -mfl on the command line without an MFLi3000 module leaves Mode as
			// None, shows this message and exits.
			if (Mode == ProgramMode.None)
			{
				FrmMessageBox boxes = new FrmMessageBox();
				boxes.Show(string.Format("No license for '{0}'!", Product), Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
				return;
			}

			Text = Product;

			Text = Product;

			splashForm.Logo = logo;
			floormapLogo1.Logo = logo;

			// These defaults stay in use when no saved status exists, when the saved one is
			// corrupt, or when Load returns null.
			InspectionStat = new InspectionStatus();
			InspectionStat.Language = "en";
			InspectionStat.UniversalLanguage = "false";
			InspectionStat.AllowSimulatedScanner = false;
			InspectionStat.AutoSaveEnabled = true;

			// Only the path field for the current mode is cleared, and it is replaced again if a
			// saved status is loaded.
			if (Mode != ProgramMode.MFLi3000)
			{
				InspectionStat.InspectionLocation = string.Empty;
			}
			else
			{
				InspectionStat.MFLiInspectionLocation = string.Empty;
			}

			if (InspectionStat.Exists(DataLocation))
			{
				try
				{
					// The loaded status is replaced by its clone. If Load throws, the corrupt file
					// is overwritten with the defaults above.
					InspectionStatus newStat = InspectionStatus.Load(DataLocation);
					if (newStat != null)
					{
						InspectionStat = newStat.Clone() as InspectionStatus;
					}
				}
				catch( Exception )
				{
					FrmMessageBox boxes = new FrmMessageBox();
					boxes.Show(Properties.Resources.MainForm_MainForm_Previous_Inspection_Status_is_corrupted__Default_Settings_taken_instead_, Properties.Resources.MainForm_MainForm_Status_Corrupted, MessageBoxButtons.OK, MessageBoxIcon.Error);
					InspectionStat.Save(DataLocation);
				}
			}
			else
			{
				InspectionStat.Save(DataLocation);
			}

			// GetCultureInfo throws CultureNotFoundException for a name it does not know, so
			// Language must hold a valid culture name. Both the UI culture and the formatting
			// culture follow it.
			Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(InspectionStat.Language);
			Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(InspectionStat.Language);

            // The exact string "true" is required: "True" or "1" select the normal localised mode.
            if (InspectionStat.UniversalLanguage == "true")
			{
				UniversalLanguage = true;
				UniversalLanguageCheck();
			}
			else
			{
				UniversalLanguage = false;
				UpdateLanguageMenus(Thread.CurrentThread.CurrentUICulture);
			}

			// Makes the generated resource strings follow the chosen UI culture instead of the
			// culture the process started with.
			Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

			// Paired with ResumeDrawing near the end of this method. No return lies between the
			// two calls.
			SuspendDrawing(this);

            KeyPreview = true;

            // Enable unhandled event handling
            AppDomain.CurrentDomain.UnhandledException += MyHandler;

            // Turn DoubleBuffering on
			DoubleBuffered = true;

			// We hide the screen as there may be a lot of redrawns and we don't want the user dazzled
			Visible = false;
					

			#region colour settings

			// NOTE WE APPEAR TO HAVE GREY COLOURS / SETTINGS IN HERE DESPITE WANTING TO USE THIS ONLY FOR RGB COLOURS

			colourSettingsFile = Path.Combine(DataLocation2, "ConfigurationFiles", "ColourSettings.dat");

			//dummy colour
			if (File.Exists(colourSettingsFile))
			{
				// A single black-to-white band across 0 to 1. The same list instance is added
				// under every missing key, so changing it through one key changes it for all of
				// them.
				ColourSettingsList dummy = new ColourSettingsList();
				dummy.Add(new ColourSettings(0, 0f, 1f, Color.Black, Color.White));

				// The loaded dictionary replaces the field entirely. The file must deserialise to
				// this exact dictionary type.
				ColourSettings = BinarySerialize.Load<Dictionary<string, ColourSettingsList>>(colourSettingsFile);

				// Enum.GetValues can be iterated as int because ColourMaps uses int as its
				// underlying type.
				foreach (int ic in Enum.GetValues(typeof(ColourMaps)))
				{
					string ics = Enum.GetName(typeof(ColourMaps), ic);
					if (!ColourSettings.ContainsKey(ics))
					{
						ColourSettings.Add(ics, dummy);
					}
				}
			}
			else
			{
				// No colour file yet: seed all seven maps. MFL, STARS, MFLi and Dynamic share the
				// dummy grey ramp.
				ColourSettings = new Dictionary<string, ColourSettingsList>();

				ColourSettingsList dummy = new ColourSettingsList();
				dummy.Add(new ColourSettings(0, 0f, 1f, Color.Black, Color.White));

				ColourSettings.Add(ColourMaps.MFL.ToString(), dummy);
				ColourSettings.Add(ColourMaps.STARS.ToString(), dummy);
				ColourSettings.Add(ColourMaps.MFLi.ToString(), dummy);
				ColourSettings.Add(ColourMaps.Dynamic.ToString(), dummy);

				ColourSettingsList calibratedColumns = new ColourSettingsList();

				// Each entry gives a band index, its lower and upper fraction, and two colours.
				// The calibrated map uses nine bands, 0.1 wide except the last, which spans 0.8 to
				// 1.0.
				calibratedColumns.Add(new ColourSettings(0, 0.0f, 0.1f, Color.FromArgb(unchecked((int)0xffadd8e6)), Color.FromArgb(unchecked((int)0xfffafad2))));
				calibratedColumns.Add(new ColourSettings(1, 0.1f, 0.2f, Color.FromArgb(unchecked((int)0xfffafad2)), Color.FromArgb(unchecked((int)0xfffafad2))));
				calibratedColumns.Add(new ColourSettings(2, 0.2f, 0.3f, Color.FromArgb(unchecked((int)0xffffffbb)), Color.FromArgb(unchecked((int)0xfffbd600))));
				calibratedColumns.Add(new ColourSettings(3, 0.3f, 0.4f, Color.FromArgb(unchecked((int)0xfffec978)), Color.FromArgb(unchecked((int)0xffff8040))));
				calibratedColumns.Add(new ColourSettings(4, 0.4f, 0.5f, Color.FromArgb(unchecked((int)0xff00aa1e)), Color.FromArgb(unchecked((int)0xff20ff00))));
				calibratedColumns.Add(new ColourSettings(5, 0.5f, 0.6f, Color.FromArgb(unchecked((int)0xff3ef0ff)), Color.FromArgb(unchecked((int)0xff017cb8))));
				calibratedColumns.Add(new ColourSettings(6, 0.6f, 0.7f, Color.FromArgb(unchecked((int)0xff6c6cff)), Color.FromArgb(unchecked((int)0xff1100e6))));
				calibratedColumns.Add(new ColourSettings(7, 0.7f, 0.8f, Color.FromArgb(unchecked((int)0xffce6cd9)), Color.FromArgb(unchecked((int)0xffff0080))));
				calibratedColumns.Add(new ColourSettings(8, 0.8f, 1.0f, Color.FromArgb(unchecked((int)0xffff0f15)), Color.FromArgb(unchecked((int)0xffff0f15))));

				ColourSettings.Add(ColourMaps.Calibrated.ToString(), calibratedColumns);

				ColourSettingsList realtimeColours = new ColourSettingsList();

				// Eight equal bands of 0.125 each; every band's second colour is repeated as the
				// next band's first colour.
				realtimeColours.Add(new ColourSettings(0, 0.0f, 0.125f, Color.FromArgb(unchecked((int)0xff000c04)), Color.FromArgb(unchecked((int)0xffff00fd))));
				realtimeColours.Add(new ColourSettings(1, 0.125f, 0.25f, Color.FromArgb(unchecked((int)0xffff00fd)), Color.FromArgb(unchecked((int)0xff0000ff))));
				realtimeColours.Add(new ColourSettings(2, 0.25f, 0.375f, Color.FromArgb(unchecked((int)0xff0000ff)), Color.FromArgb(unchecked((int)0xff00ffff))));
				realtimeColours.Add(new ColourSettings(3, 0.375f, 0.5f, Color.FromArgb(unchecked((int)0xff00ffff)), Color.FromArgb(unchecked((int)0xff00ff00))));
				realtimeColours.Add(new ColourSettings(4, 0.5f, 0.625f, Color.FromArgb(unchecked((int)0xff00ff00)), Color.FromArgb(unchecked((int)0xffffff00))));
				realtimeColours.Add(new ColourSettings(5, 0.625f, 0.75f, Color.FromArgb(unchecked((int)0xffffff00)), Color.FromArgb(unchecked((int)0xff800000))));
				realtimeColours.Add(new ColourSettings(6, 0.75f, 0.875f, Color.FromArgb(unchecked((int)0xff800000)), Color.FromArgb(unchecked((int)0xffff0000))));
				realtimeColours.Add(new ColourSettings(7, 0.875f, 1.0f, Color.FromArgb(unchecked((int)0xffff0000)), Color.FromArgb(unchecked((int)0xffffffff))));

				ColourSettings.Add(ColourMaps.Realtime.ToString(), realtimeColours);

				ColourSettingsList realtimeBinaryColours = new ColourSettingsList();

				// Two bands split at 0.5: black below it and white above it.
				realtimeBinaryColours.Add(new ColourSettings(0, 0.0f, 0.5f, Color.Black, Color.Black));
				realtimeBinaryColours.Add(new ColourSettings(1, 0.5f, 1f, Color.White, Color.White));

				ColourSettings.Add(ColourMaps.RealtimeBinary.ToString(), realtimeBinaryColours);

				// Persisting the seeds means the next start takes the load branch.
				SaveColourSettings();
			}
			#endregion colour settings

			/**** encoder ratio ****/
			EncoderRatio = 1;
			// EncoderRatio.dat is resolved against the process's current directory, not the data
			// folders. When the file is missing it is created holding "1". Parsing uses invariant
			// culture, so "1.5" reads the same under any locale, and any read, write or parse
			// error leaves the ratio at 1.
			if (Mode != ProgramMode.FM3DiDesktop)
			{
				try
				{
					if (File.Exists("EncoderRatio.dat"))
					{
						using (StreamReader reader = new StreamReader("EncoderRatio.dat"))
						{
							EncoderRatio = Double.Parse(reader.ReadToEnd(), CultureInfo.InvariantCulture);
						}
					}
					else
					{
						using (StreamWriter writer = new StreamWriter("EncoderRatio.dat"))
						{
							writer.Write(EncoderRatio.ToString(CultureInfo.InvariantCulture));
						}
					}
				}
				catch (Exception)
				{
					EncoderRatio = 1;
					// Ignore errors, just don't modify the trigger distance
				}
			}

			splashForm.UpdateStatus(Properties.Resources.MainForm_MainForm_Checking_File_System___);

			if (isBeta)
			{
				Text = Text + " BETA";
			}

			// Initialise the design components
			splashForm.UpdateStatus(Properties.Resources.MainForm_MainForm_Initialising_Panels___);
			DoubleBuffered = true;
			// Panels must exist before FindScanner, which writes to the options panel's simulation
			// checkbox.
			InitialisePanels();

			/**** internal scanner device handling ****/
			splashForm.UpdateStatus(Properties.Resources.MainForm_MainForm_Setting_up_Scanner___);

			// Default scanner geometry and an 8-bit ADC. LoadInspection rebuilds the same defaults
			// whenever an inspection opens.
			ScanConfig = new ScannerConfiguration();
			ScanConfig.MarginStart = 160;
			ScanConfig.MarginEnd = 80;
			ScanConfig.MarginSide = 25;
			ScanConfig.ScanheadWidth = 300;
			ScanConfig.ADCBits = 8;

			btnRegen.Visible = false;
            
			// Work out where to look for a scanner, start with WinUSB..., if it fails, it defaults to the Simulated scanner
			FindScanner();

			BtnReset.Visible = false;

			// OnFormClosing removes this subscription before disposing the scanner.
			Fm3Scanner.StateChanged += Fm3ScannerChanged;

			#endregion create splash screen, create device, create filters

			#region check for maximise yes or no

			// This section is to decide if full screen or not based on the resolution and previous experience 

			object o = RegistryHelper.GetRegistryValue(RegistryBase, "FullScreen");

			// Yes means maximise. The user is asked only when no FullScreen registry value exists
			// and the screen is more than 800 by 600. A stored int of 1 maximises, while any other
			// int or a value of another type opens windowed. The answer given is not written back
			// here.
			DialogResult result = DialogResult.Yes;

			if (o == null)
			{
				Rectangle resolution = Screen.PrimaryScreen.Bounds;

				if (resolution.Height > 600)
				{
					if (Screen.PrimaryScreen.Bounds.Width > 800)
					{
						FrmMessageBox boxes = new FrmMessageBox();

						result = boxes.Show(Properties.Resources.MainForm_Fullscreen, Properties.Resources.PnlCalibrate_DoCalibration_Question, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					}
				}
			}
			else
			{
				if (o != null)
				{
					if (o.GetType() == typeof(int))
					{
						int n = (int)o;
						if (n == 1)
						{
							result = DialogResult.Yes;
						}
						else
						{
							result = DialogResult.No;
						}
					}
					else
					{
						result = DialogResult.No;
					}
				}
			}

			if (result == DialogResult.No)
			{
				// Windowed mode: a fixed 1000 by 700 size with a single fixed border, which
				// replaces the Fixed3D border set by InitialisePanels.
				SetSize();
				FormBorderStyle = FormBorderStyle.FixedSingle;
			}
			else
			{
				fs.Maximize(this);
			}
			#endregion check for maximise yes or no

			#region attempt to reload previous inspection

			splashForm.UpdateStatus(Properties.Resources.MainForm_MainForm_Searching_for_Open_Inspection___);

			DirectoryInfo di = new DirectoryInfo(DataLocation);

			// Trial filter run on an all-zero 100 by 256 array with four dummy peak lists. Its
			// output is thrown away; the only value kept is the minimum data length reported
			// through the event, which lands in MinimumDistance.
			double[,] outputArray = new double[100,256];
			ConfigDetails cd = new ConfigDetails();
			cd.PeaksList = new List<int[]>();
			cd.PeaksList.Add(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			cd.PeaksList.Add(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			cd.PeaksList.Add(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			cd.PeaksList.Add(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 });

			SandboxHelper.MinimumDataLength += SetMinimumDataLength;
			// Thickness 6, with the filter length multiplier of the mode now resolved: 1, or 3 for
			// MFLi3000.
			SandboxHelper.RunExternal(ref cd, ref outputArray, false, 6M, MultiplyFilterLength(), 0);
			SandboxHelper.MinimumDataLength -= SetMinimumDataLength;
			outputArray = null;

			string inspectionFileName;

			if (Mode != ProgramMode.MFLi3000)
			{
				inspectionFileName = InspectionStat.InspectionLocation;
			}
			else
			{
				inspectionFileName = InspectionStat.MFLiInspectionLocation;
			}

			// The last inspection for the current mode is reopened only when a path was recorded
			// and the file still exists.
			if (inspectionFileName != string.Empty)
			{
				if (File.Exists(inspectionFileName))
				{
					LoadInspection(inspectionFileName, true);
					PopulateFields();
					pnlInspection.PopulateFieldsFromTank(activeTank);
				}
			}

			BtnNewInspection.Text = pnlInspection.Loaded ? Properties.Resources.MainForm_MainForm_Inspection_Details : Properties.Resources.MainForm_MainForm_New_Inspection;

			// The form is shown before the splash closes, so the screen is never left empty
			// between the two windows.
			Visible = true;

			splashForm.Close();
			splashForm.Dispose();
			pnlScan.plateDisplay1.TopBottomBoth = FilterSandbox.FilteredSet.TOPBOTTOM;

			#endregion attempt to reload previous inspection

			ResumeDrawing(this);

			// Passing null shows the home layout and runs PopulateFields for the state of the open
			// tank.
			ShowControl(null);

			BtnNewInspection.Text = pnlInspection.Loaded ? Properties.Resources.MainForm_MainForm_Inspection_Details : Properties.Resources.MainForm_MainForm_New_Inspection;
		}

		/// <summary>
		/// Asks for confirmation. Application.Exit then closes the form, so OnFormClosing disposes
		/// the scanner and saves the inspection status.
		/// </summary>
		private void BtnExit_Click(object sender, EventArgs e)
		{
			FrmMessageBox boxes = new FrmMessageBox();
			boxes.Icon = Icon;

			DialogResult result = boxes.Show(Properties.Resources.MainForm_BtnExit_Click_Do_you_want_to_exit_the_application_, Properties.Resources.MainForm_BtnExit_Click_Question,
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question);
			if (result == DialogResult.Yes)
			{
				Application.Exit();
			}
		}

		private void BtnInspection_Click(object sender, EventArgs e)
		{
			ShowControl(pnlInspection);
		}

		/// <summary>
		/// Shows a single control filling the form. The form's controls are cleared first; this
		/// detaches them but does not dispose them, so panels keep their state and can be shown
		/// again. Null brings back the home layout after refreshing its fields. ResumeLayout(true)
		/// forces any pending layout to run at once.
		/// </summary>
		public void ShowControl(Control c)
		{
			if (c != null)
			{
				if (!Controls.Equals(c))
				{
					Controls.Clear();
					c.Size = ClientSize;
					c.Dock = DockStyle.Fill;

					c.Visible = false; // unnecessary but seems to make docking fix correctly
					c.Visible = true;

					Controls.Add(c);
				}
			}
			else
			{
				Controls.Clear();

				tblLayoutMain.Visible = true;
				PopulateFields();
				Controls.Add(tblLayoutMain);
			}
			ResumeLayout(true);
		}

		/// <summary>
		/// Rebuilds the top button bar and the detail labels from activeTank. With a tank open, the
		/// columns are 0 New/Details, 1 Calibrate, 2 Free Scan (MFLi3000) or Scan (other modes), 3
		/// Archive and 4 Options. Without one, New Inspection and Load Inspection each span two
		/// columns, Options sits in column 4, and the detail labels are hidden.
		/// </summary>
		private void PopulateFields()
		{
			if (activeTank != null)
			{
				tblLayoutMainButton.Controls.Clear();
				tblLayoutMainButton.Controls.Add(BtnNewInspection, 0, 0);
				tblLayoutMainButton.SetColumnSpan(BtnNewInspection, 1);

				if (Mode == ProgramMode.MFLi3000)
				{
					BtnFreeScan.Margin = new Padding(0, 0, 3, 0);
					tblLayoutMainButton.SetColumnSpan(BtnFreeScan, 1);
					tblLayoutMainButton.Controls.Add(BtnCalibrate, 1, 0);
					tblLayoutMainButton.Controls.Add(BtnFreeScan, 2, 0);
					BtnFreeScan.Visible = true;
				}
				else
				{
					BtnFreeScan.Margin = new Padding(3, 0, 3, 0);
					tblLayoutMainButton.Controls.Add(BtnCalibrate, 1, 0);
					tblLayoutMainButton.Controls.Add(BtnScan, 2, 0);
					// Adding a control to another container takes it out of its current one, so in
					// the non-MFLi layout Free Scan moves to the side panel and is hidden.
					tableLayoutPanel1.Controls.Add(BtnFreeScan, 0, 1);
					tblLayoutMainButton.SetColumnSpan(BtnFreeScan, 1);
					BtnFreeScan.Visible = false;

					// Outside MFLi3000 mode, Calibrate is shown only while the tank has no
					// calibration files.
					if ((activeTank.CalibrationFile != null) && (activeTank.CalibrationFile.Count > 0))
					{
						BtnCalibrate.Visible = false;
					}
					else
					{
						BtnCalibrate.Visible = true;
					}
				}

				tblLayoutMainButton.Controls.Add(BtnArchive, 3, 0);
				tblLayoutMainButton.SetColumnSpan(BtnArchive, 1);
				tblLayoutMainButton.Controls.Add(BtnOptions, 4, 0);

				LblLocation.Text = activeTank.Location;
				LblTankID.Text = activeTank.TankID;
				// Two-digit day, full month name from the current culture, and a four-digit year.
				LblDate.Text = activeTank.Date.ToString("dd MMMM yyyy");
				LblOperator.Text = activeTank.Operator;

				if (activeTank.CalibrationFile != null)
				{
					// An empty list or an out-of-range selection gives null, and the file label
					// then keeps its previous text.
					string calFile = activeTank.CalibrationFile.Count > 0 && activeTank.CurrentlySelectedCalibration >= 0 && activeTank.CurrentlySelectedCalibration < activeTank.CalibrationFile.Count() ? activeTank.CalibrationFile[activeTank.CurrentlySelectedCalibration] : null;
					if (calFile != null)
					{
						bool is3i = false;

						// Builds the free-scan companion name. "cal1.fm3cal" and "cal1" both
						// become "cal1.fm3cal.freescan". Replace removes every ".fm3cal" in the
						// name, not only the trailing one.
						string freecalfile = calFile.Replace(".fm3cal", "") + ".fm3cal.freescan";

						if (File.Exists(Path.Combine(TankFileHelper.GetTankDir(DataLocation, activeTank), freecalfile)))
						{
							// The calibration file name is shown only when the presence of the
							// companion fits the mode: present for MFLi3000, absent for the other
							// modes. Otherwise the label is blanked.
							is3i = (Mode == ProgramMode.MFLi3000);
						}
						else
						{
							is3i = (Mode != ProgramMode.MFLi3000);
						}

						LblFileLocation.Text = is3i ? calFile : string.Empty;
					}
				}
				else
				{
					LblFileLocation.Text = string.Empty;
				}

				ShowInspectionDetails(true);
			}
			else
			{
				tblLayoutMainButton.Controls.Clear();
				// In the no-tank layout Free Scan is removed from the side panel altogether.
				tableLayoutPanel1.Controls.Remove(BtnFreeScan);
				tblLayoutMainButton.Controls.Add(BtnNewInspection, 0, 0);
				tblLayoutMainButton.SetColumnSpan(BtnNewInspection, 2);
				tblLayoutMainButton.Controls.Add(BtnLoadInspection, 2, 0);
				switch (Mode)
				{
					case ProgramMode.FM3Di:
					case ProgramMode.FM3DiDesktop:
					case ProgramMode.MFLi3000:
						tblLayoutMainButton.SetColumnSpan(BtnLoadInspection, 2);
						break;
				}
				
				tblLayoutMainButton.Controls.Add(BtnOptions, 4, 0);
				ShowInspectionDetails(false);
			}
		}

		/// <summary>
		/// Shows or hides the four detail captions, the four value labels, the calibration caption
		/// and the file label together.
		/// </summary>
		private void ShowInspectionDetails(bool shown)
		{
			LblLocationLbl.Visible = shown;
			LblOperatorLbl.Visible = shown;
			LblTankIdLbl.Visible = shown;
			LblDateLbl.Visible = shown;
			lblCalibration.Visible = shown;
			LblFileLocation.Visible = shown;
			LblLocation.Visible = shown;
			LblOperator.Visible = shown;
			LblTankID.Visible = shown;
			LblDate.Visible = shown;
		}

		/// <summary>
		/// With a plate already active, it reopens the scan panel on that plate. Otherwise it
		/// builds a new plate-entry panel, using the tank's first plate as the reference drawing.
		/// An active plate is dropped first when the selected calibration has no filtered top scan.
		/// Either way activeTank must be set.
		/// </summary>
		private void BtnScan_Click(object sender, EventArgs e)
		{
			pnlScan.FreescanMode = false;

			if ((activePlate != null) && (activeTank.Calibration[activeTank.CurrentlySelectedCalibration].TopFilteredScan == null))
				activePlate = null;

			if (activePlate != null)
			{
				// If all tracks have been scanned already then the All button was disabled
				// the check tests this status to reenable the scan all tracks button if any need to be done.
				pnlScan.BtnScan.Enabled = (!activePlate.Tracks.All(t => t.HasScans()));

				pnlScan.SetColourForPanel();

				// Assume we are refreshing the plate and do below
				pnlScan.plateDisplay1.ShowCrosshair = true;
				pnlScan.plateDisplay1.ShowDataBox = true;
				// The calibration thickness is truncated to an int for the display.
				pnlScan.plateDisplay1.SetPlate(activePlate, (int)activeTank.Calibration[activeTank.CurrentlySelectedCalibration].Thickness);
				try
				{
					// If the selected configuration is rejected, the selection moves to the last
					// calibration and the configuration is sent again. A second failure propagates
					// to the caller.
					Fm3Scanner.SetConfig(activeTank.Calibration[activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
				}
				catch (Exception ex)
				{
					logger.TraceException("setting config threw ", ex);
					activeTank.CurrentlySelectedCalibration = activeTank.Calibration.Count - 1;
					Fm3Scanner.SetConfig(activeTank.Calibration[activeTank.CurrentlySelectedCalibration].ScannerConfiguration);
				}

				pnlScan.plateDisplay1.ShowDefectData = true;
				pnlScan.CurrentTrack = 1;

				pnlScan.plateDisplay1.UpdateThePlateImage = true;

				ShowControl(pnlScan);
			}
			else
			{
				// An out-of-range selection disables Scan and goes no further, since every step
				// below indexes the calibration list with it.
				if ((activeTank.CurrentlySelectedCalibration < 0) || (activeTank.CurrentlySelectedCalibration>=activeTank.Calibration.Count))
				{
					BtnScan.Enabled = false;
					return;
				}

				// A new entry panel each time means its fields start empty; it replaces the
				// instance that InitialisePanels made.
				pnlNewPlate = new PnlNewPlate(this);
				pnlNewPlate.Dock = DockStyle.Fill;
				pnlNewPlate.InitialiseTheControl();

				// colours
				pnlNewPlate.SetColourForPanel();

				// If the active tank is fine but the selected plate is null...
				if (activeTank.Plates.Count > 0)
				{
					// With no plates, activePlate stays null, no reference branch below matches,
					// and the reference displays stay empty.
					activePlate = activeTank.Plates[0];
				}

				if (activePlate is RectangularPlate)
				{
					pnlNewPlate.pltReferenceRectangle.SetPlate(activePlate, (int)activeTank.Calibration[activeTank.CurrentlySelectedCalibration].Thickness);
				}
				else if (activePlate is AnnularPlate)
				{
					pnlNewPlate.pltReferenceAnnular.SetPlate(activePlate, (int)activeTank.Calibration[activeTank.CurrentlySelectedCalibration].Thickness);
				}
				else if (activePlate is SketchPlate)
				{
					pnlNewPlate.pltReferenceSketched.SetPlate(activePlate, (int)activeTank.Calibration[activeTank.CurrentlySelectedCalibration].Thickness);
				}

				// The annular, plate and row numbers are reset to 1 in all three plate layouts.
				pnlNewPlate.nLRAnnularNumber.Value = 1;
				pnlNewPlate.nLRPlate.Value = 1;
				pnlNewPlate.nLRPlateSk.Value = 1;
				pnlNewPlate.nLRRow.Value = 1;
				pnlNewPlate.nLRRowSk.Value = 1;

				pnlNewPlate.pltReferenceRectangle.ShowCrosshair = false;
				pnlNewPlate.pltReferenceRectangle.ShowDataBox = false;

				pnlNewPlate.pltReferenceAnnular.ShowCrosshair = false;
				pnlNewPlate.pltReferenceAnnular.ShowDataBox = false;

				pnlNewPlate.pltReferenceSketched.ShowCrosshair = false;
				pnlNewPlate.pltReferenceSketched.ShowDataBox = false;

				pnlNewPlate.pltReferenceRectangle.ShowDefectData = false;
				pnlNewPlate.pltReferenceAnnular.ShowDefectData = false;
				pnlNewPlate.pltReferenceSketched.ShowDefectData = false;

				pnlNewPlate.pltReferenceRectangle.UpdateThePlateImage = true;
				pnlNewPlate.pltReferenceAnnular.UpdateThePlateImage = true;
				pnlNewPlate.pltReferenceSketched.UpdateThePlateImage = true;

				pnlNewPlate.pltReferenceAnnular.Refresh();
				pnlNewPlate.pltReferenceRectangle.Refresh();
				pnlNewPlate.pltReferenceSketched.Refresh();

				ShowControl(pnlNewPlate);

				// Refreshed only after ShowControl has docked the panel, so the plate is drawn at
				// its final size.
				pnlNewPlate.ForcePlateRefresh();
			}
		}

		/// <summary>
		/// Draws the tank's existing calibration on the calibration panel when a tank is open, then
		/// shows that panel.
		/// </summary>
		private void BtnCalibrate_Click(object sender, EventArgs e)
		{
			List<MFLScannerCalibration> tempc = activeTank?.Calibration;

			if (activeTank != null)
			{
				pnlCalibrate.DrawExistingCalibration();
			}

			ShowControl(pnlCalibrate);
		}

		private void BtnOptions_Click(object sender, EventArgs e)
		{
			ShowControl(pnlOptions);
		}

		private void BtnArchive_Click(object sender, EventArgs e)
		{
			ShowControl(pnlArchive);
		}

		/// <summary>
		/// Opens an inspection file. It rejects a file whose MFLi3000 flag does not match the mode,
		/// and one whose software major version is older than this assembly's. It then records the
		/// path, moves DataLocation, sets units, rebuilds the buttons, reloads the calibrations
		/// from the inspection's folder, sets the scan and calibrate buttons by free-scan
		/// companion, and reloads the newest plate. For example, a file version "2.1" under
		/// assembly major 3 is refused.
		/// </summary>
		public void LoadInspection(string inspectionFileName, bool versionCheck)
		{
			FileInfo fi = new FileInfo(inspectionFileName);

			Tank newTank = TankFileHelper.LoadEmptyTank(fi.FullName, Mode == ProgramMode.MFLi3000);
			if (newTank == null)
			{
				return;
			}

			// True when exactly one side is MFLi3000, that is, when the tank's flag and the
			// current mode disagree.
			if( ( newTank.MFLi3000 && ( Mode != ProgramMode.MFLi3000 ) )
				|| ( ( ! newTank.MFLi3000 ) && (Mode == ProgramMode.MFLi3000 ) ) )
			{
				logger.Trace("trying to open {0}, MFLi3000 = {1}, mode = {2}", inspectionFileName, newTank.MFLi3000, Mode );

				FrmMessageBox boxes = new FrmMessageBox();

				// The message tells the user which kind of inspection the file holds.
				string tminsp = newTank.MFLi3000 ? "MFLi3000 Inspection" : "FM3Di Inspection";

				boxes.Show(tminsp, Properties.Resources.Dialog_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);

				return;
			}

			if (versionCheck)
			{
				if (newTank.SoftwareVersion != null)
				{
					string[] v = newTank.SoftwareVersion.Split('.');

					if (int.Parse(v[0]) < this.GetType().Assembly.GetName().Version.Major)
					{
						FrmMessageBox boxes = new FrmMessageBox();
						boxes.Show("Old version.\nCan't load.", Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
			}

			// The tank is loaded a second time into activeTank; the copy checked above is not
			// kept.
			activeTank = TankFileHelper.LoadEmptyTank(fi.FullName, Mode == ProgramMode.MFLi3000);

			if (Mode != ProgramMode.MFLi3000)
			{
				InspectionStat.InspectionLocation = fi.FullName;
			}
			else
			{
				InspectionStat.MFLiInspectionLocation = fi.FullName;
			}

			// This is the main save location for tanks, anytime a data location is managed in the future it should be this one, therefore update whenever.
			DataLocation = fi.Directory.Parent.FullName;

			// Distances are shown metric or US according to the tank's Metric flag.
			UnitConverter.SetConversationTypes(UnitType.Distance, activeTank.Metric ? UnitType.Distance : UnitType.DistanceUS);

			if (versionCheck)
			{
				if (activeTank.SoftwareVersion != null)
				{
					string[] v = activeTank.SoftwareVersion.Split('.');
					if (int.Parse(v[0]) < this.GetType().Assembly.GetName().Version.Major)
					{
						FrmMessageBox boxes = new FrmMessageBox();
						boxes.Show("Old version.\nCan't load.", Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
				else
				{
					FrmMessageBox boxes = new FrmMessageBox();

					// A file with no version asks for confirmation. Answering No clears
					// activeTank, while the recorded path and DataLocation set above stay changed.
					DialogResult result = boxes.Show(Properties.Resources.PnlInspection_BtnLoadInspection_Click_, Properties.Resources.PnlInspection_BtnLoadInspection_Click_Version_Incompatibility, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

					if (result == DialogResult.No)
					{
						activeTank = null;
						return;
					}
				}
			}

			PopulateFields();

			// The watcher covers the same parent folder that DataLocation now points to,
			// subdirectories included.
			fswCalibrations = new FileSystemWatcher(fi.Directory.Parent.FullName, "*.fm3cal");

			fswCalibrations.EnableRaisingEvents = true;
			fswCalibrations.IncludeSubdirectories = true;

			fswCalibrations.Deleted += new FileSystemEventHandler(fswCalibrations_Deleted);
			fswCalibrations.Renamed += new RenamedEventHandler(fswCalibrations_Renamed);
			fswCalibrations.Changed += new FileSystemEventHandler(fswCalibrations_Changed);
			fswCalibrations.Created += new FileSystemEventHandler(fswCalibrations_Created);



			// Scanner geometry goes back to the defaults also used in OnLoad.
			ScanConfig = new ScannerConfiguration();
			ScanConfig.MarginStart = 160;
			ScanConfig.MarginEnd = 80;
			ScanConfig.MarginSide = 25;
			ScanConfig.ScanheadWidth = 300;
			ScanConfig.ADCBits = 8;

			if ((activeTank.CalibrationFile != null) && (activeTank.CalibrationFile.Count >= 0))
			{
				activeTank.Calibration = new List<MFLScannerCalibration>();
				foreach (string filename in activeTank.CalibrationFile)
				{
					// Calibrations are read from the inspection file's own folder. Files that load
					// as null are skipped, so the list can end up shorter than CalibrationFile.
					MFLScannerCalibration cal = BinarySerialize.Load<MFLScannerCalibration>(Path.Combine(fi.Directory.FullName, filename));

					if (cal != null)
					{
						activeTank.Calibration.Add(cal);
					}
				}

				// The name list is rebuilt from the calibrations that loaded, as Name + ".fm3cal".
				// A file that failed to load drops out, so later entries move down by one index.
				activeTank.CalibrationFile = new List<string>();

				foreach (MFLScannerCalibration cal in activeTank.Calibration)
				{
					activeTank.CalibrationFile.Add(cal.Name + ".fm3cal");
				}

				// Only an in-range selection can be sent to the scanner; otherwise the buttons
				// fall back to the calibrate-first state below.
				if (activeTank.CurrentlySelectedCalibration < activeTank.Calibration.Count && activeTank.CurrentlySelectedCalibration>=0)
				{
					// Send the configuration from the known calibration file, this overrides the config held within the tank.
					// this is important for proper scanning along with the serial number data.
					Fm3Scanner.SetConfig(activeTank.Calibration[activeTank.CurrentlySelectedCalibration].ScannerConfiguration);

					string freescanPath = Path.Combine(fi.Directory.FullName, activeTank.Calibration[activeTank.CurrentlySelectedCalibration].Name + ".fm3cal.freescan");
					// A free-scan companion beside the calibration: MFLi3000 loads the gzip
					// free-scan calibration into the calibration panel and enables Free Scan,
					// while other modes disable Scan.
					if (File.Exists(freescanPath))
					{
						BtnCalibrate.Enabled = true;
						if (Mode == ProgramMode.MFLi3000)
						{
							// prevent freescan button if no or corrupt freescan file exists
							pnlCalibrate.Freecal = BinarySerialize.LoadGZ<FreescanCalibration>(freescanPath);
							BtnFreeScan.Enabled = true;
						}
						else
						{
							BtnScan.Enabled = false;
						}
					}
					else
					{
						// No companion: MFLi3000 disables Free Scan but keeps Calibrate usable,
						// while other modes enable Scan and hide Calibrate.
						if (Mode == ProgramMode.MFLi3000)
						{
							BtnFreeScan.Enabled = false;
							BtnCalibrate.Enabled = true;        // in case calibration is deleted afterwards
						}
						else
						{
							BtnScan.Enabled = true;
							BtnCalibrate.Visible = false;
						}
					}
				}
				else
				{
					BtnScan.Enabled = false;
					BtnFreeScan.Enabled = false;
					BtnCalibrate.Enabled = true;
					BtnCalibrate.Visible = true;
					LblFileLocation.Text = string.Empty;
				}

				// This section takes the colours loaded from the file and updates the cacls in the mfl
				// calibration object.
				foreach (MFLScannerCalibration cal in activeTank.Calibration)
				{
					// Every loaded calibration gets the current Calibrated and MFL colour maps, so
					// colours edited since it was saved take effect.
					cal.SetColourArray(ColourSettings[ColourMaps.Calibrated.ToString()]);
					cal.SetGreyScaleArray(ColourSettings[ColourMaps.MFL.ToString()]);
				}
				// The shared static configuration is sent only when the scanner is idle and a
				// configuration exists.
				if (Fm3Scanner.GetState() == ScannerBase.State.Idle)
					if (ScannerBase.Config != null)
						Fm3Scanner.SendConfig(ref ScannerBase.Config);
			}
			pnlInspection.Loaded = true;
			BtnNewInspection.Text = pnlInspection.Loaded ? Properties.Resources.MainForm_MainForm_Inspection_Details : Properties.Resources.MainForm_MainForm_New_Inspection;

			#region check if the last plate operation needs to be redone

			// Newest .fm3insp below the inspection folder, then the newest plate file in the
			// Plates folder beside it.
			FileInfo fileInfo = (from t in fi.Directory.GetFiles("*.fm3insp", SearchOption.AllDirectories)	orderby t.LastWriteTime descending	select t).FirstOrDefault();

			if (fileInfo != null)
			{
				DirectoryInfo d = new DirectoryInfo( Path.Combine(fileInfo.DirectoryName, "Plates") );
				FileInfo newestPlateF = GetNewestFile( d, new String[] { ".fm3rectangular", ".fm3annular", ".fm3sketched" } );
				
				if (newestPlateF != null)
				{
					// clear the tanks current plate data before reloading
					activeTank.ClearPlateTrackData();

					try
					{
						if (newestPlateF.Extension.Equals(".fm3annular"))
						{
							activePlate = TankFileHelper.LoadPlate<AnnularPlate>(newestPlateF.FullName, true);
						}
						else if (newestPlateF.Extension.Equals(".fm3rectangular"))
						{
							activePlate = TankFileHelper.LoadPlate<RectangularPlate>(newestPlateF.FullName, true);
						}
						else if (newestPlateF.Extension.Equals(".fm3sketched"))
						{
							activePlate = TankFileHelper.LoadPlate<SketchPlate>(newestPlateF.FullName, true);
						}
						// Calibrate stays available when the plate is empty, when the selected
						// calibration has no filtered top scan, or in MFLi3000 mode. Its
						// visibility follows its enabled state.
						BtnCalibrate.Enabled = (activePlate.IsEmpty() || (activeTank.Calibration[activeTank.CurrentlySelectedCalibration].TopFilteredScan==null) || Mode == ProgramMode.MFLi3000);
						BtnCalibrate.Visible = BtnCalibrate.Enabled;
					}
					catch (Exception ex)
					{
						FrmMessageBox boxes = new FrmMessageBox();
						boxes.Show(ex.Message, Properties.Resources.Dialog_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				// No inspection file found: Calibrate is enabled.
				BtnCalibrate.Enabled = true;
			}
			#endregion check if the last plate operation needs to be redone

			// Customer, tank ID and date are locked once an inspection is open.
			pnlInspection.TxtBxCustomer.Enabled = false;
			pnlInspection.TxtBxTankID.Enabled = false;
			pnlInspection.btnGetDate.Enabled = false;

			// An inspection marked closed is reopened by opening it, and the whole tank is saved
			// with the flag cleared.
			if (activeTank.InspectionClosed)
			{
				activeTank.InspectionClosed = false;
				TankFileHelper.SaveFullTank(DataLocation, activeTank, (Mode == ProgramMode.MFLi3000));
			}
		}

		private void fswCalibrations_Created(object sender, FileSystemEventArgs e)
		{

		}

		private void fswCalibrations_Changed(object sender, FileSystemEventArgs e)
		{

		}

		private void fswCalibrations_Deleted(object sender, FileSystemEventArgs e)
		{

		}

		private void fswCalibrations_Renamed(object sender, RenamedEventArgs e)
		{

		}

		/// <summary>
		/// The form is disabled while the dialog is open, so no other button can act meanwhile.
		/// After loading, an idle scanner that has a configuration is reset.
		/// </summary>
		private void BtnLoadInspection_Click(object sender, EventArgs e)
		{
			FrmLoadFile fdlg = new FrmLoadFile();

			fdlg.Icon = Icon;
			fdlg.Text = Properties.Resources.PnlInspection_BtnLoadInspection_Click_Load_Inspection;
			fdlg.InitialDirectory = DataLocation;
			fdlg.Extension = ".fm3insp";
			fdlg.ShowFiles = false;
			fdlg.Filter = string.Format("FM3 Inspection (*{0})|*{0}|All files (*.*)|*.*", ".fm3insp");

			Enabled = false;
			if (fdlg.ShowDialog() == DialogResult.OK)
			{
				LoadInspection(fdlg.FileName, true);
			}
			fdlg.Dispose();

			if (Fm3Scanner.GetState() == ScannerBase.State.Idle)
			{
				if (ScannerBase.Config != null)
				{
					logger.Trace("BtnLoadInspection reset");
					Fm3Scanner.Reset();
				}
			}
			Enabled = true;
		}

		/// <summary>
		/// Resets the scanner on request; the button is hidden in OnLoad.
		/// </summary>
		private void BtnResetScanner(object sender, EventArgs e)
		{
			logger.Trace("BtnResetScanner reset");
			Fm3Scanner.Reset();
		}

		/// <summary>
		/// Clears every plate display, optionally deletes the tank's files, then drops the tank and
		/// the plate. The delete must come before activeTank is set to null, since it needs the
		/// tank.
		/// </summary>
		internal void ClearInspection(bool delete)
		{
			pnlScan.plateDisplay1.ClearPlate();
			pnlNewPlate.pltReferenceAnnular.ClearPlate();
			pnlNewPlate.pltReferenceRectangle.ClearPlate();
			pnlNewPlate.pltReferenceSketched.ClearPlate();

			if (delete)
				TankFileHelper.DeleteTank(DataLocation, activeTank);

			activePlate = null;
			activeTank = null;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams result = base.CreateParams;
				// Windows then paints the form and all its children together, bottom to top,
				// through one off-screen buffer, which reduces flicker when panels are swapped.
				result.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
				return result;
			}
		}

		/// <summary>
		/// Shared by the reprocessing methods and the compression callbacks. ReprocessOldInspection
		/// replaces it and finally sets it to null, and btnRegen_Click makes a new one when it
		/// finds it null.
		/// </summary>
		FrmGeneralProgressBar progressBar = new FrmGeneralProgressBar();

		/// <summary>
		/// Regenerates every calibration of the open tank, saves the tank, reloads its plates
		/// without tracks, then for each plate loads its tracks, copies in the peaks of its
		/// associated calibration, refilters every segment and saves the plate. The form stays
		/// disabled throughout, and a progress window counts the steps.
		/// </summary>
		internal void ReprocessOldInspection()
		{
			Enabled = false;

			progressBar = new FrmGeneralProgressBar();

			progressBar.Text = "Calibration";

			// One step per calibration plus one per plate. For example, two calibrations and five
			// plates give seven steps; RegenerateCalibration advances one each.
			progressBar.SetMarkers(0, activeTank.Calibration.Count + activeTank.Plates.Count, 1);

			progressBar.Show();

			/*
			 * We have a key need to unsure that the calibration files of the tank and the plates within the tank are consistent, however we have moved the calibration files off into a subfolder so fixes are needed.
			 * Specifically we need to do this for each calibration file associated before doing the plates row with two exceptions:-
			 * 
			 * the first, if the operation being carried out is a plate re-arrangement in which case we will need calibrations processed with no effectively missing data (i.e.0)
			 * the second, instance is where there are no plates, still no affect.
			 */
			for (int i = 0; i < activeTank.Calibration.Count; i++)
			{
				RegenerateCalibration(i);
			}

			TankFileHelper.SaveTank(DataLocation, activeTank, Mode == ProgramMode.MFLi3000);
			// Plates are reloaded without tracks so that only one plate's tracks are in memory at
			// a time.
			activeTank.Plates = TankFileHelper.LoadAllPlatesWithoutTracks(DataLocation, activeTank);

			// The markers are set again because the reloaded plate count may differ from the
			// earlier one.
			progressBar.SetMarkers(0, activeTank.Calibration.Count + activeTank.Plates.Count, 1);
			progressBar.SetText("Re-processing all scan data");

			int plateArrayIndex = 0;

			foreach (Plate p in activeTank.Plates)
			{
				Plate pp = p;

				string path = string.Empty;

				plateArrayIndex++;

				FileInfo fi1 = new FileInfo(activeTank.FileLocation);
				if (fi1.Directory != null)
				{
					// For example, a tank file in folder X and a plate named P1 give
					// X\Plates\P1\P1 as the base path for LoadTracks. With no directory, the path
					// stays empty.
					path = Path.Combine(fi1.Directory.FullName, "Plates", pp.Name, pp.Name);
				}

				pp.LoadTracks(path);

				// The peaks come from the regenerated calibration, which is why every calibration
				// is processed before any plate.
				pp.Calibration.PeaksList = activeTank.Calibration[pp.AssociatedCalibrationIndex].GetPeaks();

				progressBar.SetText(pp.Name);

				ReprocessPlate(plateArrayIndex, ref pp);

				TankFileHelper.SavePlate(DataLocation, activeTank, pp);

				// Dropping the tracks after saving and then collecting keeps memory bounded across
				// large tanks.
				pp.Tracks = null;

				GC.Collect();

				progressBar.IncreaseProgress();
			}

			progressBar.Hide();

			progressBar.Dispose();

			progressBar = null;

			Enabled = true;
		}

		/// <summary>
		/// Refilters every segment of every track of p using its associated calibration, then
		/// recomputes the plate's maximum and minimum defect. plateNo is used only in the progress
		/// text, for example "P1 (2/5), Track 3/4, Segment 1/2".
		/// </summary>
		private void ReprocessPlate(int plateNo, ref Plate p)
		{
			int i = 0;

			// WARNING plates can be dependent on different calibrations
			foreach (Track t in p.Tracks)
			{
				i++;
				for (int j = 0; j < t.Segments.Count; j++)
				{
					// Make a deep copy of the track dataset before we change its scan
					TrackDataSet tds = BinarySerialize.DeepClone<TrackDataSet>(t.Segments[j]);

					progressBar.SetText(string.Format("{0} ({1}/{2}), Track {3}/{4}, Segment {5}/{6}", p.Name, plateNo, activeTank.Plates.Count, i, p.Tracks.Count, j + 1, t.Segments.Count));

					tds.GenerateFilterSandbox(
						activeTank.Calibration[p.AssociatedCalibrationIndex].AutoBias,
						p.Calibration,
						RatioFilename,
						(decimal)p.Thickness,
						MultiplyFilterLength(),
						activeTank.Calibration[p.AssociatedCalibrationIndex].ScannerConfiguration.ChannelsToRemove() );

					if (tds.filterSandbox != null)
					{
						// Only a successful copy replaces the segment, and its defect extremes and
						// texture cache are then rebuilt.
						t.Segments[j] = tds;

						t.Segments[j].SetMaxDefect();
						t.Segments[j].SetMinDefect();
						t.Segments[j].ClearTextureCache();
					}
				}
			}
			// The plate-level extremes use the calibration's peak list.
			p.CalculateMaxDefect(activeTank.Calibration[p.AssociatedCalibrationIndex].CalibrationPeaksList);
			p.CalculateMinDefect(activeTank.Calibration[p.AssociatedCalibrationIndex].CalibrationPeaksList);
		}

		/// <summary>
		/// Refilters the top and bottom raw scans of calibration index, regenerates its peaks and
		/// colour schemes, saves it, then saves the tank and advances the progress. It also stamps
		/// the tank with this assembly's version. AutoBias calibrations are filtered without
		/// channel removal. Other types remove the configured channels and run a second filter pass
		/// with the new peaks, the result of which is what the tank keeps.
		/// </summary>
		private void RegenerateCalibration(int index)
		{
			progressBar.SetText("Regenerating Calibration Sets");
			activeTank.SoftwareVersion = this.GetType().Assembly.GetName().Version.ToString();

			MFLScannerCalibration scf = activeTank.Calibration[index];

			if (scf.CalType == CalibrationType.AutoBias)
			{
				scf.GenerateAutoBiasData();
				ConfigDetails configDetails = null;
				// The raw top scan is converted into the filter's input layout and filtered at the
				// calibration thickness.
				double[,] dataArray = scf.ConvertRawDataToFilterVersion(scf.TopScan);

				// make sure to multiply the length to adapt to the internal
				// padding. increasing this number to greater than six may
				// solve some filter errors, as happened with tank 008
				FilterSandbox FS = SandboxHelper.RunExternal(ref configDetails, ref dataArray, false, (decimal)scf.Thickness, MultiplyFilterLength(), 0);
				scf.TopFilteredScan = scf.ConvertFilteredDataToList(FS.GetData());

				dataArray = scf.ConvertRawDataToFilterVersion(scf.BottomScan);
				FilterSandbox FS2 = SandboxHelper.RunExternal(ref configDetails, ref dataArray, false, (decimal)scf.Thickness, MultiplyFilterLength(), 0);
				scf.BottomFilteredScan = scf.ConvertFilteredDataToList(FS2.GetData());
				// Four peaks are set up and then computed from the filtered top and bottom scans.
				scf.InitialisePeaksObject(4);
				scf.GeneratePeaks();

				ConfigDetails configDetails2 = new ConfigDetails();

				configDetails2.PeaksList = scf.GetPeaks();
				configDetails2.CalReference = index;
				configDetails2.CalFilename = activeTank.Calibration[index].Name + ".fm3cal";

				// The calibrated colour scheme is generated with 0.2 and the raw grey scheme with
				// 0.
				scf.ColourArray = scf.GenerateColourScheme(ColourSettings[ColourMaps.Calibrated.ToString()], 0.2f);
				scf.GreyScaleArray = scf.GenerateRawColourScheme(ColourSettings[ColourMaps.MFL.ToString()], 0f);
				MFLScannerCalibration scf2 = XmlGeneric.DeepClone(scf);

				scf2.SetColourArray(ColourSettings[ColourMaps.Calibrated.ToString()]);
				scf2.SetGreyScaleArray(ColourSettings[ColourMaps.MFL.ToString()]);

				// The tank holds its own deep copy, separate from scf, which is the instance saved
				// to disk below.
				activeTank.Calibration[index] = XmlGeneric.DeepClone(scf2);

				// An open plate takes the new peaks, so it matches the regenerated calibration.
				if (activePlate != null)
				{
					activePlate.Calibration.PeaksList = scf2.GetPeaks();
				}
				// save the calibration to the dll directory
				String file2 = Path.Combine(DataLocation2, @"CalibrationFiles", scf.Name + ".fm3cal");
				// The global copy in CalibrationFiles is updated only when it already exists.
				if (File.Exists(file2))
				{
					BinarySerialize.Save<MFLScannerCalibration>(file2, scf);
				}

				// save the tanks local calibration too... absurd but required to find path
				string file3 = Path.Combine(Path.GetDirectoryName(activeTank.FileLocation), scf.Name + ".fm3cal");
				// The copy beside the tank file is always written.
				BinarySerialize.Save<MFLScannerCalibration>(file3, scf);
			}
			else
			{
				scf.GenerateAutoBiasData();
				ConfigDetails configDetails = null;
				double[,] dataArray =scf.ConvertRawDataToFilterVersion(scf.TopScan);

				// make sure to multiply the length to adapt to the internal
				// padding. increasing this number to greater than six may
				// solve some filter errors, as happened with tank 008
				FilterSandbox FS = SandboxHelper.RunExternal(ref configDetails, ref dataArray, false, (decimal)scf.Thickness, MultiplyFilterLength(), scf.ScannerConfiguration.ChannelsToRemove() );
				scf.TopFilteredScan = scf.ConvertFilteredDataToList(FS.GetData());
				dataArray = scf.ConvertRawDataToFilterVersion(scf.BottomScan);
				FilterSandbox FS2 = SandboxHelper.RunExternal(ref configDetails, ref dataArray, false, (decimal)scf.Thickness, MultiplyFilterLength(), scf.ScannerConfiguration.ChannelsToRemove());
				scf.BottomFilteredScan = scf.ConvertFilteredDataToList(FS2.GetData());
				// The raw bottom scan is reversed after filtering. scf2 is cloned after this, so
				// the second pass filters the reversed bottom scan.
				scf.BottomScan.Reverse();
				scf.InitialisePeaksObject(4);
				scf.GeneratePeaks();

				ConfigDetails configDetails2 = new ConfigDetails();

				configDetails2.PeaksList = scf.GetPeaks();
				configDetails2.CalReference = index;
				configDetails2.CalFilename = "calrun";


				scf.ColourArray = scf.GenerateColourScheme(ColourSettings[ColourMaps.Calibrated.ToString()], 0.2f);
				scf.GreyScaleArray = scf.GenerateRawColourScheme(ColourSettings[ColourMaps.MFL.ToString()], 0f);
				MFLScannerCalibration scf2 = XmlGeneric.DeepClone(scf);
				dataArray = scf.ConvertRawDataToFilterVersion(scf2.TopScan);
				// Second pass: the clone's raw scans are filtered again with true and
				// configDetails2, which carries the first-pass peaks, index and "calrun". Its
				// peaks are then regenerated from that result.
				FilterSandbox FS3 = SandboxHelper.RunExternal(ref configDetails2, ref dataArray, true, (decimal)scf.Thickness, MultiplyFilterLength(), scf.ScannerConfiguration.ChannelsToRemove());
				scf2.TopFilteredScan = scf2.ConvertFilteredDataToList(FS3.GetData());
				dataArray = scf.ConvertRawDataToFilterVersion(scf2.BottomScan);
				FilterSandbox FS4 = SandboxHelper.RunExternal(ref configDetails2, ref dataArray, true, (decimal)scf.Thickness, MultiplyFilterLength(), scf.ScannerConfiguration.ChannelsToRemove() );
				scf2.BottomFilteredScan = scf2.ConvertFilteredDataToList(FS4.GetData());
				scf2.GeneratePeaks();
				FS3.OverrideByteSave = false;
				FS4.OverrideByteSave = false;
				Cursor.Current = Cursors.Default;


				// scf gets the colour maps applied before it is saved.
				scf.SetColourArray(ColourSettings[ColourMaps.Calibrated.ToString()]);
				scf.SetGreyScaleArray(ColourSettings[ColourMaps.MFL.ToString()]);

				// The tank keeps the second-pass clone, while both files below receive the
				// first-pass scf.
				activeTank.Calibration[index] = XmlGeneric.DeepClone(scf2);
				if (activePlate != null)
				{
					activePlate.Calibration.PeaksList = scf2.GetPeaks();
				}
				// save the calibration to the dll directory
				BinarySerialize.Save<MFLScannerCalibration>(Path.Combine(DataLocation2, @"CalibrationFiles", scf.Name + ".fm3cal"), scf);

				// save the tanks local calibration too... absurd but required to find path
				BinarySerialize.Save<MFLScannerCalibration>(Path.Combine(Path.GetDirectoryName(activeTank.FileLocation), scf.Name + ".fm3cal"), scf);
			}

			// The tank is saved after each calibration, so an interruption keeps the calibrations
			// already done.
			TankFileHelper.SaveTank(DataLocation, activeTank, Mode == ProgramMode.MFLi3000);

			progressBar.IncreaseProgress();
		}


		// update progress bar
		private void compressor_Compressing(object sender, ProgressEventArgs e)
		{
			// Invoke blocks the compressing thread until the progress bar has applied the
			// percentage, truncated to an int.
			progressBar.Invoke((MethodInvoker)(() =>
			{
				progressBar.SetProgressValue((int)e.PercentDone);
			}));
		}

		// update progress text
		private void compressor_FileCompressionStarted(object sender, FileNameEventArgs e)
		{
			// Sets both the text and the bar value, for example "Compressing 40% name", on the
			// progress bar's thread.
			progressBar.Invoke((MethodInvoker)(() =>
			{
				progressBar.SetText(string.Format("Compressing {0}% {1}", e.PercentDone, e.FileName));
				progressBar.SetProgressValue((int)e.PercentDone);
			}));

			// Pumps pending messages on the calling thread.
			Application.DoEvents();
		}

		/// <summary>
		/// Refilters only the active plate, shown as plate 1 in the progress text, then saves it.
		/// The button is hidden in OnLoad.
		/// </summary>
		private void btnRegen_Click(object sender, EventArgs e)
		{
			if (progressBar == null)
				progressBar = new FrmGeneralProgressBar();

			progressBar.Show();

			ReprocessPlate(1, ref activePlate);

			progressBar.Hide();

			TankFileHelper.SavePlate(DataLocation, activeTank, activePlate);
		}

		/// <summary>
		/// Any failure while saving is swallowed, so changes stay in memory only and the next start
		/// uses the older file or the seeds.
		/// </summary>
		public void SaveColourSettings()
		{
			try
			{
				BinarySerialize.Save<Dictionary<string, ColourSettingsList>>(colourSettingsFile, ColourSettings);
			}
			catch
			{ }
		}

		/// <summary>
		/// Puts the scan panel into free-scan mode using the free-scan calibration that
		/// LoadInspection loaded. The panel is shown only if creating the free-scan plate succeeds.
		/// </summary>
		private void BtnFreeScan_Click(object sender, EventArgs e)
		{
			pnlScan.FreescanMode = true;
			if (pnlScan.MakeNewFreescanPlate(pnlCalibrate.Freecal))
			{
				ShowControl(pnlScan);
			}
		}

		/// <summary>
		/// Writes thickness, coating and scanner configuration into the tank's first calibration
		/// only.
		/// </summary>
		private void scf_ThickCoatAcc(double thick, double coat, MFLConfig config)
		{
			activeTank.Calibration[0].Thickness = thick;
			activeTank.Calibration[0].Coating = coat;
			activeTank.Calibration[0].ScannerConfiguration = config;
		}

		/// <summary>
		/// Every filter run here takes its length factor from this value, so the factor depends on
		/// Mode at the time of the call. While Mode is still None it returns 1.
		/// </summary>
		public static int MultiplyFilterLength()
		{
			// 3 for MFLi3000 and 1 for FM3Di
			return (Mode != ProgramMode.MFLi3000) ? 1 : 3;
		}
	}
}
