/*
 * Imports a .ths scan together with its companion .CScan file and, when it exists, its .AScan
 * file. ImportFile stores the scan and records the header settings as tags. It then builds one
 * float image layer per gate from the C-scan arrays and adds three reduced levels through the
 * shared MipRenderer. Next it calls ImportAScan, which writes an A-scan header that describes the
 * gates, and a data file holding the .CScan bytes followed by the .AScan bytes. The scan is
 * updated only after ImportAScan, so its AScanId is saved, and it is added to the result only once
 * every step has succeeded.
 */
namespace ZENRITIX.ThetaScan.Services.Importers
{
    using ZENRITIX.CoreModules.Services;
    using ZENRITIX.CoreModules.Services.Importers;
    using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
    using ZENRITIX.Core.Services;
    using ZENRITIX.Data.Controllers;
    using ZENRITIX.Data.EF;
    using ZENRITIX.Data.Model;
    using SharpDX.Direct3D11;
    using SharpDX.Toolkit.Graphics;
    using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;
    using Milabex.IO;
    using Milabex.IO.Delphi;
    using Milabex.IO.AScan;
    using Milabex.IO.THS;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Milabex.WPF.Services;

    public class ThetaScanImportServiceV2 : BaseImportService
	{
		#region Constants

		/// <summary>
		/// Companion files are found by appending these suffixes to the full .ths path, so part.ths
		/// gives part.ths.CScan and part.ths.AScan.
		/// </summary>
		private const string ASCAN_EXTENSION = ".AScan";
		private const string CSCAN_EXTENSION = ".CScan";

		#endregion

		#region Properties

		public override string RequireModule
        {
            get
            {
                return "Thetascan";
            }
        }

		#endregion
		#region Global Data
		/// <summary>
		/// Set by Init so that the combined importer's renderer is shared; it is created in
		/// ImportFile if Init was never called.
		/// </summary>
		private MipRenderer mipRenderer;
		#endregion

		#region Constructor(s)
		public ThetaScanImportServiceV2()
        {
        }
        #endregion

        #region IImportService Members
        public override int DeviceId
        {
            get
            {
                return 302;
            }
        }

		public override string ToString()
		{
			return "ThetaScan V2 Importer";
		}

		public override string FileFilter
        {
            get
            {
                return "Silvering ThetaScan Data files (*.ths)|*.ths";
            }
        }

