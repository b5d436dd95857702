/*
 * Imports Floormap 3D inspection files into a layout and gives the import framework this device's
 * settings. ImportFiles handles each file in turn. It reads the tank, fills in missing plates and
 * positions annular and rectangular plates. It then creates the tank, plates, tracks and segments
 * through FloormapCommon and adds the imported scans to the result. The plate-to-group map from
 * plate creation feeds the later steps. CreateDefaultViews adds six maximum-blend views, with one
 * layer per view for each scan group. The other overrides turn off auto tiling, manual tiling,
 * folders and custom origins.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Floormap.Services.Importers;
using Milabex.WPF.Services;
using MilaBex.FileFormats.FMTank;
using System;
using System.Collections.Generic;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.ImportExport;
using ZENRITIX.CoreModules.Services.Importers;

namespace ZENRITIX.Floormap.Services.Importers
{
    public class Floormap3DImportService : BaseImportService
    {
        private const int SEGMENT_DATA_WIDTH = 64;

        private MipRenderer mipRenderer;
        private ZipWriter zipWriter;
        private string dataFolderPath;

        public override string RequireModule
        {
            get
            {
                return "Floormap";
            }
        }

        public Floormap3DImportService()
        {
            mipRenderer = new MipRenderer();
            // ZipWriter is built on the renderer's graphics device, so the renderer has to be
            // created first.
            zipWriter = new ZipWriter(mipRenderer.GraphicsDevice);
        }

        public override bool DisableAutoTile
        {
            get
            {
                return true;
            }
        }
        public override int DeviceId { get { return (int)Milabex.Core.DeviceType.FM3D; } }



        public override bool AllowManualTiling { get { return false; } }
        public override bool AllowFolders { get { return false; } }
        public override bool AllowCustomOrigin { get { return false; } }

        public override string ToString()
        {
            return "Milabex: Floormap 3D/3Di (*.fm3insp)";
        }

        /// <summary>
        /// Text before the bar is the label shown in a file dialog and the part after it is the
        /// match pattern, as file-dialog filter strings require.
        /// </summary>
        public override string FileFilter
        {
            get
            {
                return "Milabex FM3D Inspection files (*.fm3insp)|*.fm3insp";
            }
        }

        public override string DeviceDescription
        {
            get
            {
                return "MFL tank bottom inspection scanner";
            }
        }

        public object EllipseShape { get; private set; }

        /// <summary>
        /// Names the layout from the tank's short date, customer and tank ID joined by spaces;
        /// customer "C" and tank ID "7" give the date string followed by " C 7".
        /// </summary>
        private Layout CreateTankLayout(Inspection inspection, Tank tank)
        {
            return new Layout { InspectionId = inspection.Id, Name = String.Format("{0} {1} {2}", tank.Date.ToShortDateString(), tank.Customer, tank.TankID) };
        }

        #region Public Methods

        public override void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folder, ImportResult result)
        {
            // Sets the inspection's scans folder before the base class runs the folder import.
            this.dataFolderPath = ServiceManager.GetService<IFileManagerService>().GetScansPath(inspection.Id);
            base.ImportFolder(inspection, layout, options, customOptions, folder, result);
        }

        public override void ImportFiles(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result)
        {
            // Sets the inspection's scans folder before any file is processed, as ImportFolder
            // does.
            this.dataFolderPath = ServiceManager.GetService<IFileManagerService>().GetScansPath(inspection.Id);
            using (LayoutController controller = new LayoutController())
            {
                foreach (string filePath in filePaths)                
                {
                    WriteProgressMessage(string.Format("Importing tank '{0}'", filePath));
                    WriteProgressMessage("!!");
                    FM3DTankImporter tankImporter = new FM3DTankImporter();
                    Tank tank = tankImporter.Import(result.Layout, filePath);
                    // Runs before the layout processors, which read tank.Plates, so any plates it
                    // adds there are positioned too.
                    FloormapCommon.GenerateMissingPlates(tank);
                    AnnularPlateLayoutProcessor.Process(tank);
                    RectangularPlateLayoutProcessor.Process(tank);

                    // The tank is created before its plates. CreatePlates returns the
                    // Plate-to-Group map that CreateTracks and CreateSegments both take, so these
                    // three steps must stay in this order.
                    FloormapCommon.CreateTank(layout, tank);
                    WriteProgressMessage("Creating plates");
                    WriteProgressMessage("!!");
                    Dictionary<Plate, Group> groupDataList = FloormapCommon.CreatePlates(layout, tank);
                    WriteProgressMessage("Creating tracks");
                    WriteProgressMessage("!!");
                    FloormapCommon.CreateTracks(layout, tank, groupDataList);
                    WriteProgressMessage("Creating segments");
                    WriteProgressMessage("!!");
                    FloormapCommon.CreateSegments(inspection, layout, tank, groupDataList, result, false);
                    // Scans are added only after every creation step for this file has succeeded;
                    // an exception earlier skips this and all remaining files.
                    result.ImportedScans.AddRange(tankImporter.ImportedScans);
                }
            }
            WriteProgressMessage("Importing completed");
            WriteProgressMessage("!!");
        }

        /// <summary>
        /// Adds six views, all using the Maximum blend mode. Top, Bottom and Top &amp; Bottom are
        /// measured in percent loss; Stars, MFL and MFLi use u units. For every scan group, each
        /// view gets one layer whose gate name and measurement type match it, so n groups produce
        /// 6n layers and no groups leave the views empty.
        /// </summary>
        public override List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups)
        {
            List<View> views = new List<View>();
            using (LayoutController controller = new LayoutController())
            {
                View topView = new View() { Name = "Top", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.percent_loss };
                controller.AddView(topView);
                views.Add(topView);

                View bottomView = new View() { Name = "Bottom", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.percent_loss };
                controller.AddView(bottomView);
                views.Add(bottomView);

                View topBottomView = new View() { Name = "Top & Bottom", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.percent_loss };
                controller.AddView(topBottomView);
                views.Add(topBottomView);

                View starsView = new View() { Name = "Stars", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.u };
                controller.AddView(starsView);
                views.Add(starsView);

                View mflView = new View() { Name = "MFL", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.u };
                controller.AddView(mflView);
                views.Add(mflView);

                View mflI20View = new View() { Name = "MFLi", LayoutId = layout.Id, CompositionMode = (int)ZENRITIX.CoreModules.Graphics.BlendMode.Maximum, MeasurementTypeUnits = (int)ZENRITIX.Data.MeasurementDataTypeUnits.u };
                controller.AddView(mflI20View);
                views.Add(mflI20View);

                foreach (ScanGroup scanGroup in scanGroups)
                {
                    // Each layer reads its view's Id after AddView has run for that view.
                    ViewLayer topViewLayer = new ViewLayer { GateName = "TOP", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss, ScanGroupId = scanGroup.Id, ViewId = topView.Id };
                    controller.AddViewLayer(topViewLayer);

                    ViewLayer bottomViewLayer = new ViewLayer { GateName = "BOTTOM", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss, ScanGroupId = scanGroup.Id, ViewId = bottomView.Id };
                    controller.AddViewLayer(bottomViewLayer);

                    ViewLayer topBottomViewLayer = new ViewLayer { GateName = "TOPBOTTOM", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Percentage_Loss, ScanGroupId = scanGroup.Id, ViewId = topBottomView.Id };
                    controller.AddViewLayer(topBottomViewLayer);

                    ViewLayer starsViewLayer = new ViewLayer { GateName = "Stars", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.STARS, ScanGroupId = scanGroup.Id, ViewId = starsView.Id };
                    controller.AddViewLayer(starsViewLayer);

                    ViewLayer mflViewLayer = new ViewLayer { GateName = "MFL", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.MFL, ScanGroupId = scanGroup.Id, ViewId = mflView.Id };
                    controller.AddViewLayer(mflViewLayer);

                    ViewLayer mfliViewLayer = new ViewLayer { GateName = "MFLi", MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.MFLi, ScanGroupId = scanGroup.Id, ViewId = mflI20View.Id };
                    controller.AddViewLayer(mfliViewLayer);
                }
            }

            // The list holds the views in creation order: Top, Bottom, Top & Bottom, Stars, MFL,
            // MFLi.
            return views;
        }

        #endregion
    }
}
