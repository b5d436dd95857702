/*
 * Imports a first-generation .cxp ThetaScan file as one scan with a single image layer. ImportFile
 * creates and stores the scan, copies the file's header settings and report fields into tags, and
 * then copies the C-scan grid into a float texture. The texture is written as level 0, followed by
 * three reduced levels produced by the MipRenderer, which is either shared through Init or created
 * on first use. Every .cxp is treated as a fixed 751 by 376 grid.
 */
namespace ZENRITIX.ThetaScan.Services.Importers
{
    using ZENRITIX.CoreModules.Services;
    using ZENRITIX.Data.Controllers;
    using ZENRITIX.Data.EF;
    using ZENRITIX.Data.Model;
    using Milabex.IO;
    using Milabex.IO.CXP;
    using Milabex.IO.Delphi;
    using System;
    using System.IO;
    using SharpDX.Toolkit.Graphics;
    using ZENRITIX.CoreModules.Services.Importers;
    using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
    using SharpDX.Toolkit;
    using SharpDX.Direct3D11;
    using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;
#pragma warning disable RECS0165
	public class ThetaScanImportService  : BaseImportService
    {
	    /// <summary>
	    /// The grid size is fixed for every .cxp file, and the loops below index CScanData up to
	    /// these bounds.
	    /// </summary>
	    private const int SCAN_WIDTH = 751;
	    private const int SCAN_HEIGHT = 376;


		public override string RequireModule
        {
            get
            {
                return "Thetascan";
            }
        }

        #region Global Data
		private MipRenderer mipRenderer;
		/// <summary>
		/// One loader instance is reused for every file that this importer reads.
		/// </summary>
		private DelphiFileLoader<CXPData> cxpLoader = new DelphiFileLoader<CXPData>(false);
        #endregion

        #region Constructor(s)
        public ThetaScanImportService()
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
			return "ThetaScan Importer";
		}

        public override string FileFilter
        {
            get
            {
                return "Silvering ThetaScan Data files (*.cxp)|*.cxp";
            }
        }

		public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
		{
			try
			{
				// Only *.cxp files in the top folder are passed to the inherited ImportFiles.
				string[] files = Directory.GetFiles(folder, "*.cxp");
				ImportFiles(inspection, layout, options, customOptions, files, result);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Stores the renderer that the combined importer owns, so its lifetime is managed by the
		/// caller.
		/// </summary>
		public void Init(MipRenderer mipRenderer)
		{
			this.mipRenderer = mipRenderer;
		}

        public Scan ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result)
		{
			// Used when ImportFile is called without a prior Init; the renderer created here is
			// kept for later calls.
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
					DeviceId = 302
				};
				// The scan is stored before the tags and the layer are created, and the layer
				// reads scan.Id after this call.
				sc.AddScan(scan);

				WriteProgressMessage($"Importing \"{scan.Name}\"");

				// The scan joins the result at this point, before the file is even loaded, so a
				// later failure still leaves it listed.
				result.ImportedScans.Add(scan);

				tc.AddTag(scan, "Source Type", "Theta Scan", TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Source Filename", Path.GetFileName(filePath), TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Notes", "", TagGroup.Scan, TagDataType.LongString, false);

				// The .cxp is read only after the identifying tags are added; the tags below copy
				// its header values without conversion.
				var cxp = cxpLoader.Load(filePath);

				tc.AddTag(scan, "Gain", cxp.Gain, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Delay", cxp.Delay, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "TbLength", cxp.TbLength, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Velocity", cxp.Velocity, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Gate Level", cxp.GateLevel, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Gate Start", cxp.GateStart, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Gate End", cxp.GateEnd, TagGroup.Scan, TagDataType.Double, true);
				tc.AddTag(scan, "Resolution", cxp.Resolution, TagGroup.Scan, TagDataType.Double, true);

				tc.AddTag(scan, "Company", cxp.Company, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Client", cxp.Client, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Location", cxp.Location, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Component", cxp.Component, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Operator", cxp.Operator, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "TestDate", cxp.TestDate, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Probe", cxp.Probe, TagGroup.Scan, TagDataType.String, true);
				tc.AddTag(scan, "Scanner", cxp.Scanner, TagGroup.Scan, TagDataType.String, true);

				scan.Width = SCAN_WIDTH;
				scan.Height = SCAN_HEIGHT;
				scan.ScanDirection = 0;
				scan.DataWidth = SCAN_WIDTH;
				scan.DataHeight = SCAN_HEIGHT;

				// Only one layer is created for this format, with layer number 1.
				var layer = new ScanLayer
				{
					LayerNumber = 1,
					GateName = "Gate 1",
					ScanId = scan.Id,
					ScanFileId = scan.FileId,
					GateType = (int)ComponentType.TrackingImage
				};
				sc.AddScanLayer(layer);

				WriteProgressMessage($"Creating layer \"{layer.GateName}\"");

				// Row-major layout: pixel (x, y) sits at y * 751 + x, so (10, 2) maps to 1512.
				var dataArray = new float[(SCAN_WIDTH * SCAN_HEIGHT)];
				for (int y = 0; y < SCAN_HEIGHT; y++)
				{
					for (int x = 0; x < SCAN_WIDTH; x++)
					{
						var checkArrayIndex = (y * SCAN_WIDTH) + x;
						// The rows are flipped vertically, since 375 is the last row index: output
						// row 0 reads source row 375, and output row 375 reads source row 0.
						dataArray[checkArrayIndex] = cxp.CScanData[x, 375 - y];
					}
				}

				// A single-channel 32-bit float texture holds the raw values for level 0.
				Texture2DBase baseTexture = Texture2D.New(mipRenderer.GraphicsDevice, SCAN_WIDTH, SCAN_HEIGHT, PixelFormat.R32.Float);
				baseTexture.SetData(dataArray);

				WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, 0, baseTexture);

				// Each pass builds the next level from the previous texture, disposes the previous
				// one, and writes the new one as level mipLevel + 1, giving levels 1 to 3.
				for (int mipLevel = 0; mipLevel < 3; mipLevel++)
				{
					var resizedTexture = mipRenderer.GenerateDataMip(baseTexture, 0);
					baseTexture.Dispose();
					WriteRenderTargetToFile(mipRenderer.GraphicsDevice, scan, layer, mipLevel + 1, resizedTexture);
					baseTexture = resizedTexture;
				}

				// Releases the last generated level, which the loop left undisposed.
				baseTexture.Dispose();
			}

			return scan;
		}
        #endregion
    }
#pragma warning restore RECS0165
}
