/*
 * Routes ThetaScan files to one of two importers by extension: .cxp goes to the first-generation
 * importer, while .ths and .csn go to the V2 importer. ImportFiles creates one MipRenderer, hands
 * it to both importers through Init, imports each file in sorted order, and records a layout entry
 * for every scan that succeeds. A file that fails is reported in the progress log and skipped, so
 * the rest of the batch still imports. CreateDefaultViews adds two fixed views to the layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;

namespace ZENRITIX.ThetaScan.Services.Importers
{
	public class CombinedThetaScanImportService : BaseImportService
	{
		private Layout targetLayout;
		/// <summary>
		/// Shared by both importers for the length of one ImportFiles call and disposed at its end.
		/// </summary>
		private MipRenderer mipRenderer;

		private ThetaScanImportService thetaScanImporter;
		private ThetaScanImportServiceV2 thetaScanImporterV2;

		public override string RequireModule
		{
			get
			{
				return "Thetascan";
			}
		}

		public override string ToString()
		{
			return "Milabex: ThetaScan (*.cxp;*.ths;*.csn)";
		}

		public override int DeviceId
		{
			get
			{
				return 302;
			}
		}

		public override string FileFilter
		{
			get
			{
				return "Milabex ThetaScan Data files (*.cxp;*.ths;*.csn)|*.cxp;*.ths;*.csn";
			}
		}

		public override string DeviceDescription
		{
			get
			{
				return "Manual dry coupled ultrasonic C-scan imaging system";
			}
		}

		public CombinedThetaScanImportService()
		{
			thetaScanImporter = new ThetaScanImportService();
			thetaScanImporterV2 = new ThetaScanImportServiceV2();
		}

		public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
		{
			// The extension test is lower-cased, so "SCAN.CXP" and "scan.cxp" are both picked up;
			// other files in the folder are ignored.
			var files = Directory.EnumerateFiles(folder).Where(p => p.ToLower().EndsWith(".cxp") || p.ToLower().EndsWith(".ths") || p.ToLower().EndsWith(".csn")).ToArray();
			ImportFiles(inspection, layout, options, customOptions, files, result);
		}

		public Scan ImportFile(Inspection inspection, string filePath, ImportOptions layoutOptions, ICustomImportOptions customOptions, ImportResult result)
		{
			var fileInfo = new FileInfo(filePath);
			// Dispatch is case-insensitive. Any other extension throws, and ImportFiles catches
			// that and logs it as a per-file error.
			switch (fileInfo.Extension.ToLower())
			{
				case ".cxp":
					return thetaScanImporter.ImportFile(inspection, filePath, layoutOptions, customOptions, result);
				case ".ths":
				case ".csn":
					return thetaScanImporterV2.ImportFile(inspection, filePath, layoutOptions, customOptions, result);
				default:
					throw new Exception();
			}
		}

		public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions importOptions, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
		{
			try
			{
				// Init must run before any ImportFile call, so that each importer renders its mip
				// levels with this device rather than creating its own renderer.
				mipRenderer = new MipRenderer();

				thetaScanImporter.Init(mipRenderer);
				thetaScanImporterV2.Init(mipRenderer);
				
				targetLayout = layout;

				var newScans = new List<Scan>();
				// The order comes from GetSortedFiles and importOptions, and it sets the order of
				// scans and layout entries.
				var sortedFiles = GetSortedFiles(filePaths, importOptions);

				using (var layoutController = new LayoutController())
				{

					foreach (var file in sortedFiles)
					{
						try
						{


							var scan = ImportFile(inspection, file.FullName, importOptions, customOptions, result);
							ScanLayoutInfo scanInfo = null;

							newScans.Add(scan);

							// Both importers set Width equal to DataWidth and Height equal to
							// DataHeight, so scale and size get the same values here.
							scanInfo = new ScanLayoutInfo()
							{
								ScanId = scan.Id,
								FileId = scan.FileId,
								LayoutId = layout.Id,
								Rotation = 0,
								ScaleX = scan.Width,
								ScaleY = scan.Height,
								SizeX = scan.DataWidth,
								SizeY = scan.DataHeight,
								SourceType = scan.SourceType,
								Direction = scan.ScanDirection,
								ScanLastWriteTime = file.LastWriteTime
							};
							result.LayoutItems.Add(scanInfo);
							layoutController.AddScanLayoutInfo(scanInfo);
							scanInfo.Scan = scan;
							scanInfo.ScanId = scan.Id;
								
						}
						catch (Exception ex)
						{
							// A failure ends only this file: the error, a blank line and "!!" are
							// written, and the loop continues with the next file.
							WriteProgressMessage(ex.Message, ProgressMessageType.Error);
							WriteProgressMessage("");
							WriteProgressMessage("!!");
						}
					}

				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (mipRenderer != null)
				{
					mipRenderer.Dispose();
					mipRenderer = null;
				}
			}
		}

		public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
		{
			var ret = new List<View>();
			using (var layoutController = new LayoutController())
			{
				// Both default views use blend mode Minimum and measurement units mm_in, and they
				// differ only by name. Each view is stored through the controller before it is
				// returned.
				var theView = new View
				{
					Name = "Gate 1",
					LayoutId = layout.Id,
					CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
					MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in
				};

				layoutController.AddView(theView);
				ret.Add(theView);

				var theView2 = new View
				{
					Name = "Echo to Echo",
					LayoutId = layout.Id,
					CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Minimum,
					MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in
				};

				layoutController.AddView(theView2);
				ret.Add(theView2);
			}
			return ret;
		}
	}
}