		public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
		{
			try
			{
				// Only *.ths files in the top folder are passed to the inherited ImportFiles; .csn
				// files reach this importer only through the combined service.
				string[] files = Directory.GetFiles(folder, "*.ths");
				ImportFiles(inspection, layout, options, customOptions, files, result);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void Init(MipRenderer mipRenderer)
		{
			this.mipRenderer = mipRenderer;
		}

        public Scan ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result)
		{
			if (mipRenderer == null)
			{
				mipRenderer = new MipRenderer();
			}

			Scan scan = null;

			var fileInfo = new FileInfo(filePath);

			using (var tc = new TagController())
			using (var sc = new ScanController())
			{
				scan = new Scan
				{
					FileId = Guid.NewGuid(),
					InspectionId = inspection.Id,
					Name = GetNameFromPath(filePath),
					SourceType = "CSCAN",
					LastWriteTime = fileInfo.LastWriteTime,
					DeviceId = 302,
					ScanDirection = 0
				};

				sc.AddScan(scan);

				WriteProgressMessage($"Importing \"{scan.Name}\"");

				tc.AddTag(scan, "Source Type", "ThetaScan (CScan)", TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Source Filename", Path.GetFileName(filePath), TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Notes", "", TagGroup.Scan, TagDataType.LongString, false);

				// The header settings come from the .ths file itself, and the image arrays come
				// from the .CScan companion, which ImportAScan opens again later.
				var thsDataFileLoader = new DelphiFileLoader<THSData>(true);
				var cscanFileLoader = new DelphiFileLoader<THSCScanData>(true);

				var thsData = thsDataFileLoader.Load(filePath);
				var thsCScanData = cscanFileLoader.Load(filePath + CSCAN_EXTENSION);

				tc.AddTag(scan, "Gain", thsData.Gain, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Delay", thsData.Delay, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "TbLength", thsData.TbLength, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Velocity", thsData.Velocity, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Resolution", thsData.ScanningResolution, TagGroup.Scan, TagDataType.Double, true);

				tc.AddTag(scan, "Gate1 Level", thsData.Gate1Level, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Gate1 Start", thsData.Gate1Start, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Gate1 Width", thsData.Gate1Length, TagGroup.Scan, TagDataType.Double, true);

				// Gate 2 settings become tags only when that gate is active, but its image layer
				// below is created either way.
				if (thsData.Gate2Active)
				{
					tc.AddTag(scan, "Gate2 Level", thsData.Gate2Level, TagGroup.Scan, TagDataType.Double, true);
					tc.AddTag(scan, "Gate2 Start", thsData.Gate2Start, TagGroup.Scan, TagDataType.Double, true);
					tc.AddTag(scan, "Gate2 Width", thsData.Gate2Length, TagGroup.Scan, TagDataType.Double, true);
					tc.AddTag(scan, "Gate2 Tracking Distance", thsData.Gate2TrackingDistance, TagGroup.Scan, TagDataType.Double, true);
				}

				tc.AddTag(scan, "Company", thsData.Company, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Client", thsData.Client, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Location", thsData.Location, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Component", thsData.Component, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Operator", thsData.Operator, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "TestDate", thsData.TestDate, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Probe", thsData.Probe, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Scanner", thsData.Scanner, TagGroup.Scan, TagDataType.String, true);

				// Here the grid size is read from the .CScan data rather than fixed, and the
				// display size and data size are set equal.
				int actualWidth = thsCScanData.CScanWidth;
				int actualHeight = thsCScanData.CScanHeight;

				scan.Width = thsCScanData.CScanWidth;
				scan.Height = thsCScanData.CScanHeight;
				scan.DataWidth = actualWidth;
				scan.DataHeight = actualHeight;

				// Builds one layer per gate. The switch maps i to a gate name and a source array,
				// and its default branch cannot be reached while i runs from 1 to 2.
				for (int i = 1; i <= 2; i++)
				{
					string gateName;
					float[,] dataArrayInput;

					switch (i)
					{
						case 1:
							gateName = "Gate 1";
							dataArrayInput = thsCScanData.DataArray_gate_1;
							break;
						case 2:
							gateName = "Gate 2";
							dataArrayInput = thsCScanData.DataArray_gate_2;
							break;
						default:
							throw new Exception();
					}

					var layer = new ScanLayer
					{
						LayerNumber = i - 1,
						GateName = gateName,
						ScanId = scan.Id,
						ScanFileId = scan.FileId,
						GateType = (int)ComponentType.TrackingImage
					};
					sc.AddScanLayer(layer);

					WriteProgressMessage($"Creating layer \"{layer.GateName}\"");

					// Row-major with a vertical flip: for a height of 200, output row 0 reads
					// source row 199, and pixel (x, y) lands at y * actualWidth + x.
					var dataArray = new float[actualWidth * actualHeight];
					for (int y = 0; y < actualHeight; y++)
					{
						for (int x = 0; x < actualWidth; x++)
						{
							var checkArrayIndex = (y * actualWidth) + x;
							dataArray[checkArrayIndex] = dataArrayInput[x, actualHeight - 1 - y];
						}
					}

					var format = PixelFormat.R32.Float;
					Texture2DBase baseTexture = Texture2D.New(mipRenderer.GraphicsDevice, actualWidth, actualHeight, format);
					baseTexture.SetData(dataArray);

					// The full-size texture is written as level 0 before any reduced level exists.
					WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, baseTexture);

					// Each level is generated from the previous one, which is disposed once the
					// next exists. Levels 1 to 3 are written, and the last texture is released
					// after the loop.
					for (int mipLevel = 0; mipLevel < 3; mipLevel++)
					{
						var resizedTexture = mipRenderer.GenerateDataMip(baseTexture, 0);
						baseTexture.Dispose();
						WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, mipLevel + 1, resizedTexture);
						baseTexture = resizedTexture;
					}

					baseTexture.Dispose();
				}

				// This call must come before UpdateScan, because it assigns scan.AScanId and that
				// value has to be saved with the scan.
				ImportAScan(scan, thsData, thsCScanData, fileInfo);

				sc.UpdateScan(scan);
				result.ImportedScans.Add(scan);
				return scan;
			}
		}

