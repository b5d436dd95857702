/*
 * Imports SIMS tank (.tkf) files into a layout and builds the default views for them. ImportFiles
 * runs each path through SimsTankImporter and fills gaps in the plate grid. It lays out annular
 * plates before rectangular ones, then creates the tank, plates, tracks and segments in that
 * order. The plate-to-group map from plate creation is passed on to track and segment creation.
 * CreateDefaultViews adds three views (Top, Bottom, Top & Bottom) and, for every scan group, one
 * view layer per view with its own SIMS MFL gate. The overridden properties turn off auto-tiling,
 * manual tiling, folders and custom origins for this importer.
 */
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using MilaBex.FileFormats.FMTank;
using System.Collections.Generic;

namespace ZENRITIX.Floormap.Services.Importers
{
	public class SimsTankImportService : BaseImportService
    {
        #region Public Properties
		public override string RequireModule
        {
            get { return "Floormap"; }
        }

		public override bool DisableAutoTile
        {
            get { return true; }
        }
        
      	public override int DeviceId
      	{
      		get { return 9997; }
      	}

        public override bool AllowManualTiling
        {
            get { return false; }
        }

        public override bool AllowFolders
        {
            get { return false; }
        }

        public override bool AllowCustomOrigin
        {
            get { return false; }
        }
        #endregion Public Properties

        #region Public Methods
  		public override string ToString()
		{
			return "Milabex: SIMS Tank (*.tkf)";
		}
		
		public override string FileFilter
		{
			get { return "SIMS Tank files (*.tkf)|*.tkf"; }
		}

		public override string DeviceDescription
		{
			get { return "Milabex Inspection Mapping Software (SIMS)"; }
		}
		
		public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
		{
            foreach (string importPath in filePaths)
            {
                WriteProgressMessage(string.Format("Importing tank '{0}", importPath));
                WriteProgressMessage("!!");

				// A new importer is created for each path, and its ImportedScans are appended to
				// the shared result once that file's segments exist.
				SimsTankImporter importer = new SimsTankImporter();

				Tank fmtank = importer.Import(layout, importPath);

				// Inserts empty plates where there should be plates based on an analysis of the surrounding plates
				FloormapCommon.GenerateMissingPlates(fmtank);

				// First process Annulars, they are required by rectangular plates
				WriteProgressMessage("Processing Annulars");
				WriteProgressMessage("!!");

				AnnularPlateLayoutProcessor.Process(fmtank);

				// Put the plates in their origin.  Must be done before rectangular plates start adding circumferential
				// offset
				WriteProgressMessage("Processing Plates");
				WriteProgressMessage("!!");
				RectangularPlateLayoutProcessor.Process(fmtank);

				WriteProgressMessage("Creating tank");
				WriteProgressMessage("!!");
				// The tank is created in the layout only after both layout processors have
				// adjusted fmtank, so it is built from the processed plate positions.
				FloormapCommon.CreateTank(layout, fmtank);

				WriteProgressMessage("Creating plates");
				WriteProgressMessage("!!");
				// CreateTracks and CreateSegments both take the plate-to-group map returned here,
				// so plate creation has to come before them.
				Dictionary<Plate, Group> platesGroupMap = FloormapCommon.CreatePlates(layout, fmtank);

				WriteProgressMessage("Creating tracks");
				WriteProgressMessage("!!");
				FloormapCommon.CreateTracks(layout, fmtank, platesGroupMap);

				WriteProgressMessage("Creating segments");
				WriteProgressMessage("!!");
				FloormapCommon.CreateSegments(inspection, layout, fmtank, platesGroupMap, result, true);

				// The same result object is used for every path, so scans from all imported files
				// accumulate in one list.
				result.ImportedScans.AddRange(importer.ImportedScans);
            }
        }

		/// <summary>
		/// Passes straight to the base implementation without any SIMS-specific handling.
		/// </summary>
		public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
		{
			base.ImportFolder(inspection, layout, options, customOptions, folder, result);
		}

        /// <summary>
        /// Builds the three default views and one layer per view for each scan group. Every view
        /// and layer uses Maximum blending, mm/in units and percentage-loss measurements.
        /// </summary>
        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            List<View> views = new List<View>();

            // A single controller adds every view and layer and is disposed once all of them have
            // been added.
            using (LayoutController controller = new LayoutController())
            {
                // Create top view
	            View topView = new View()
	            {
	                Name = "Top",
	                LayoutId = layout.Id,
	                CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
	                MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in
	            };

	            // The view is added before the scan-group loop reads topView.Id for its layers,
	            // and the same holds for the other two views.
	            controller.AddView(topView);
	            views.Add(topView);

                // Create bottom view
                View bottomView = new View()
                {
                    Name = "Bottom",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in
                };

                controller.AddView(bottomView);
                views.Add(bottomView);


                // Create top & bottom view
                View combinedView = new View()
                {
                    Name = "Top & Bottom",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.mm_in
                };

                controller.AddView(combinedView);
                views.Add(combinedView);

                // With an empty scanGroups list, the three views are still created and returned,
                // but without layers. With two scan groups, six layers are added, three per group.
                foreach (ScanGroup scanGroup in scanGroups) 
                {
                    // Add view layer
                    ViewLayer viewLayer = new ViewLayer()
                    {
                        GateName = "SIMS MFL - Top",
                        MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss,
                        ScanGroupId = scanGroup.Id,
                        ViewId = topView.Id
                    };

                    controller.AddViewLayer(viewLayer);


                    // Add view layer
                    ViewLayer bottomViewLayer = new ViewLayer()
                    {
                        GateName = "SIMS MFL - Bottom",
                        MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss,
                        ScanGroupId = scanGroup.Id,
                        ViewId = bottomView.Id
                    };

                    controller.AddViewLayer(bottomViewLayer);


                    // Add view layer
                    ViewLayer combinedViewLayer = new ViewLayer()
                    {
                        GateName = "SIMS MFL - TopBottom",
                        MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss,
                        ScanGroupId = scanGroup.Id,
                        ViewId = combinedView.Id
                    };

                    controller.AddViewLayer(combinedViewLayer);
                }
            }

            return views;
        }
        #endregion Public Methods


  	}
}
