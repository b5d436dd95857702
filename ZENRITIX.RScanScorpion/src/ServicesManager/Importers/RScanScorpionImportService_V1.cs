/*
 * Converts XPS ultrasonic files into stored scans. ImportAScanData copies the file's hex-encoded
 * A-scan samples into an A-scan header file plus a byte file with a "_DATA" suffix. ImportFile
 * then reopens that copy, finds peaks row by row, computes up to two gate values per row, and
 * splits the rows into segments of 8192. Each segment becomes a Scan with system tags, one layer
 * per active gate, and a base texture followed by three mip levels built by the MipRenderer. Init
 * must be called before ImportFile, because building textures needs the renderer's GraphicsDevice.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.IO.XPS;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace ZENRITIX.RScanScorpion.ServicesManager.Importers {
	/// <summary>
	/// Uses two pieces of shared state: fileManager, resolved in the constructor, and mipRenderer,
	/// which stays null until Init supplies it.
	/// </summary>
	public class RScanScorpionImportService_V1 : BaseImportService, ICombinedImporterService {
		#region Fields

		/// <summary>
		/// Scan Width = 10mm
		/// </summary>
		private const double SCANWIDTH = 10;
		/// <summary>
		/// Passed unchanged to GateCalculator.CalculateGates for every row of every file.
		/// </summary>
		private const double SAMPLE_RATE = 50 * 1000.0; // 50 MHz.
		MipRenderer mipRenderer;
		IFileManagerService fileManager;

		#endregion

		public override string RequireModule {
			get { return "Swift"; }
		}

		private NLog.Logger logger = NLog.LogManager.GetLogger("RScanScorpionImportService");
		public RScanScorpionImportService_V1() {
			fileManager = ServiceManager.GetService<IFileManagerService>();
		}

		/// <summary>
		/// The same value 300 is written into each Scan's DeviceId during import.
		/// </summary>
		public override int DeviceId {
			get { return 300; }
		}

		public override string ToString() {
			return "BScan Importer V1 (XPS)";
		}

		public override string FileFilter {
			get {
				return "Silvering BScan Data files (*.xps)|*.xps";
			}
		}

		/// <summary>
		/// Only *.xps files directly inside the folder are imported, because GetFiles is called
		/// without a recursive search option; any exception is logged at Trace level and rethrown.
		/// </summary>
		public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards.ICustomImportOptions customOptions, string folder, ImportResult result) {
			logger.Trace("ImportFolder({0})", folder);
			try {
				var paths = Directory.GetFiles(folder, "*.xps");
				ImportFiles(inspection, layout, options, customOptions, paths, result);
			} catch (Exception e) {
				logger.Trace("Error", e);
				throw e;
			}
		}

		#region ICombinedImporterService Implementations

		public void Init(MipRenderer mipRenderer) {
			this.mipRenderer = mipRenderer;
		}

		/// <summary>
		/// Returns one Scan per 8192-row segment of the file; all segments share the same name,
		/// tags and AScanId, but each gets its own FileId.
		/// </summary>
		public List<Scan> ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards.ICustomImportOptions customOptions, ImportResult result) {
			List<DataPoint1D<byte>> peaks = null, valleys = null;
			List<Scan> importedScans = new List<Scan>();
			Scan scan = null;
			var fileInfo = new FileInfo(filePath);

			using (var tagController = new TagController()) {
				using (var scanController = new ScanController()) {
					XPSHeader header = XPSHeader.Load(filePath);

					// Must run before the reader is opened, since the reader reads the converted
					// copy located through this fileId rather than the source XPS file.
					var fileId = ImportAScanData(inspection.Id, header, filePath);

					RScanScorpionAscanReader xpsAscanReader = new RScanScorpionAscanReader();
					var scanPath = fileManager.GetAScanPath(inspection.Id, fileId);
					xpsAscanReader.OpenAScanFile(scanPath);

					long length = fileInfo.Length - 552; // XPS Header is 552 bytes
					Point location = new Point(0, 0);

					int dataWidth = 1;
					int dataHeight = header.DataLength;

					// Rows are grouped into segments of 8192, and only the last segment can be
					// shorter.
					int segmentCount = CalculateSegmentCount(dataHeight, 8192);
					GateCalculator calc = new GateCalculator();
					float[] gateData1 = new float[dataHeight];
					float[] gateData2 = new float[dataHeight];

					// For each row y, reads the single A-scan at (0, y) and detects peaks with a
					// threshold of 5. CalculateGates then writes its results back into the
					// reader's own Gates list, and the two lines after it read those results.
					for (int y = 0; y < dataHeight; y++) {
						location = new Point(0, y);
						SignalBuffer1D<byte> buffer = xpsAscanReader.GetAscanBuffer(scanPath, location, dataWidth, 0);
						buffer.PeakDetect(5, false, out peaks, out valleys);
						calc.CalculateGates(xpsAscanReader.AScanDataHeader.Gates, buffer, peaks, valleys, SAMPLE_RATE);
						var gate1 = header.Gate1Active ? xpsAscanReader.AScanDataHeader.Gates[0].CalculatedValue * 1000 : null;
						// The gates were stored in the order Gate 1, then Gate 2, so Gate 2 sits
						// at index 1 when Gate 1 is active and at index 0 when it is not. An
						// inactive gate or a null CalculatedValue is stored as 0.
						var gate2 = header.Gate2Active ? xpsAscanReader.AScanDataHeader.Gates[header.Gate1Active ? 1 : 0].CalculatedValue * 1000 : null;
						gateData1[y] = gate1.HasValue ? (float)gate1.Value : 0;
						gateData2[y] = gate2.HasValue ? (float)gate2.Value : 0;
					}

					for (int segment = 0; segment < segmentCount; segment++) {
						scan = new Scan() {
							FileId = Guid.NewGuid(),
							InspectionId = inspection.Id,
							Name = GetNameFromPath(filePath),
							SourceType = "CSCAN",
							LastWriteTime = fileInfo.LastWriteTime,
							DeviceId = 300,
							ScanDirection = 0,
							SegmentCount = segmentCount,
							SegmentIndex = segment
						};

						WriteProgressMessage($"Importing \"{scan.Name}\"");
						// The scan is added before its layers are created, because each layer
						// copies scan.Id. Fields set after this call, such as AScanId and the
						// dimensions, are saved by UpdateScan at the end of the loop.
						scanController.AddScan(scan);
						scan.AScanId = fileId;
						tagController.AddTag(scan, "Company", header.Company, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Client", header.Client, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Location", header.Location, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Component", header.Component, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Operator", header.Operator, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Test Date", header.TestDate, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Scanner", header.Scanner, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Probe", header.Probe, ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Source Type", "Milabex BScan", ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Source Filename", Path.GetFileName(filePath), ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.String, true);
						tagController.AddTag(scan, "Notes", "", ZENRITIX.Data.Model.TagGroup.System, ZENRITIX.Data.Model.TagDataType.LongString, false);

						scan.DataWidth = dataWidth;
						// The physical width is the fixed SCANWIDTH, while Height is set equal to
						// the row count of the segment.
						scan.Width = SCANWIDTH;

						if (segment == segmentCount - 1) {
							// For example, if CalculateSegmentCount returns 3 for 20000 rows, the
							// last segment holds 20000 − 8192·2 = 3616 rows.
							scan.DataHeight = dataHeight - (8192 * (segmentCount - 1));
						} else {
							scan.DataHeight = 8192;
						}
						scan.Height = scan.DataHeight;

						// The buffer is sized to this segment and reused by both gates; index is
						// the first row of the segment, so segment 2 starts copying at row 16384.
						float[] dataBuffer = new float[(int)scan.DataHeight];
						int index = 8192 * segment;
						if (header.Gate1Active) {
							ScanLayer layer = new ScanLayer() {
								LayerNumber = 0,
								GateName = "Gate 1",
								ScanId = scan.Id,
								ScanFileId = scan.FileId,
								GateType = (int)ZENRITIX.Data.MeasurementDataType.Amplitude
							};

							scanController.AddScanLayer(layer);
							WriteProgressMessage($"Creating layer \"{layer.GateName}\"");

							// Builds a 1-pixel-wide R32 float texture holding one segment of gate
							// values and writes it as level 0. Each pass of the loop then creates
							// a mip from the previous texture, disposes the previous one, and
							// writes the new one as the next level (levels 1 to 3). The last mip
							// is disposed after the loop.
							Texture2DBase srcTexture = Texture2D.New(this.mipRenderer.GraphicsDevice, dataWidth, (int)scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);
							Array.Copy(gateData1, index, dataBuffer, 0, (int)scan.DataHeight);
							srcTexture.SetData(dataBuffer);
							WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, srcTexture);

							for (int x = 0; x < 3; x++) {
								var mipTexture = mipRenderer.GenerateDataMip(srcTexture, 0);
								srcTexture.Dispose();
								WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, x + 1, mipTexture);
								srcTexture = mipTexture;
							}
							srcTexture.Dispose();
						}

						if (header.Gate2Active) {
							// Layer 1 shows Gate 2, which ImportAScanData sets up as a subtraction
							// measured from gate 0; that is why it is named "Echo to Echo".
							ScanLayer layer = new ScanLayer() {
								LayerNumber = 1,
								GateName = "Echo to Echo",
								ScanId = scan.Id,
								ScanFileId = scan.FileId,
								GateType = (int)ZENRITIX.Data.MeasurementDataType.Amplitude
							};

							scanController.AddScanLayer(layer);
							WriteProgressMessage($"Creating layer \"{layer.GateName}\"");

							Texture2DBase srcTexture = Texture2D.New(this.mipRenderer.GraphicsDevice, dataWidth, (int)scan.DataHeight, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);
							Array.Copy(gateData2, index, dataBuffer, 0, (int)scan.DataHeight);
							srcTexture.SetData(dataBuffer);
							WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, srcTexture);

							for (int x = 0; x < 3; x++) {
								var mipTexture = mipRenderer.GenerateDataMip(srcTexture, 0);
								srcTexture.Dispose();
								WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, x + 1, mipTexture);
								srcTexture = mipTexture;
							}
							srcTexture.Dispose();
						}

						importedScans.Add(scan);
						scanController.UpdateScan(scan);
                    }
				}
			}

			return importedScans;
		}

		/// <summary>
		/// Creates a new GUID id and writes two files under the A-scan path for that id: the
		/// converted gate and format header at the path itself, and one byte per sample at the path
		/// with "_DATA" appended.
		/// </summary>
		private string ImportAScanData(int inspectionId, XPSHeader xpsHeader, string sourcePath) {
			// For now, just store in standard ZENRITIX AScan format.

			WriteProgressMessage($"Importing AScan data");
			// This local variable hides the fileManager field; both come from the same service
			// lookup.
			var fileManager = ServiceManager.GetService<IFileManagerService>();
			var id = Guid.NewGuid().ToString();
			var filename = fileManager.GetAScanPath(inspectionId, id);

			using (FileStream sourceStream = File.OpenRead(sourcePath))
			using (FileStream destinationStream = File.Open(filename, FileMode.Create))
			using (FileStream destinationData = File.Open(filename + "_DATA", FileMode.Create))
			using (BinaryReader br = new BinaryReader(sourceStream))
			using (BinaryWriter bw = new BinaryWriter(destinationData)) {

				// Each record has a width of 1 and TbLength samples, and the display window shows
				// the whole timebase.
				AScanDataHeader dataHeader = new AScanDataHeader() {
					DataPointSize = 8,
					DataDimensionCount = 2,
					DataDimensionSizes = new int[] { 1, xpsHeader.TbLength },
					DisplayWindow = xpsHeader.TbLength
				};

				// Convert XPS Gate info to AScan gate info
				if (xpsHeader.Gate1Active) {
					AScanGateInfo gate = new AScanGateInfo() {
						Name = "Gate 1",
						Color = string.Format(
											"#FF{1:X2}{2:X2}{3:X2}",
											xpsHeader.Gate1Color.A,
											xpsHeader.Gate1Color.R,
											xpsHeader.Gate1Color.G,
											xpsHeader.Gate1Color.B),

						IsActive = xpsHeader.Gate1Active,
						GateStartY = 255 - 255 * xpsHeader.Gate1Level / 100,
						GateEndY = 255 - 255 * xpsHeader.Gate1Level / 100,
						Type = (xpsHeader.Gate1Option == 0) ? AScanGateType.Peak : AScanGateType.Coincidence,
						IndexOfGateToMeasureFrom = -1,
						Velocity = xpsHeader.Velocity / 1000.0,
						IsTracking = false,
						GateStartX = ((double)xpsHeader.Gate1Start * xpsHeader.TbLength) / 100,
						GateEndX = (((double)xpsHeader.Gate1Length * xpsHeader.TbLength) / 100) + (((double)xpsHeader.Gate1Start * xpsHeader.TbLength) / 100)
					};

					dataHeader.Gates.Add(gate);
				}

				if (xpsHeader.Gate2Active) {
					AScanGateInfo gate = new AScanGateInfo() {
						Name = "Gate 2",
						Color = string.Format(
											"#FF{1:X2}{2:X2}{3:X2}",
											xpsHeader.Gate2Color.A,
											xpsHeader.Gate2Color.R,
											xpsHeader.Gate2Color.G,
											xpsHeader.Gate2Color.B),

						IsActive = xpsHeader.Gate2Active,
						GateStartY = 255 - 255 * xpsHeader.Gate2Level / 100,
						GateEndY = 255 - 255 * xpsHeader.Gate2Level / 100,
						Type = (xpsHeader.Gate2Option == 0) ? AScanGateType.Peak : AScanGateType.Coincidence,
						IndexOfGateToMeasureFrom = 0,
						MathOperation = AScanMathOperation.Subtract,
						Velocity = xpsHeader.Velocity / 1000.0,
						IsTracking = false,
						GateStartX = ((double)xpsHeader.Gate2Start * xpsHeader.TbLength) / 100,
						GateEndX = (((double)xpsHeader.Gate2Length * xpsHeader.TbLength) / 100) + (((double)xpsHeader.Gate2Start * xpsHeader.TbLength) / 100)
					};

					dataHeader.Gates.Add(gate);
				}

				// The interface gate is appended after Gates 1 and 2, so it comes after them in
				// the list and never changes the Gate 2 index used in ImportFile.
				if (xpsHeader.IFGateActive) {
					// Create virtual Interface gate
					dataHeader.Gates.Add(new AScanGateInfo() {
						Name = "Interface",
						Color = "#FFFFFFFF",
						IsActive = xpsHeader.IFGateActive,
						GateStartX = xpsHeader.IFGateStart * xpsHeader.TbLength / 100,
						GateStartY = 255 - 255 * xpsHeader.IFGateLevel / 100,
						GateEndX = xpsHeader.IFGateEnd * xpsHeader.TbLength / 100,
						GateEndY = 255 - 255 * xpsHeader.IFGateLevel / 100,
						Type = (xpsHeader.IFGateOption == 0) ? AScanGateType.Peak : AScanGateType.Coincidence,
						InterfaceTriggerEnabled = xpsHeader.IFaceTriggerActive,
						IndexOfGateToMeasureFrom = -1,
						Velocity = xpsHeader.Velocity / 1000.0
					});
				}

				// The header is written before the loop below writes any samples.
				AScanDataHeader.Write(dataHeader, destinationStream);

				// Convert XPS hex AScan data to 8 bit values.
				sourceStream.Seek(552, SeekOrigin.Begin);
				char[] buffer = new char[2];
				int count = ((int)xpsHeader.DataLength * xpsHeader.TbLength);
				for (int x = 0; x < count; x++) {
					// Each sample is stored as two hex characters, so "7F" becomes 127. byte.Parse
					// throws FormatException if it meets a non-hex character. DataLength·TbLength
					// samples are read, one per row and timebase point.
					buffer[0] = br.ReadChar(); buffer[1] = br.ReadChar();
					byte value = byte.Parse(new string(buffer), System.Globalization.NumberStyles.HexNumber);
					bw.Write(value);
				}
			}

			// ImportFile passes this id to GetAScanPath to reopen the converted data, and also
			// stores it as each scan's AScanId.
			return id;
		}

		#endregion

	}
}