		/// <summary>
		/// Writes the A-scan header file and the data file for the scan when a .AScan companion
		/// exists. Without one, it returns before assigning AScanId, and the scan has no A-scan
		/// data.
		/// </summary>
		private void ImportAScan(Scan scan, THSData thsData, THSCScanData thsCScan, FileInfo fileInfo)
		{
			WriteProgressMessage("Importing AScan data");

			var ascanFilePath = new FileInfo(fileInfo.FullName + ASCAN_EXTENSION);
			var cscanFilePath = new FileInfo(fileInfo.FullName + CSCAN_EXTENSION);

			if (!ascanFilePath.Exists) // No AScan data
			{
				return;
			}

			var fileManagerService = ServiceManager.GetService<IFileManagerService>();

			// A new id is assigned before GetAScanPath is asked for the destination path; the data
			// file is that path with "_DATA" appended.
			var aScanId = System.Guid.NewGuid().ToString();
			scan.AScanId = aScanId;

			string aScanFile = fileManagerService.GetAScanPath(scan);

			using (var thsFileStream = fileInfo.OpenRead())
			{
				using (var sourceStream = cscanFilePath.OpenRead())
				{
					using (var sourceAScanStream = ascanFilePath.OpenRead())
					{
						using (var destinationHeaderStream = File.Open(aScanFile, FileMode.Create))
						{
							using (var destinationDataStream = File.Open(aScanFile + "_DATA", FileMode.Create))
							{
								// The header describes two dimensions: the row count of
								// AScanIndex, and half of AScanLengthForFile. For example, a
								// length of 1000 gives 500, while DisplayWindow keeps the full
								// 1000.
								var header = new AScanDataHeader
								{
									DataPointSize = 8,
									DataDimensionCount = 2,
									DataDimensionSizes = new int[] { thsCScan.AScanIndex.GetLength(0), thsCScan.AScanLengthForFile / 2 },
									DisplayWindow = thsCScan.AScanLengthForFile,
									SampleRateMHz = 50
								};

								AScanGateInfo gate;

								// Gate 1 is added only when it is active, Gate 2 is always added
								// along with its IsActive flag, and the interface gate is added
								// only when it is active.
								if (thsData.Gate1Active)
								{
									gate = new AScanGateInfo()
									{
										Name = "Gate 1",
										Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", thsData.Gate1Color.A, thsData.Gate1Color.R, thsData.Gate1Color.G, thsData.Gate1Color.B),
										IsActive = thsData.Gate1Active,
										GateStartX = thsData.Gate1Start * thsData.TbLength / 100, // Right now, ths data in ns, ascan is in pixels.  
										GateStartY = 255 - ((255 * thsData.Gate1Level) / 100),
										GateEndY = 255 - ((255 * thsData.Gate1Level) / 100),
										Type = thsData.Gate1Option == 0 ? AScanGateType.Peak : AScanGateType.Zero, // Might be out of range - we just take what is specified.
										IndexOfGateToMeasureFrom = -1,
										Velocity = ((double)thsData.Velocity) / 1000.0,
										IsTracking = false
									};

									// The end is the start plus the scaled length: a start of 20,
									// a length of 10 and a TbLength of 500 give 100 + 50 = 150.
									gate.GateEndX = gate.GateStartX + (thsData.Gate1Length * thsData.TbLength / 100);

									header.Gates.Add(gate);
								}

								// Gate 2 tracks and measures from gate index 0, which is Gate 1,
								// only when Gate 1 was added; otherwise it neither tracks nor
								// measures from another gate.
								gate = new AScanGateInfo()
								{
									Name = "Gate 2",
									Color = string.Format("#FF{1:X2}{2:X2}{3:X2}", thsData.Gate2Color.A, thsData.Gate2Color.R, thsData.Gate2Color.G, thsData.Gate2Color.B),
									IsActive = thsData.Gate2Active,
									GateStartX = thsData.Gate2Start * thsData.TbLength / 100, // Right now, ths data in ns, ascan is in pixels.  
									GateStartY = 255 - ((255 * thsData.Gate2Level) / 100),
									GateEndY = 255 - ((255 * thsData.Gate2Level) / 100),
									Type = thsData.Gate2Option == 0 ? AScanGateType.Peak : AScanGateType.Zero, // Might be out of range - we just take what is specified.
									IndexOfGateToMeasureFrom = thsData.Gate1Active ? 0 : -1,
									Velocity = ((double)thsData.Velocity) / 1000.0,
									IsTracking = thsData.Gate1Active,
									OffsetForPeak =  -thsData.Gate2TrackingDistance * thsCScan.AScanLengthForFile / 200,
								};

								gate.GateEndX = gate.GateStartX + (thsData.Gate2Length * thsData.TbLength / 100);

								header.Gates.Add(gate);

								if (thsData.IFGateActive)
								{
									// Unlike Gates 1 and 2, the interface end is scaled directly
									// from IFGateEnd rather than computed as start plus length.
									gate = new AScanGateInfo()
									{
										Name = "Interface",
										Color = "#FFFFFFFF",
										IsActive = thsData.IFGateActive,
										GateStartX = thsData.IFGateStart * thsData.TbLength / 100, // Right now, ths data in ns, ascan is in pixels.  
										GateStartY = 255 - ((255 * thsData.IFGateLevel) / 100),
										GateEndX = thsData.IFGateEnd * thsData.TbLength / 100,
										GateEndY = 255 - ((255 * thsData.IFGateLevel) / 100),
										Type = thsData.IFGateOption == 0 ? AScanGateType.Peak : AScanGateType.Zero, // Might be out of range - we just take what is specified.
										InterfaceTriggerEnabled = thsData.IFaceTriggerActive,
										IndexOfGateToMeasureFrom = -1,
										Velocity = ((double)thsData.Velocity) / 1000.0
									};

									header.Gates.Add(gate);
								}
								// The header goes to its own file. The data file then receives the
								// whole .CScan file first, followed by the .AScan file copied with
								// progress reporting.
								AScanDataHeader.Write(header, destinationHeaderStream);

								sourceStream.CopyTo(destinationDataStream);
								CopyWithProgress(sourceAScanStream, destinationDataStream);
								return;
							}
						}
					}
				}
			}
		}
	}
	#endregion
}
