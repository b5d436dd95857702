/*
 * Writes one inspection and everything reachable from it into a package file at a given path.
 * Export resets and shows the wait window, removes any existing file, and runs ExportAsync on a
 * worker thread, then writes completion lines and enables closing. ExportAsync writes the
 * inspection part, then scans, layouts, and documents with folders. Each helper lists entities
 * through a data controller, serializes each one as a part named by its type and Id, and links it
 * from its parent part, so the links form a tree rooted at the inspection. The helpers share three
 * fields: the wait window service, the inspection, and exportInfo, whose DataSize grows with each
 * file added.
 */
using System.IO;
using System.Threading.Tasks;
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.IO.Packaging;

namespace ZENRITIX.CoreModules.Services.Exporters
{
    public class InspectionExporter
    {
        /// <summary>
        /// Set by Export and read by every helper for progress lines, so ExportAsync depends on
        /// Export having run first.
        /// </summary>
        private IWindowManagerService windowManagerService;
        /// <summary>
        /// Holds the inspection passed to Export; ExportScanData reads the inspection Id from this
        /// field rather than from a parameter.
        /// </summary>
        private Inspection inspection;

        
        /// <summary>
        /// Control returns to the caller at the await while the package is written on a thread-pool
        /// thread; only the wait window shows when the export ends.
        /// </summary>
        public async void Export(Inspection inspection, string path, bool includeAScans)
        {
            this.inspection = inspection;
            // The package is opened with FileMode.CreateNew, which fails on an existing file, so
            // any earlier file at the path is removed first.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                    // a file that cannot be replaced is reported by the export below
                }
            }

