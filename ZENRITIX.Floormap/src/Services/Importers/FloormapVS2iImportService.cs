using System.Collections.Generic;
using System.Linq;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Importers;

using MilaBex.FileFormats.FMTank;
using ZENRITIX.Data.Controllers;

using MilaBex;


using ZENRITIX.Data.EF;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;

namespace ZENRITIX.Floormap.Services.Importers
{
    /// <summary>
    /// Floormap import services for floormap files in the new vertical scanner VS2i format.
    /// Modified from the original due to the different formats for annular ring.
    /// </summary>
    public class FloormapVS2iImportService : BaseImportService
    {
        // Add an additional rectangular plate to the data when different row numbers are missing, for example rows 1 and 3 exist but there is no row 2
        const float MISSING_PLATE_SIZE = 1000f;
        private const string DEFAULT_PLATE_FILL_COLOR = "#FF323232";
        private const string DEFAULT_PLATE_STROKE_COLOR = "#FFD3D3D3";
        private const string MISSING_PLATE_COLOR = "#FF808080";

        public override string RequireModule
        {
            get { return "Floormap"; }
        }

        public override bool DisableAutoTile
        {
            get
            {
                return true;
            }
        }

        public override int DeviceId
        {
            get { return 3; }
        }


        /// <summary>
        /// When false, operator cannot select 'manual' tiling (arrange by row).
        /// </summary>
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
            get
            {
                return false;
            }
        }

        #region Methods
        public override string ToString()
        {
            return "Milabex: Floormap VS2i (*.ivs)";
        }



        public override string FileFilter
        {
            get { return "Milabex VS2i Inspection files (*.ivs)|*.ivs"; }
        }

        public override string DeviceDescription
        {
            get { return "MFL tank bottom inspection scanner"; }
        }



        public override void ImportFiles(ZENRITIX.Data.EF.Inspection inspection, ZENRITIX.Data.EF.Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            // 2, Open our special file.
            var output = new List<ZENRITIX.Data.EF.Scan>();


            foreach (var filePath in filePaths)
            {
                WriteProgressMessage(string.Format("Importing tank '{0}", filePath));
                WriteProgressMessage("!!");

                var importer = new FMVS2iTankImporter();
                var tank = importer.Import(result.Layout, filePath);


                // Generate FloormapVS2i required 'missing' plates where needed (where there are rows with missing plates.)
                FloormapCommon.GenerateMissingPlates(tank);

                // Apply adjustments for plates so they all appear correctly.
                AnnularPlateLayoutProcessor.Process(tank);
                RectangularPlateLayoutProcessor.Process(tank);

                // Create the tank.
                FloormapCommon.CreateTank(layout, tank);

                WriteProgressMessage("Creating plates");
                WriteProgressMessage("!!"); 
                // Create the plates.  This also returns a dictionary used to associated the imported scans to the correct plate.
                var plateGroups = FloormapCommon.CreatePlates(layout, tank);

                // Create tracks
                WriteProgressMessage("Creating tracks");
                WriteProgressMessage("!!"); 
                FloormapCommon.CreateTracks(layout, tank, plateGroups);

                // Create segments
                WriteProgressMessage("Creating segments");
                WriteProgressMessage("!!");
                FloormapCommon.CreateSegments(inspection, layout, tank, plateGroups, result, false);

                

                result.ImportedScans.AddRange(importer.ImportedScans);
            }

            WriteProgressMessage("Import completed");
            WriteProgressMessage("!!");



        }



        public override void ImportFolder(ZENRITIX.Data.EF.Inspection inspection, ZENRITIX.Data.EF.Layout layout, ZENRITIX.CoreModules.Services.ImportOptions options, ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards.ICustomImportOptions customOptions, string folder, ZENRITIX.CoreModules.Services.ImportResult result)
        {
            base.ImportFolder(inspection, layout, options, customOptions, folder, result);
        }

        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            var result = new List<ZENRITIX.Data.EF.View>();

            using (var cLayout = new LayoutController())
            {
                var view = new View()
                {
                    Name = "MFL",
                    LayoutId = layout.Id,
                    CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum,
                    MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.u,
                };

                cLayout.AddView(view);
                result.Add(view);

                foreach (var sGroup in scanGroups)
                {
                    var viewLayer = new ViewLayer()
                    {
                        GateName = "FloormapVS2i MFL",
                        MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.MFL,
                        ScanGroupId = sGroup.Id,
                        ViewId = view.Id
                    };
                    cLayout.AddViewLayer(viewLayer);
                }

            }

            return result;
        }
        #endregion
    }
}