            // The wait window is cleared and shown before the work starts because every helper
            // writes its progress lines to it.
            windowManagerService = ServiceManager.GetService<IWindowManagerService>();
            windowManagerService.ClearWaitOutput();
            windowManagerService.ShowWaitMessage(TranslationManager.Instance.Translate("Export_Inspection"), false, true, true);
            windowManagerService.WaitOutputWriteln(string.Format("Export started at '{0}'", DateTime.Now.ToString()), false);
            // Task.Run keeps the serialization off the calling thread; ExportAsync catches its own
            // exceptions, so the completion lines below appear even after a failed export.
            await Task.Run(() =>
            {
                ExportAsync(inspection, path, includeAScans);
            });
            windowManagerService.WaitOutputWriteln("", false);
            windowManagerService.WaitOutputWriteln(string.Format("Export completed at '{0}'", DateTime.Now.ToString()), false);
            windowManagerService.WaitOutputWriteln("Press 'Close' to continue", false);
            // Closing the wait window is enabled only here, after the worker has finished.
            windowManagerService.WaitMessageEnableClose(true);
        }

        ///
        /// Serialize, compress and save export file
        ///
        public void ExportAsync(Inspection inspection, string path, bool includeAScans)
        {
            try
            {
                // Part order is the inspection, its scans, its layouts, its documents and folders,
                // then export.xml last, so the DataSize written there counts every file added
                // before it.
                using (ZENRITIXPackage package = new ZENRITIXPackage(path, System.IO.FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    // The inspection part is the root that every top-level scan, layout, document
                    // and folder link hangs from.
                    PackagePart inspectionPart = package.SerializeToPartXML<Inspection>(inspection, "/inspection.xml");

                    ExportScans(package, inspection, inspectionPart, includeAScans);
                    ExportLayouts(package, inspection, inspectionPart);
                    ExportDocuments(package, inspection, inspectionPart);
                    package.SerializeToPartXML<ExportInfo>(exportInfo, "/export.xml");
                }
            }
            catch (Exception e)
            {
                // An exception from any helper stops the export here; only its message is shown,
                // and nothing is rethrown to Export.
                windowManagerService.WaitOutputWriteln(string.Format("An exception occurred during export '{0}'", e.Message), false);
            }
        }

        /// <summary>
        /// ExportDocumentData, ExportAttachmentData and ExportScanData add each source file's
        /// length to DataSize before adding that file. The object is created once for each exporter
        /// instance, so its totals keep adding up across Export calls on the same instance.
        /// </summary>
        ExportInfo exportInfo = new ExportInfo();

        /// <summary>
        /// Handles the inspection's own documents and then its top-level folders; the overload
        /// taking a parent Id and ObjectType handles documents that belong to other entities.
        /// </summary>
        private void ExportDocuments(ZENRITIXPackage package, Inspection inspection, PackagePart inspectionPart)
        {
            // export documents and document folders
            using (var documentController = new DocumentController())
            {
                foreach (ManagedDocument document in documentController.ListDocumentsForInspection(inspection))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting document '{0}'", document.Name), false);
                    PackagePart documentPart = package.SerializeToPartXML<ManagedDocument>(document, string.Format("/document_{0}.xml", document.Id));
                    package.CreateLink(inspectionPart, documentPart, "document");
                    // The document's file data is added as its own part and linked from the
                    // document's metadata part.
                    ExportDocumentData(package, document, documentPart);
                }
                // Only folders listed for the inspection are passed here; their subfolders are
                // reached through ExportFolder's recursion.
                foreach (DocumentFolder folder in documentController.ListFolders(inspection))
                {
                    ExportFolder(package, folder, inspectionPart);
                }
            }
        }

        /// <summary>
        /// Recurses depth first: a folder's documents are written before its subfolders, and each
        /// subfolder part is linked from its parent folder's part rather than from the inspection.
        /// Each level opens its own DocumentController and keeps it open while its subfolders run.
        /// </summary>
        private void ExportFolder(ZENRITIXPackage package, DocumentFolder folder, PackagePart parentPart)
        {
            PackagePart folderPart = package.SerializeToPartXML<DocumentFolder>(folder, string.Format("/documentfolder_{0}.xml", folder.Id));
            package.CreateLink(parentPart, folderPart, "documentfolder");
            using (var documentController = new DocumentController())
            {
                foreach (ManagedDocument document in documentController.ListDocumentsForFolder(folder))
                {
                    PackagePart documentPart = package.SerializeToPartXML<ManagedDocument>(document, string.Format("/document_{0}.xml", document.Id));
                    package.CreateLink(folderPart, documentPart, "document");
                    ExportDocumentData(package, document, documentPart);
                }
                foreach (DocumentFolder subFolder in documentController.ListFolders(folder))
                {
                    ExportFolder(package, subFolder, folderPart);
                }
            }
        }

        /// <summary>
        /// Adds the stored file's length to DataSize before adding the file. A missing file makes
        /// FileInfo.Length throw FileNotFoundException, which ends the whole export in
        /// ExportAsync's catch.
        /// </summary>
        private void ExportDocumentData(ZENRITIXPackage package, ManagedDocument document, PackagePart parentPart)
        {
            string path = ServiceManager.GetService<IFileManagerService>().GetDocumentPath(document);
            FileInfo info = new FileInfo(path);

            exportInfo.DataSize += info.Length;
            PackagePart documentData = package.AddDocumentData(path, string.Format("/documentdata_{0}.xml", document.Id));
            package.CreateLink(parentPart, documentData, "documentdata");
        }

        /// <summary>
        /// Each layout part is linked from the inspection and then gets, in order, groups, scan
        /// layout infos, shapes, plates, tracks, scan groups, views, and finally the layout's own
        /// linked data.
        /// </summary>
        private void ExportLayouts(ZENRITIXPackage package, Inspection inspection, PackagePart inspectionPart)
        {
            // export layouts
            using (var layoutController = new LayoutController())
            {
                foreach (Layout layout in layoutController.ListLayouts(inspection))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting layout '{0}'", layout.Name), false);
                    PackagePart layoutPart = package.SerializeToPartXML<Layout>(layout, string.Format("/layout_{0}.xml", layout.Id));
                    package.CreateLink(inspectionPart, layoutPart, "layout");

                    ExportGroups(package, layout, layoutPart);
                    ExportScanLayoutInfo(package, layout, layoutPart);
                    ExportShapes(package, layout, layoutPart);
                    ExportPlates(package, layout, layoutPart);
                    ExportTracks(package, layout, layoutPart);
                    ExportScanGroups(package, layout, layoutPart);
                    ExportViews(package, layout, layoutPart);

                    ExportLinkedData(package, layout.Id, ObjectType.Layout, layoutPart);
                }
            }
        }

        /// <summary>
        /// Scan group layers are linked from their scan group's part, so each scan group forms a
        /// two-level branch under the layout.
        /// </summary>
        private void ExportScanGroups(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            windowManagerService.WaitOutputWriteln("Exporting scan groups", false);

            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ScanGroup scanGroup in layoutController.ListScanGroups(layout))
                {
                    PackagePart part = package.SerializeToPartXML<ScanGroup>(scanGroup, string.Format("/scangroup_{0}.xml", scanGroup.Id));
                    package.CreateLink(layoutPart, part, "scangroup");

                    var layers = layoutController.ListScanGroupLayers(scanGroup);

                    foreach (ScanGroupLayer scanGroupLayer in layers)
                    {
                        PackagePart layerPart = package.SerializeToPartXML<ScanGroupLayer>(scanGroupLayer, string.Format("/scangrouplayer_{0}.xml", scanGroupLayer.Id));
                        package.CreateLink(part, layerPart, "scangrouplayer");
                    }
                }
            }
        }

        /// <summary>
        /// Views form a three-level branch: the view, its view layers, then each layer's gate
        /// configurations.
        /// </summary>
        private void ExportViews(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (View view in layoutController.ListViews(layout))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting view '{0}'", view.Name), false);
                    PackagePart viewPart = package.SerializeToPartXML<View>(view, string.Format("/view_{0}.xml", view.Id));
                    package.CreateLink(layoutPart, viewPart, "view");
                    ExportViewLayers(package, view, viewPart);
                }
            }
        }

        private void ExportViewLayers(ZENRITIXPackage package, View view, PackagePart viewPart)
        {
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ViewLayer viewLayer in layoutController.ListViewLayers(view))
                {
                    PackagePart viewLayerPart = package.SerializeToPartXML<ViewLayer>(viewLayer, string.Format("/viewlayer_{0}.xml", viewLayer.Id));
                    package.CreateLink(viewPart, viewLayerPart, "viewlayer");
                    ExportGateConfigurations(package, viewLayer, viewLayerPart);
                }
            }
        }

        /// <summary>
        /// Gate configurations get no linked data of their own; they are the leaves of the view
        /// branch.
        /// </summary>
        private void ExportGateConfigurations(ZENRITIXPackage package, ViewLayer viewLayer, PackagePart viewLayerPart)
        {
            using (GateConfigurationController gateConfigurationController = new GateConfigurationController())
            {
                foreach (GateConfiguration gateConfig in gateConfigurationController.ListConfigurations(viewLayer))
                {
                    PackagePart part = package.SerializeToPartXML<GateConfiguration>(gateConfig, string.Format("/gateconfiguration_{0}.xml", gateConfig.Id));
                    package.CreateLink(viewLayerPart, part, "gateconfiguration");
                }
            }
        }

        /// <summary>
        /// Plates write a progress line for each item, while tracks do not; both are listed through
        /// a PlateController and both get their own linked data.
        /// </summary>
        private void ExportPlates(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (PlateController plateController = new PlateController())
            {
                foreach (PlateInfo plate in plateController.ListPlates(layout))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting plate '{0}'", plate.Name), false);
                    PackagePart platePart = package.SerializeToPartXML<PlateInfo>(plate, string.Format("/plate_{0}.xml", plate.Id));
                    package.CreateLink(layoutPart, platePart, "plate");
                    ExportLinkedData(package, plate.Id, ObjectType.Plate, platePart);
                }
            }

        }

        private void ExportTracks(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (PlateController plateController = new PlateController())
            {
                foreach (TrackInfo track in plateController.ListTracks(layout))
                {
                    PackagePart part = package.SerializeToPartXML<TrackInfo>(track, string.Format("/track_{0}.xml", track.Id));
                    package.CreateLink(layoutPart, part, "track");
                    ExportLinkedData(package, track.Id, ObjectType.Track, part);
                }
            }
        }

        /// <summary>
        /// Each group part is linked from the layout and followed by the group's linked data under
        /// ObjectType.Group.
        /// </summary>
        private void ExportGroups(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (GroupController groupController = new GroupController())
            {
                foreach (Group group in groupController.ListGroups(layout))
                {
                    PackagePart groupPart = package.SerializeToPartXML<Group>(group, string.Format("/group_{0}.xml", group.Id));
                    package.CreateLink(layoutPart, groupPart, "group");

                    ExportLinkedData(package, group.Id, ObjectType.Group, groupPart);
                }
            }
        }

        /// <summary>
        /// Scan layout infos are written as metadata only; no linked data is exported for them.
        /// </summary>
        private void ExportScanLayoutInfo(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ScanLayoutInfo scanLayoutInfo in layoutController.ListScanLayoutInfos(layout))
                {
                    PackagePart includedScanPart = package.SerializeToPartXML<ScanLayoutInfo>(scanLayoutInfo, string.Format("/scanlayoutinfo_{0}.xml", scanLayoutInfo.Id));
                    package.CreateLink(layoutPart, includedScanPart, "scanlayoutinfo");
                }
            }
        }

        /// <summary>
        /// Writes five shape kinds in a fixed order (areas, markers, measurements, B-scans, then
        /// general shapes), each linked from the layout and followed by its own linked data under
        /// the matching ObjectType.
        /// </summary>
        private void ExportShapes(ZENRITIXPackage package, Layout layout, PackagePart layoutPart)
        {
            using (ShapeController shapeController = new ShapeController())
            {
                foreach (Area area in shapeController.ListAreas(layout))
                {
                    PackagePart part = package.SerializeToPartXML<Area>(area, string.Format("/area_{0}.xml", area.Id));
                    package.CreateLink(layoutPart, part, "area");

                    ExportLinkedData(package, area.Id, ObjectType.Area, part);
                }

                foreach (Marker marker in shapeController.ListMarkers(layout))
                {
                    PackagePart part = package.SerializeToPartXML<Marker>(marker, string.Format("/marker_{0}.xml", marker.Id));
                    package.CreateLink(layoutPart, part, "marker");

                    ExportLinkedData(package, marker.Id, ObjectType.Marker, part);
                }

                foreach (Measurement measurement in shapeController.ListMeasurements(layout))
                {
                    PackagePart measurementPart = package.SerializeToPartXML<Measurement>(measurement, string.Format("/measurement_{0}.xml", measurement.Id));
                    package.CreateLink(layoutPart, measurementPart, "measurement");

                    ExportLinkedData(package, measurement.Id, ObjectType.Measurement, measurementPart);
                }

                foreach (BScan bscan in shapeController.ListBScans(layout))
                {
                    PackagePart bscanPart = package.SerializeToPartXML<BScan>(bscan, string.Format("/bscan{0}.xml", bscan.Id));
                    package.CreateLink(layoutPart, bscanPart, "bscan");

                    ExportLinkedData(package, bscan.Id, ObjectType.BScan, bscanPart);
                }

                foreach (Shape shape in shapeController.ListShapes(layout))
                {
                    PackagePart shapePart = package.SerializeToPartXML<Shape>(shape, string.Format("/shape_{0}.xml", shape.Id));
                    package.CreateLink(layoutPart, shapePart, "shape");

                    ExportLinkedData(package, shape.Id, ObjectType.Shape, shapePart);
                }
            }
        }

        /// <summary>
        /// Shared tail for every entity that can carry attached data: tags, attachments, notes,
        /// documents, then user settings, each looked up by the entity's Id paired with its
        /// ObjectType. It is called for scans, layouts, groups, plates, tracks and the five shape
        /// kinds.
        /// </summary>
        private void ExportLinkedData(ZENRITIXPackage package, int parentId, ObjectType objectType, PackagePart packagePart)
        {
            ExportAttributeTags(package, parentId, objectType, packagePart);
            ExportAttachments(package, parentId, objectType, packagePart);
            ExportNotes(package, parentId, objectType, packagePart);
            ExportDocuments(package, parentId, objectType, packagePart);
            ExportConfig(package, parentId, objectType, packagePart);
        }

        /// <summary>
        /// For each scan the order is: its layers with their data files, then its linked data, then
        /// the optional A-scan, then one flush of the package before the next scan starts.
        /// </summary>
        private void ExportScans(ZENRITIXPackage package, Inspection inspection, PackagePart inspectionPart, bool includeAScans)
        {
            // export scans
            using (var scanController = new ScanController())
            {
                foreach (Scan scan in scanController.ListScans(inspection))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting scan '{0}'", scan.Name), false);

                    PackagePart scanPart = package.SerializeToPartXML<Scan>(scan, string.Format("/scan_{0}.xml", scan.Id));
                    package.CreateLink(inspectionPart, scanPart, "scan");
                    foreach (ScanLayer scanLayer in scanController.ListScanLayers(scan))
                    {
                        PackagePart scanLayerPart = package.SerializeToPartXML<ScanLayer>(scanLayer, string.Format("/scanlayer_{0}.xml", scanLayer.Id));
                        package.CreateLink(scanPart, scanLayerPart, "scanlayer");
                        ExportScanData(package, scanLayer, scanLayerPart);
                    }

                    ExportLinkedData(package, scan.Id, ObjectType.Scan, scanPart);

                    if (includeAScans)
                    {
                        ExportAScan(package, scan, scanPart);
                    }

                    package.Flush();
                }
            }
        }

        /// <summary>
        /// A-scan data is linked only when the scan has an AScanId and its header file exists on
        /// disk; otherwise nothing is linked. AddAScanData returns the header part first and the
        /// data part second, and they are linked as ascan and ascandata.
        /// </summary>
        private void ExportAScan(ZENRITIXPackage package, Scan scan, PackagePart scanPart)
        {
            IFileManagerService fileManagerService = ServiceManager.GetService<IFileManagerService>();
            using (ConfigurationController configurationController = new ConfigurationController())
            {
                string aScanId = scan.AScanId;
                if (aScanId != null)
                {
                    windowManagerService.WaitOutputWriteln("Exporting AScan data", false);
                    string headerFileName = fileManagerService.GetAScanPath(scan);
                    string headerPartName = string.Format("/ascan_{0}.dat", aScanId);
                    string dataPartName = string.Format("/ascandata_{0}.dat", aScanId);

                    if (File.Exists(headerFileName))
                    {
                        PackagePart[] parts = package.AddAScanData(headerFileName, headerPartName, dataPartName, exportInfo);
                        package.CreateLink(scanPart, parts[0], "ascan");
                        package.CreateLink(scanPart, parts[1], "ascandata");
                    }
                }
            }
        }

        /// <summary>
        /// Each scan layer gets four data parts, one for each transducer index from 0 to 3, read
        /// from paths built with the inspection field's Id; e.g. layer 12 yields parts ending
        /// _12_0.dat through _12_3.dat. A missing file throws from FileInfo.Length and ends the
        /// export.
        /// </summary>
        private void ExportScanData(ZENRITIXPackage package, ScanLayer scanLayer, PackagePart scanLayerPart)
        {
            IFileManagerService fileManagerService = ServiceManager.GetService<IFileManagerService>();
            for (int transducer = 0; transducer < 4; transducer++)
            {
                string path = fileManagerService.GetScanPath(inspection.Id, scanLayer, transducer);
                FileInfo info = new FileInfo(path);

                exportInfo.DataSize += info.Length;
                PackagePart scanTransducerData = package.AddZENRITIXData(path, string.Format("/zenritix_{0}_{1}.dat", scanLayer.Id, transducer));
                package.CreateLink(scanLayerPart, scanTransducerData, "zenritix");
            }
        }

        /// <summary>
        /// User settings are the last kind of linked data; each one writes a progress line naming
        /// its owner type and the setting name.
        /// </summary>
        private void ExportConfig(ZENRITIXPackage package, int parentId, ObjectType parentType, PackagePart parentPart)
        {
            using (var configController = new ConfigurationController())
            {
                foreach (UserSetting userSetting in configController.ListUserSettings(parentId, parentType))
                {
                    windowManagerService.WaitOutputWriteln(string.Format("Exporting user setting : {0} - {1}", parentType, userSetting.Name), false);
                    PackagePart userSettingPart = package.SerializeToPartXML<UserSetting>(userSetting, string.Format("/config_{0}.xml", userSetting.Id));
                    package.CreateLink(parentPart, userSettingPart, "config");
                }
            }
        }

        /// <summary>
        /// Notes are written as metadata parts only and linked from the owner's part under the
        /// relationship name note.
        /// </summary>
        private void ExportNotes(ZENRITIXPackage package, int parentId, ObjectType parentType, PackagePart parentPart)
        {
            using (var noteController = new NoteController())
            {
                foreach (Note note in noteController.ListNotes(parentId, parentType))
                {
                    PackagePart noteDataPart = package.SerializeToPartXML<Note>(note, string.Format("/note_{0}.xml", note.Id));
                    package.CreateLink(parentPart, noteDataPart, "note");
                }
            }
        }

        /// <summary>
        /// Handles documents the same way as the inspection-level overload but scoped to one owning
        /// entity; each document part is followed by its file data.
        /// </summary>
        private void ExportDocuments(ZENRITIXPackage package, int parentId, ObjectType parentType, PackagePart parentPart)
        {
            // export embedded documents
            using (var documentController = new DocumentController())
            {
                foreach (ManagedDocument document in documentController.ListDocuments(parentId, parentType))
                {
                    PackagePart documentPart = package.SerializeToPartXML<ManagedDocument>(document, string.Format("/document_{0}.xml", document.Id));
                    package.CreateLink(parentPart, documentPart, "document");
                    ExportDocumentData(package, document, documentPart);
                }
            }
        }

        /// <summary>
        /// An attachment whose file is missing is skipped with a message instead of being written,
        /// so no attachment part is added without its data. Documents and scan data are added
        /// without this check.
        /// </summary>
        private void ExportAttachments(ZENRITIXPackage package, int parentId, ObjectType parentType, PackagePart parentPart)
        {
            IFileManagerService fileManagerService = ServiceManager.GetService<IFileManagerService>();
            using (var attachmentController = new AttachmentController())
            {
                foreach (Attachment attachment in attachmentController.ListAttachments(parentId, parentType))
                {
                    if (File.Exists(fileManagerService.GetAttachmentPath(attachment)))
                    {
                        PackagePart attachmentPart = package.SerializeToPartXML<Attachment>(attachment, string.Format("/attachment_{0}.xml", attachment.Id));
                        package.CreateLink(parentPart, attachmentPart, "attachment");
                        ExportAttachmentData(package, attachment, attachmentPart);
                    }
                    else
                    {
                        windowManagerService.WaitOutputWriteln(string.Format("Skipped broken attachment '{0}'", attachment.Name), false);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the attachment's length to DataSize, then links the data part from the attachment's
        /// metadata part under attachmentdata.
        /// </summary>
        private void ExportAttachmentData(ZENRITIXPackage package, Attachment attachment, PackagePart parentPart)
        {
            string path = ServiceManager.GetService<IFileManagerService>().GetAttachmentPath(attachment);
            FileInfo info = new FileInfo(path);

            exportInfo.DataSize += info.Length;
            PackagePart attachmentData = package.AddAttachmentData(path, string.Format("/attachment_{0}.dat", attachment.Id));
            package.CreateLink(parentPart, attachmentData, "attachmentdata");
        }

        /// <summary>
        /// Tags become metadata parts linked under the relationship name attribute; they carry no
        /// file data.
        /// </summary>
        private void ExportAttributeTags(ZENRITIXPackage package, int parentId, ObjectType objectType, PackagePart parentPart)
        {
            using (var tagController = new TagController())
            {
                foreach (AttributeTag tag in tagController.ListTags(parentId, objectType))
                {
                    PackagePart tagPart = package.SerializeToPartXML<AttributeTag>(tag, string.Format("/attribute_{0}.xml", tag.Id));
                    package.CreateLink(parentPart, tagPart, "attribute");
                }
            }
        }
    }
}
