/*
 * Imports an exported inspection package into the database under a chosen location, on a
 * background task while a wait dialog shows progress. Import starts the task; when it completes,
 * Import reports the result and publishes ImportInspectionCompletedEvent. ImportAsync reads the
 * export header, checks disk space and adds the inspection, then imports scans, layouts and
 * documents in that order. Each record is added again with Id set to 0, and idMapper records
 * old-to-new ids so that later records can rewrite their references. Errors go to the wait output,
 * and many steps catch errors per item or per category so that one failure does not end the whole
 * import.
 */
namespace ZENRITIX.CoreModules.Services.Importers
{
    using Core.Services;
    using ZENRITIX.Core.Events;
    using ZENRITIX.CoreModules.Events;
    using ZENRITIX.CoreModules.Services.Exporters;
    using ZENRITIX.CoreModules.Services.ImportManager;
    using ZENRITIX.Data.Controllers;
    using ZENRITIX.Data.EF;
    using ZENRITIX.Data.Model;
    using Milabex.WPF.Localization;
    using Milabex.WPF.Services;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// State for the current import lives in fields shared by the import methods, and ImportAsync
    /// clears only idMapper at its start.
    /// </summary>
    public class InspectionImporter
    {
        /// <summary>
        /// Matches a setting name such as "LayoutView 3". Name takes the words before the last
        /// whitespace that comes before trailing digits, and ViewId takes those digits. Because \w
        /// also matches digits, the greedy Name group backtracks to that last space.
        /// </summary>
        private const string VIEWSETTING_REGEX = @"(?<Name>[\w\s]+)\s(?<ViewId>\d+)";
        /// <summary>
        /// Old-to-new id table per ObjectType. A record is mapped right after its Add call gives it
        /// a new key, and later references (group, view, scan, scan group, attachment) are
        /// rewritten through this table. An entity must therefore be imported before anything that
        /// refers to it.
        /// </summary>
        private IdMapper idMapper = new IdMapper();
        /// <summary>
        /// Export header read in ImportAsync. Its ExporterVersion drives the sign conversions in
        /// ImportConfig and ImportShapes, and its DataSize drives the disk space check.
        /// </summary>
        private ExportInfo exportInfo;
        /// <summary>
        /// Assigned once the inspection row and its data folder exist. The completion handler
        /// publishes the event only when this field is non-null, and ImportScans reads its Id for
        /// scan file paths.
        /// </summary>
        private Inspection importedInspection;
        /// <summary>
        /// Scans that passed validation and were added, holding their new ids. ImportScanGroups and
        /// ImportScanLayoutInfo look them up to attach scan groups and file ids.
        /// </summary>
        private List<Scan> importedScans;
        /// <summary>
        /// Counts scans rejected by ScanValidator. Import resets it before the task starts, and the
        /// completion handler checks it.
        /// </summary>
        private int m_invalidScanCount;
        private IWindowManagerService windowManagerService;

        public InspectionImporter()
        {
            this.windowManagerService = ServiceManager.GetService<IWindowManagerService>();
        }

        public void Import(Location _location, string _path)
        {
            // The wait dialog is reset and opened before the task starts, so the progress lines
            // from the background import land in a fresh log.
            this.windowManagerService.ClearWaitOutput();
            this.windowManagerService.ShowWaitMessage(TranslationManager.Instance.Translate("Import_Inspection"), false, true, true);
            this.windowManagerService.WaitOutputWriteln(String.Format("Import started at '{0}'", DateTime.Now.ToString()));

            m_invalidScanCount = 0;
            // The task wraps ImportAsync, which catches every exception inside its own body, so
            // the task completes normally and the continuation below runs after each import.
            var task = new System.Threading.Tasks.Task(() => { ImportAsync(_location, _path); });
            var awaiter = task.GetAwaiter();
            // TaskAwaiter resumes on the caller's synchronization context. When Import is called
            // from the UI thread, the final messages and the published event therefore run there.
            awaiter.OnCompleted(() =>
            {
                this.windowManagerService.WaitOutputWriteln("");
                this.windowManagerService.WaitOutputWriteln(String.Format("Import completed at '{0}'", DateTime.Now.ToString()));
                if (this.m_invalidScanCount > 0)
                {
                    this.windowManagerService.WaitOutputWriteln(String.Format("Some scans were not imported - see import log for additional information"));
                }
                this.windowManagerService.WaitOutputWriteln("Press 'Close' to continue");

                // Close is enabled only after all output is written, so the user can read the log
                // first.
                this.windowManagerService.WaitMessageEnableClose(true);
                // The field is assigned only after the inspection row is added. A failure in a
                // later step still publishes the partly imported inspection.
                if (this.importedInspection != null)
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<ImportInspectionCompletedEvent>().Publish(new ImportInspectionCompletedEventArgs(this.importedInspection));
                }
            });
            task.Start();
        }

        /// <summary>
        /// Runs the whole import synchronously on the calling thread; Import runs it on a task. An
        /// exception from a step that has no guard of its own ends the import at that point and is
        /// logged, and records already added stay in place.
        /// </summary>
        public void ImportAsync(Location location, string path)
        {
            try
            {
                // Ids from a previous import on this instance must not leak into this one.
                this.idMapper.Clear();
                using (var package = new ZENRITIXPackage(path, FileMode.Open, FileAccess.Read))
                {                    
                    // Version 1 packages have no /export.xml part, so any failure reading it is
                    // treated as version 1, and every version-specific conversion below then
                    // applies.
                    try
                    {
                        exportInfo = package.DeserializeFromPartXML<ExportInfo>("/export.xml");
                    }
                    catch (Exception)
                    {
                        // this is a version 1 export file as there is no export info file
                        exportInfo = new ExportInfo() { ExporterVersion = 1 };
                    }

                    // Packages above version 3 are rejected before anything is written to the
                    // database.
                    if (exportInfo.ExporterVersion > 3)
                    {
                        throw new Exception("This export file was written by a newer version of ZENRITIX and cannot be imported into this version");
                    }

                    // Checks the drive that holds the attachment path against the export's
                    // DataSize, and throws before the inspection is added.
                    CheckFreeDiskSpace(exportInfo, ServiceManager.GetService<IFileManagerService>().AttachmentPath);

                    IFileManagerService fileService = ServiceManager.GetService<IFileManagerService>();

                    // This local hides the field of the same name. The field is assigned only
                    // after the row and the data folder exist.
                    Inspection importedInspection = package.DeserializeFromPartXML<Inspection>("/inspection.xml");
                    importedInspection.LocationId = location.Id;
                    var orginalId = importedInspection.Id;
                    // The original id is kept for the mapper. Setting Id to 0 makes AddInspection
                    // insert a new row, and the generated key is then read back from the same
                    // object when the mapping is recorded.
                    importedInspection.Id = 0;
                    using (var controller = new InspectionController())
                    {
                        controller.AddInspection(importedInspection);
                    }
                    idMapper.MapID(ObjectType.Inspection, orginalId, importedInspection.Id);
                    // Created before any scan data is extracted.
                    fileService.CreateInspectionDataFolder(importedInspection);
                    this.importedInspection = importedInspection;

                    // Order matters. Layouts remap scan ids and read importedScans, so scans must
                    // come first. Documents attach only to the inspection id.
                    ImportScans(package, importedInspection);
                    ImportLayouts(package, importedInspection);
                    ImportDocuments(package, importedInspection);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; the completion handler still reports the import as
                // completed.
                this.windowManagerService.WaitOutputWriteln(String.Format("An exception occurred during import '{0}'", e.Message));
            }
        }

        /// <summary>
        /// Finds the drive whose root is the longest prefix of the full target path and compares
        /// its free space with the export's DataSize. Sorting by name length, longest first, lets a
        /// longer matching root win over a shorter one. The match ignores case, so c:\data\att
        /// matches the root C:\. A path that is on no listed drive throws.
        /// </summary>
        private void CheckFreeDiskSpace(ExportInfo exportInfo, string targetPath)
        {
            string fullTargetPath = Path.GetFullPath(targetPath);
            foreach (var d in DriveInfo.GetDrives().OrderByDescending(drive => drive.Name.Length))
            {
                if (fullTargetPath.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // TotalFreeSpace is the drive's whole free space, not the per-user quota that
                    // AvailableFreeSpace would report.
                    if (d.TotalFreeSpace < exportInfo.DataSize)
                    {
                        throw new Exception("Insufficient space on target drive to extract inspection.");
                    }
                    return;
                }
            }

            throw new Exception("Invalid target drive for import.");           
        }

        /// <summary>
        /// Builds an unsaved fallback scan group with fixed values for scans that have no mapped
        /// scan group. ImportScanGroups adds it and then uses its generated Id.
        /// </summary>
        private ScanGroup CreateScanGroup(int layoutId)
        {
            ScanGroup scanGroup = new ScanGroup()
            {
                DeviceId = 999,
                LayerNames = "",
                LayoutId = layoutId,
                SessionIndex = 0,
                Name ="SG",
            };
            return scanGroup;
        }

        /// <summary>
        /// Copies a scan's A-scan data to a new GUID-named location under the inspection's A-scan
        /// path and stores the new id on the scan. Scans with a blank AScanId are left untouched.
        /// It runs after AddScan because it uses the scan's new InspectionId and updates the stored
        /// row.
        /// </summary>
        private void ImportAScan(ZENRITIXPackage package, Scan scan, string sourceScanUri)   
        {
            var fileService = ServiceManager.GetService<IFileManagerService>();
            using (var controller = new ScanController())
            {
                if (!string.IsNullOrWhiteSpace(scan.AScanId))
                {
                    windowManagerService.WaitOutputWriteln("Importing AScan data");
                    var newAScanId = Guid.NewGuid().ToString();
                    var aScanTargetPath = System.IO.Path.Combine(fileService.GetAScansPath(scan.InspectionId), newAScanId);
                    // The package call receives the scan's part and its companion part, for
                    // example /scan_12.xml and /scan_12.xml_DATA. When it returns false, the id is
                    // cleared so the scan does not point at data that was never written.
                    if (package.ExtractAScanData(sourceScanUri, sourceScanUri+"_DATA" , aScanTargetPath))
                    {
                        scan.AScanId = newAScanId;
                    }
                    else
                    {
                        scan.AScanId = "";
                    }
                    controller.UpdateScan(scan);
                }
            }
        }

        /// <summary>
        /// Extracts the attachment body from /attachment_{id}.dat, using the id still set from the
        /// package, into a new GUID-named file in the attachment folder. It returns the full path,
        /// which is then stored on the attachment.
        /// </summary>
        private string ImportAttachmentData(ZENRITIXPackage package, Attachment attachment)
        {
            var fileService = ServiceManager.GetService<IFileManagerService>();
            var fileId = Guid.NewGuid().ToString();       
            var targetPath = Path.Combine(fileService.AttachmentPath, fileId);
            package.ExtractAttachmentData(String.Format("/attachment_{0}.dat", attachment.Id), targetPath);
            return targetPath;
        }

        /// <summary>
        /// Adds each attachment listed in the parent's part to the given parent. Each attachment
        /// has its own try, so one bad file is logged and skipped; the outer try covers reading the
        /// list. New ids are mapped so that a DXFAttachmentID setting imported afterwards in
        /// ImportConfig can be rewritten.
        /// </summary>
        private void ImportAttachments(ZENRITIXPackage package, int parentId, ObjectType parentType, string parentUri)
        {
            try
            {
                using (var controller = new AttachmentController())
                {
                    var attachments = package.DeserializeListFromPartXML<Attachment>(parentUri, "attachment");
                    foreach (var attachment in attachments)
                    {
                        try
                        {
                        windowManagerService.WaitOutputWriteln(String.Format("Importing attachment '{0}'", attachment.Name));
                        var origId = attachment.Id;
                        attachment.ParentId = parentId;
                        attachment.ObjectType = (int)parentType;
                        // The data is extracted before Id is reset, because the part name is built
                        // from the original id.
                        attachment.Path = this.ImportAttachmentData(package, attachment);
                        attachment.Id = 0;               
                        controller.AddAttachment(attachment);
                        idMapper.MapID(ObjectType.Attachment, origId, attachment.Id);
                        }
                        catch (Exception e)
                        {
                            windowManagerService.WaitOutputWriteln(String.Format("Unable to import attachment '{0}' : {1}", attachment.Name, e.Message));
                        }
                    }            
                }
            }
            catch (Exception e)
            {
                // We don't want attachment errors to halt the import
                windowManagerService.WaitOutputWriteln(String.Format("Unable to import attachments '{0}'", e.Message));
            }
        }

        /// <summary>
        /// Adds the parent's attribute tags. All errors, including one from reading the list, are
        /// swallowed without a log line, so a failure silently drops the remaining tags of this
        /// parent.
        /// </summary>
        private void ImportAttributeTags(ZENRITIXPackage package, int parentId, ObjectType parentType, string sourceParentUri)
        {           
            using (var controller = new TagController())
            {
                try
                {
                    var tags = package.DeserializeListFromPartXML<AttributeTag>(sourceParentUri, "attribute");
                    foreach (var tag in tags)
                    {
                        tag.ParentID = parentId;
                        tag.ParentType = (int)parentType;
                        tag.Id = 0;
                        controller.AddTag(tag);
                        // Each tag is saved right away, so tags added before a failure remain.
                        controller.SaveChanges();
                    }
                }
                catch (Exception e)
                {
                    // Ignore errors as we dont want this to break things.
                }
            }
        }

        /// <summary>
        /// Adds the parent's user settings and rewrites ids held inside them. A LayoutView setting
        /// name gets its view id remapped, DXFAttachmentID gets the new attachment id, and
        /// DXFYOffset is negated for packages older than version 3. Each setting has its own try,
        /// so a bad value is logged and only that setting is skipped.
        /// </summary>
        private void ImportConfig(ZENRITIXPackage package, int parentId, ObjectType parentType, string parentUri)
        {
            try
            {
                using (var controller = new ConfigurationController())
                {
                    var userSettings = package.DeserializeListFromPartXML<UserSetting>(parentUri, "config");
                    foreach (var userSetting in userSettings)
                    {
                        try
                        {
                        // The rename happens before the log line, so the output shows the new
                        // name.
                        if (userSetting.Name.StartsWith("LayoutView"))
                        {
                            this.RemapLayoutViewSetting(userSetting);
                        }
                        userSetting.OwnerId = parentId;
                        userSetting.OwnerType = (int)parentType;
                        userSetting.Id = 0;
                        windowManagerService.WaitOutputWriteln(string.Format("Importing user setting : {0} - {1}", parentType, userSetting.Name));
                        if (userSetting.Name == "DXFAttachmentID")
                        {
                            // A value that is not an integer throws here and skips this setting.
                            // The attachment must already be mapped, which ImportLinkedData
                            // arranges by importing attachments before settings.
                            var oldId = Int32.Parse(userSetting.Value, CultureInfo.InvariantCulture);
                            userSetting.Value = this.idMapper.GetNewId(ObjectType.Attachment, oldId).ToString();
                        }
                        // Translate the Y setting by inverting the sign
                        if (userSetting.Name == "DXFYOffset" && exportInfo.ExporterVersion<3)
                        {
                            // For example, a version 2 package that stores 15 is imported as -15,
                            // while version 3 values are kept as they are.
                            var y = Int32.Parse(userSetting.Value, CultureInfo.InvariantCulture);
                            userSetting.Value = (0-y).ToString();
                        }

                        controller.AddUserSetting(userSetting);                        
                        }
                        catch (Exception e)
                        {
                            windowManagerService.WaitOutputWriteln(String.Format("Unable to import user setting '{0}' : {1}", userSetting.Name, e.Message));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Ignore errors as we dont want this to break things.
                windowManagerService.WaitOutputWriteln(String.Format("Unable to import user settings '{0}'", e.Message));
            }
        }

        /// <summary>
        /// Extracts /documentdata_{sourceId}.xml into a new GUID-named file in the document folder
        /// and stores only the GUID on the document; the caller saves it.
        /// </summary>
        private void ImportDocumentData(ZENRITIXPackage package, ManagedDocument document, int sourceId)
        {
            var fileService = ServiceManager.GetService<IFileManagerService>();
            var fileId = Guid.NewGuid().ToString();
            var targetPath = Path.Combine(fileService.DocumentPath, fileId);
            package.ExtractDocumentData(String.Format("/documentdata_{0}.xml", sourceId), targetPath);
            document.FileId = fileId;
        }

        /// <summary>
        /// Recursively imports one folder's part, /documentfolder_{sourceId}.xml: first its
        /// documents, then its subfolders. Each is added under folder.Id, and each subfolder is
        /// entered with its original id so the next part name can be built. The recursion goes as
        /// deep as the folders are nested.
        /// </summary>
        private void ImportDocumentFolder(ZENRITIXPackage package, DocumentFolder folder, int sourceId)
        {
            using (var controller = new DocumentController())
            {
                var uri = String.Format("/documentfolder_{0}.xml", sourceId);
                foreach (var document in package.DeserializeListFromPartXML<ManagedDocument>(uri, "document"))
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing document '{0}'", document.Name));
                    document.ParentId = folder.Id;
                    var origId = document.Id;

                    // The document is added first, then its data is extracted using the original
                    // id captured above, and the update then stores the FileId.
                    controller.AddDocument(document);
                    ImportDocumentData(package, document, origId);
                    controller.UpdateDocument(document);
                    
                }

                foreach (var subFolder in package.DeserializeListFromPartXML<DocumentFolder>(uri, "documentfolder"))
                {
                    subFolder.ParentId = folder.Id;
                    // The original id is captured before AddFolder, because the recursive call
                    // builds the subfolder's part name from it.
                    var origId = subFolder.Id;
                    controller.AddFolder(subFolder);
                    ImportDocumentFolder(package, subFolder, origId);
                }
            }
        }

        /// <summary>
        /// Imports the documents and folder trees that hang directly off the inspection in
        /// /inspection.xml, giving them the new inspection id as parent.
        /// </summary>
        private void ImportDocuments(ZENRITIXPackage package, Inspection inspection)
        {
            using (var controller = new DocumentController())
            {
                foreach (var document in package.DeserializeListFromPartXML<ManagedDocument>("/inspection.xml", "document"))
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing document '{0}'", document.Name));
                    document.ParentId = inspection.Id;
                    var origId = document.Id;

                    controller.AddDocument(document);
                    ImportDocumentData(package, document, origId);
                    controller.UpdateDocument(document);
                }

                foreach (var folder in package.DeserializeListFromPartXML<DocumentFolder>("/inspection.xml", "documentfolder"))
                {
                    folder.ParentId = inspection.Id;
                    var origId = folder.Id;
                    controller.AddFolder(folder);
                    ImportDocumentFolder(package, folder, origId);
                }
            }
        }

        /// <summary>
        /// Overload for documents linked to another record through ParentId and ParentType. Here
        /// the data is extracted before the add, and the new id is mapped as a Document.
        /// </summary>
        private void ImportDocuments(ZENRITIXPackage package, int parentId, ObjectType parentType, string parentUri)
        {
            using (var controller = new DocumentController())
            {
                var documents = package.DeserializeListFromPartXML<ManagedDocument>(parentUri, "document");
                foreach (var document in documents)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing document '{0}'", document.Name));
                    var origId = document.Id;
                    document.ParentId = parentId;
                    document.ParentType = (int)parentType;
                    // Runs before Id is reset, because the data part is named after the original
                    // id.
                    ImportDocumentData(package, document, origId);
                    document.Id = 0;
                    controller.AddDocument(document);
                    idMapper.MapID(ObjectType.Document, origId, document.Id);
                }             
            }
        }

        /// <summary>
        /// Adds one view layer's gate configurations, pointing them at the new view and layer.
        /// ScanId is remapped through the scans imported earlier.
        /// </summary>
        private void ImportGateConfigurations(ZENRITIXPackage package, ViewLayer viewLayer, string sourceViewLayerUri)
        {
            using (var controller = new GateConfigurationController())
            {
                var gateConfigurations = package.DeserializeListFromPartXML<GateConfiguration>(sourceViewLayerUri, "gateconfiguration");
                foreach (var gateConfiguration in gateConfigurations)
                {              
                    gateConfiguration.ViewId = viewLayer.ViewId;
                    gateConfiguration.ViewLayerId = viewLayer.Id;
                    gateConfiguration.Id = 0;
                    gateConfiguration.ScanId = this.idMapper.GetNewId(ObjectType.Scan, gateConfiguration.ScanId);                    
                    controller.AddGateConfiguration(gateConfiguration);
                }
            }
        }

        /// <summary>
        /// Imports a layout's groups in two passes. The first pass adds every group with its parent
        /// reference untouched and maps its id, so the second pass can resolve a parent that
        /// appears later in the list. For example, group 5 whose parent is group 9, listed after
        /// it, gets 9's new id only once both exist.
        /// </summary>
        private void ImportGroups(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            using (var controller = new GroupController())
            {
                List<ZENRITIX.Data.EF.Group> groups = package.DeserializeListFromPartXML<ZENRITIX.Data.EF.Group>(sourceLayoutUri, "group");

                // Save the groups without regard to their parent group setting
                foreach (var group in groups)
                {
                    // The part name is built from the original id before that id is reset.
                    var uri = String.Format("/group_{0}.xml", group.Id);
                    group.LayoutId = layout.Id;
                    int oldId = group.Id;
                    group.Id = 0;       
                    controller.AddGroup(group);
                    idMapper.MapID(ObjectType.Group, oldId, group.Id);
                    // Linked data is imported in the first pass and is attached to the new group
                    // id.
                    ImportLinkedData(package, group.Id, ObjectType.Group, uri);
                }

                // Now we have all of the groups we can re-add the group information
                foreach (var group in groups)
                {
                    if (group.GroupId != null)
                    {
                        group.GroupId = this.idMapper.GetNewId(ObjectType.Group, group.GroupId.Value);
                    }
                    else
                    {
                        group.GroupId = 0;
                    }
                    // The update writes the resolved parent reference for each group added above.
                    controller.UpdateGroup(group);
                }
            }
        }

        /// <summary>
        /// For each layout in /inspection.xml, adds the layout and imports its children from
        /// /layout_{id}.xml.
        /// </summary>
        private void ImportLayouts(ZENRITIXPackage package, Inspection inspection)
        {
            using (var controller = new LayoutController())
            {
                var layouts = package.DeserializeListFromPartXML<Layout>("/inspection.xml", "layout");
                foreach (var layout in layouts)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing layout '{0}'", layout.Name));
                    // The uri uses the original id, so it must be built before Id is reset.
                    var uri = String.Format("/layout_{0}.xml", layout.Id);
                    layout.InspectionId = inspection.Id;
                    layout.Id = 0;
                    controller.AddLayout(layout);

                    // Call order follows references. Groups come first because later steps remap
                    // GroupId. Scan groups come before views because view layers remap
                    // ScanGroupId. Views come before shapes because shapes remap ViewId. The
                    // layout's own linked data comes last, so LayoutView settings find the new
                    // view ids.
                    ImportGroups(package, layout, uri);
                    ImportScanGroups(package, layout, uri);
                    ImportScanLayoutInfo(package, layout, uri);
                    ImportViews(package, layout, uri);
                    ImportShapes(package, layout, uri);
                    ImportPlates(package, layout, uri);
                    ImportTracks(package, layout, uri);
                    ImportLinkedData(package, layout.Id, ObjectType.Layout, uri);            
                }
            }
        }

        /// <summary>
        /// Imports everything attached to a parent record through its part. Attachments come before
        /// settings so that DXFAttachmentID can be remapped in ImportConfig.
        /// </summary>
        private void ImportLinkedData(ZENRITIXPackage package, int parentId, ObjectType parentType, string parentUri)
        {
            // Add to the correct type of object (i.e. AreaType, MarkerType etc). 
            ImportAttributeTags(package, parentId, parentType, parentUri);          
            ImportAttachments(package, parentId, parentType, parentUri);            
            ImportNotes(package, parentId, parentType, parentUri);            
            this.ImportDocuments(package, parentId, parentType, parentUri);
            ImportConfig(package, parentId, parentType, parentUri);
        }

        /// <summary>
        /// Adds the parent's notes. Any error, including one from reading the list, ends this
        /// parent's notes without a log line.
        /// </summary>
        private void ImportNotes(ZENRITIXPackage package, int parentId, ObjectType parentType, string parentUri)
        {
            try
            {
                using (var controller = new NoteController())
                {
                    var notes = package.DeserializeListFromPartXML<Note>(parentUri, "note");
                    foreach (var note in notes)
                    {
                        note.ParentId = parentId;
                        note.ObjectType = (int)parentType;
                        note.Id = 0;
                        controller.AddNote(note);
                    }
                }
            }
            catch (Exception e)
            {
                // Ignore import erros since they shouldn't stop the whole import.
            }
        }

        /// <summary>
        /// Adds the layout's plates with remapped group ids, then imports each plate's linked data
        /// from /plate_{id}.xml, whose name is built before Id is reset.
        /// </summary>
        private void ImportPlates(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing plates");
            using (var controller = new PlateController())
            {
                var plateInfoList = package.DeserializeListFromPartXML<PlateInfo>(sourceLayoutUri, "plate");
                foreach (var plateInfo in plateInfoList)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing plate '{0}'", plateInfo.Name));
                    string uri = String.Format("/plate_{0}.xml", plateInfo.Id);
                    plateInfo.LayoutId = layout.Id;
                    if (plateInfo.GroupId != null)
                    {
                        plateInfo.GroupId = this.idMapper.GetNewId(ObjectType.Group, plateInfo.GroupId.Value);
                    }
                    else
                    {
                        // We need to set this to zero if its not set otherwise the
                        // update fails due to an foreign key constraint errror
                        plateInfo.GroupId = 0;
                    }

                    plateInfo.Id = 0;
                    controller.AddPlate(plateInfo);            
                    ImportLinkedData(package, plateInfo.Id, ObjectType.Plate, uri);
                }
            }
        }

        /// <summary>
        /// Extracts four data chunks for one scan layer, /zenritix_{layerId}_{i}.dat for i from 0
        /// to 3, into the inspection's scan folder as {fileId}_{gate}_{i}.zenritix. A layer whose
        /// gate is "Image" uses an empty gate name, so layer 7 with gate Image and file id G writes
        /// G__0.zenritix through G__3.zenritix. It is called before the layer's Id is reset,
        /// because the part names use the original layer id.
        /// </summary>
        private void ImportScanData(ZENRITIXPackage package, ScanLayer scanLayer, int inspectionId, string newFileId)
        {
            var fileService = ServiceManager.GetService<IFileManagerService>();
            for (int i = 0; i < 4; i++)
            {
                var gateName = scanLayer.GateName;
                if (scanLayer.GateName == "Image")
                {
                    gateName = "";
                }
                var newName = String.Format("{0}_{1}_{2}.zenritix", newFileId, gateName, i);

                var targetPath = Path.Combine(fileService.GetScansPath(inspectionId), newName);
                package.ExtractScanData(String.Format("/zenritix_{0}_{1}.dat", scanLayer.Id, i), targetPath);
            }
        }

        /// <summary>
        /// Adds the layout's scan groups and their layers, mapping each new scan group id. It then
        /// reassigns every imported scan to its remapped scan group, and a scan whose mapped id
        /// comes out as 0 gets a new fallback group under this layout.
        /// </summary>
        private void ImportScanGroups(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing scan groups");
            using (var scanController = new ScanController())
            {
                using (var controller = new LayoutController())
                {
                    var scanGroups = package.DeserializeListFromPartXML<ScanGroup>(sourceLayoutUri, "scangroup");                   
                    foreach (var scanGroup in scanGroups)
                    {
                        var uri = String.Format("/scangroup_{0}.xml", scanGroup.Id);
                        var oldId = scanGroup.Id;
                        scanGroup.LayoutId = layout.Id;                      
                        
                        scanGroup.Id = 0;
                        controller.AddScanGroup(scanGroup);
                        idMapper.MapID(ObjectType.ScanGroup, oldId, scanGroup.Id);

                        // Layers are read from the group's own part, whose name is built from the
                        // group's original id.
                        var scanGroupLayers = package.DeserializeListFromPartXML<ScanGroupLayer>(uri, "scangrouplayer");
                        foreach (var scanGroupLayer in scanGroupLayers)
                        {
                            scanGroupLayer.Id = 0;
                            scanGroupLayer.ScanGroupId = scanGroup.Id;
                            controller.AddScanGroupLayer(scanGroupLayer);
                        }
                    }

                    // Runs after all of this layout's scan groups are mapped. Every scan in
                    // importedScans is updated, whether or not its group belongs to this layout.
                    foreach (var scan in this.importedScans)
                    {
                        var oldId = scan.ScanGroupId;
                        scan.ScanGroupId = idMapper.GetNewId(ObjectType.ScanGroup, scan.ScanGroupId);
                        if (scan.ScanGroupId==0)
                        {
                            ScanGroup scanGroup = CreateScanGroup(layout.Id);
                            controller.AddScanGroup(scanGroup);
                            scan.ScanGroupId = scanGroup.Id;
                        }
                        scanController.UpdateScan(scan);
                    }                   
                }
            }           
        }

        /// <summary>
        /// Adds scan layout info only for scans that were imported; HasMapping tells these apart
        /// from scans the validator rejected. Each entry gets the new layout, group, scan and scan
        /// group ids, plus the new scan's FileId.
        /// </summary>
        private void ImportScanLayoutInfo(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing scan layouts data");
            using (var scanController = new ScanController())
            {
                using (var controller = new LayoutController())
                {
                    var scans = package.DeserializeListFromPartXML<ScanLayoutInfo>(sourceLayoutUri, "scanlayoutinfo");
                    foreach (var scan in scans)
                    {
                        var scanInfoId = scan.Id;

                        if (idMapper.HasMapping(ObjectType.Scan, scan.ScanId))
                        {
                            // Deal with older files
                            scan.LayoutId = layout.Id;
                            if (scan.GroupId != null)
                            {
                                scan.GroupId = this.idMapper.GetNewId(ObjectType.Group, scan.GroupId.Value);
                            }
                            else
                            {
                                // We need to set this to zero if its not set otherwise the
                                // update fails due to an foreign key constraint errror
                                scan.GroupId = 0;
                            }
                            scan.ScanId = idMapper.GetNewId(ObjectType.Scan, scan.ScanId);
                            var scanGroupId = scan.ScanGroupId;
                            scan.ScanGroupId = idMapper.GetNewId(ObjectType.ScanGroup, scan.ScanGroupId);
                            // Single throws unless exactly one imported scan has this new id.
                            // Because the mapping exists, the scan was added in ImportScans.
                            scan.FileId = importedScans.Where(s => s.Id == scan.ScanId).Single().FileId;
                            scan.Id = 0;

                            // This isnt the ideal way to manage the old/new scan group mapping but its simpler 
                            // to deal with duplicate scan group ids in the original save file like this
                            // rather than trying to keep track of the mappings in scan layout infos
                            var savedScan = importedScans.Where(s => s.Id == scan.ScanId).Single();
                          
                            // A scan still at scan group 0 takes the scan group of the first
                            // layout info entry that refers to it. Later entries leave it
                            // unchanged, so duplicate scan group ids in the package resolve to the
                            // first one seen.
                            if (savedScan.ScanGroupId == 0)
                            {
                                savedScan.ScanGroupId = scan.ScanGroupId;                    
                                scanController.UpdateScan(savedScan);
                            }                  
                            controller.AddScanLayoutInfo(scan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports each scan listed in /inspection.xml whose part passes ScanValidator. The scan is
        /// added with a new GUID FileId and its id is mapped; its layers are extracted and added,
        /// then its linked data and A-scan data follow, and it is recorded in importedScans.
        /// Rejected scans are logged and counted. An exception ends the loop for the remaining
        /// scans, but the import continues with layouts.
        /// </summary>
        private void ImportScans(ZENRITIXPackage package, Inspection inspection)
        {
            windowManagerService.WaitOutputWriteln("Importing Scans");
            this.importedScans = new List<Scan>();
            var scanVaidator = new ScanValidator();
            using (var controller = new ScanController())
            {
                try
                {
                    var scans = package.DeserializeListFromPartXML<Scan>("/inspection.xml", "scan");
                    foreach (var scan in scans)
                    {
                        windowManagerService.WaitOutputWriteln(String.Format("Importing scan '{0}'", scan.Name));
                        var uri = String.Format("/scan_{0}.xml", scan.Id);
                        if (scanVaidator.CanImportScan(package, uri))
                        {                          
                            List<ScanLayer> scanLayers = package.DeserializeListFromPartXML<ScanLayer>(uri, "scanlayer");
                            var oldScanId = scan.Id;
                            var oldFileId = scan.FileId;                      
                            scan.Id = 0;
                            scan.InspectionId = inspection.Id;
                            // The layer data files extracted below are named after this GUID.
                            scan.FileId = Guid.NewGuid();
                            controller.AddScan(scan);
                            idMapper.MapID(ObjectType.Scan, oldScanId, scan.Id);

                            foreach (var scanLayer in scanLayers)
                            {
                                windowManagerService.WaitOutputWriteln(String.Format("Importing data for layer '{0}'", scanLayer.GateName));
                                // Extracts using the layer's original id, before Id is reset.
                                ImportScanData(package, scanLayer, importedInspection.Id, scan.FileId.ToString());
                                scanLayer.Id = 0;
                                scanLayer.ScanId = scan.Id;
                                scanLayer.ScanFileId = scan.FileId;
                                controller.AddScanLayer(scanLayer);
                            }

                            // Linked data and A-scan data need the new scan id, so they follow
                            // AddScan.
                            ImportLinkedData(package, scan.Id, ObjectType.Scan, uri);
                            ImportAScan(package, scan, uri);
                            this.importedScans.Add(scan);   
                        }
                        else
                        {
                            windowManagerService.WaitOutputWriteln(String.Format("Scan import failed : {0}", scanVaidator.ValidationError));
                            this.m_invalidScanCount++; 
                        }
                    }                    
                }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Unable to import scan '{0}'", e.Message));
                }
            }
        }

        /// <summary>
        /// Imports the layout's areas, markers, measurements, B-scans and shapes. Each category
        /// except areas reads its list inside its own try, and a failure stops only the rest of
        /// that category. Each item gets the new layout id, a remapped group id and, unless ViewId
        /// is 0, a remapped view id, followed by its linked data from its own part.
        /// </summary>
        private void ImportShapes(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing shapes");
            using (var controller = new ShapeController())
            {
                var areas = package.DeserializeListFromPartXML<Area>(sourceLayoutUri, "area");
                try
                {
                    foreach (var area in areas)
                    {                    
                        var uri = String.Format("/area_{0}.xml", area.Id);
                        area.LayoutId = layout.Id;
                        if (area.GroupId != null)
                        {
                            area.GroupId = this.idMapper.GetNewId(ObjectType.Group, area.GroupId.Value);
                        }
                        else
                        {
                            // We need to set this to zero if its not set otherwise the
                            // update fails due to an foreign key constraint errror
                            area.GroupId = 0;
                        }
                        // ViewId 0 is kept as it is. A nonzero id needs the views imported earlier
                        // in ImportLayouts.
                        if (area.ViewId != 0)
                        {
                            area.ViewId = this.idMapper.GetNewId(ObjectType.View, area.ViewId);
                        }
                   
                        area.Id = 0;
                        controller.AddArea(area);
                        ImportLinkedData(package, area.Id, ObjectType.Area, uri);
                    }
                }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Import exception '{0}'", e.Message));
                }

                try
                {
                    var markers = package.DeserializeListFromPartXML<Marker>(sourceLayoutUri, "marker");
                    foreach (var marker in markers)
                    {
                        var uri = String.Format("/marker_{0}.xml", marker.Id);
                        marker.LayoutId = layout.Id;
                        if (marker.GroupId != null)
                        {
                            marker.GroupId = this.idMapper.GetNewId(ObjectType.Group, marker.GroupId.Value);
                        }
                        else
                        {
                            // We need to set this to zero if its not set otherwise the
                            // update fails due to an foreign key constraint errror
                            marker.GroupId = 0;
                        }
                        if (marker.ViewId != 0)
                        {
                            marker.ViewId = this.idMapper.GetNewId(ObjectType.View, marker.ViewId);
                        }
                     
                        marker.Id = 0;

                        // Markers from version 1 and 2 packages have their Y negated, so 40
                        // becomes -40.
                        if (exportInfo.ExporterVersion <= 2)
                        {
                            // Adjust Y coordinate to new sign convention
                            marker.PositionY = -marker.PositionY;
                        }
                        controller.AddMarker(marker);
                        ImportLinkedData(package, marker.Id, ObjectType.Marker, uri);
                    }
                }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Import exception '{0}'", e.Message));
                }

                try
                {
                    var measurements = package.DeserializeListFromPartXML<Measurement>(sourceLayoutUri, "measurement");
                    foreach (var measurement in measurements)
                    {
                        var uri = String.Format("/measurement_{0}.xml", measurement.Id);
                        measurement.LayoutId = layout.Id;
                        if (measurement.GroupId != null)
                        {
                            measurement.GroupId = this.idMapper.GetNewId(ObjectType.Group, measurement.GroupId.Value);
                        }
                        else
                        {
                            // We need to set this to zero if its not set otherwise the
                            // update fails due to an foreign key constraint errror
                            measurement.GroupId = 0;
                        }

                        // Unlike markers, only version 1 measurements are converted, so a version
                        // 2 measurement keeps both of its Y values.
                        if (exportInfo.ExporterVersion < 2)
                        { 
                            // Adjust Y coordinate to new sign convention
                            measurement.StartY = -measurement.StartY;
                            measurement.EndY = -measurement.EndY;
                        }

                        if (measurement.ViewId != 0)
                        {
                            measurement.ViewId = this.idMapper.GetNewId(ObjectType.View, measurement.ViewId);
                        }
                        measurement.Id = 0;
                        
                        controller.AddMeasurement(measurement);
                        ImportLinkedData(package, measurement.Id, ObjectType.Measurement, uri);
                    }            }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Import exception '{0}'", e.Message));
                }

                try
                {
                    var bscans = package.DeserializeListFromPartXML<BScan>(sourceLayoutUri, "bscan");
                    foreach (var bscan in bscans)
                    {
                        // Built from the original id before Id is reset.
                        var uri = String.Format("/bscan{0}.xml", bscan.Id);
                        bscan.LayoutId = layout.Id;
                        if (bscan.GroupId != null)
                        {
                            bscan.GroupId = this.idMapper.GetNewId(ObjectType.Group, bscan.GroupId.Value);
                        }
                        else
                        {
                            // We need to set this to zero if its not set otherwise the
                            // update fails due to an foreign key constraint errror
                            bscan.GroupId = 0;
                        }
                        if (bscan.ViewId != 0)
                        {
                            bscan.ViewId = this.idMapper.GetNewId(ObjectType.View, bscan.ViewId);
                        }
                        
                        bscan.Id = 0;
                   
                        controller.AddBScan(bscan);
                        ImportLinkedData(package, bscan.Id, ObjectType.BScan, uri);
                    }
                }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Import exception '{0}'", e.Message));
                }

                try
                {
                    var shapes = package.DeserializeListFromPartXML<Shape>(sourceLayoutUri, "shape");

                    foreach (var shape in shapes)
                    {
                        var uri = String.Format("/shape_{0}.xml", shape.Id);
                        shape.LayoutId = layout.Id;
                        if (shape.GroupId != null)
                        {
                            shape.GroupId = this.idMapper.GetNewId(ObjectType.Group, shape.GroupId.Value);
                        }
                        else
                        {
                            // We need to set this to zero if its not set otherwise the
                            // update fails due to an foreign key constraint errror
                            shape.GroupId = 0;
                        }
                        if (shape.ViewId != 0)
                        {
                            shape.ViewId = this.idMapper.GetNewId(ObjectType.View, shape.ViewId);
                        }
                    
                        shape.Id = 0;
                        controller.AddShape(shape);
                        ImportLinkedData(package, shape.Id, ObjectType.Shape, uri);
                    }
                }
                catch (Exception e)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Import exception '{0}'", e.Message));
                }
            }
        }

        /// <summary>
        /// Adds tracks through PlateController with the same group remapping as plates, then
        /// imports each track's linked data from /track_{id}.xml.
        /// </summary>
        private void ImportTracks(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing tracks");
            using (var controller = new PlateController())
            {
                var trackInfoList = package.DeserializeListFromPartXML<TrackInfo>(sourceLayoutUri, "track");
                foreach (var trackInfo in trackInfoList)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing track '{0}'", trackInfo.Name));
                    string uri = String.Format("/track_{0}.xml", trackInfo.Id);
                    trackInfo.LayoutId = layout.Id;
                    if (trackInfo.GroupId != null)
                    {
                        trackInfo.GroupId = this.idMapper.GetNewId(ObjectType.Group, trackInfo.GroupId.Value);
                    }
                    else
                    {
                        // We need to set this to zero if its not set otherwise the
                        // update fails due to an foreign key constraint errror
                        trackInfo.GroupId = 0;
                    }

                    trackInfo.Id = 0;
                    controller.AddTrack(trackInfo);
                    ImportLinkedData(package, trackInfo.Id, ObjectType.Track, uri);
                }
            }
        }

        /// <summary>
        /// Adds a view's layers under the new view id with remapped scan group ids. It then imports
        /// each layer's gate configurations from /viewlayer_{id}.xml, built from the original layer
        /// id. The progress line shows the view's name once per layer.
        /// </summary>
        private void ImportViewLayers(ZENRITIXPackage package, View view, string sourceViewUri)
        {
            using (var controller = new LayoutController())
            {
                var viewLayers = package.DeserializeListFromPartXML<ViewLayer>(sourceViewUri, "viewlayer");
                foreach (var viewLayer in viewLayers)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing view '{0}'", view.Name));
                    var uri = String.Format("/viewlayer_{0}.xml", viewLayer.Id);
                    viewLayer.ScanGroupId = idMapper.GetNewId(ObjectType.ScanGroup, viewLayer.ScanGroupId);
                    viewLayer.ViewId = view.Id;
                    viewLayer.Id = 0;
                    controller.AddViewLayer(viewLayer);

                    this.ImportGateConfigurations(package, viewLayer, uri);                    
                }
            }
        }

        /// <summary>
        /// Adds the layout's views and maps each id, which shapes and LayoutView settings rely on,
        /// then imports each view's layers.
        /// </summary>
        private void ImportViews(ZENRITIXPackage package, Layout layout, string sourceLayoutUri)
        {
            windowManagerService.WaitOutputWriteln("Importing views");
            using (var controller = new LayoutController())
            {
                var views = package.DeserializeListFromPartXML<View>(sourceLayoutUri, "view");
                foreach (var view in views)
                {
                    windowManagerService.WaitOutputWriteln(String.Format("Importing view '{0}'", view.Name));
                    var uri = String.Format("/view_{0}.xml", view.Id);                    
                    var oldViewId = view.Id;
                    view.LayoutId = layout.Id;
                    view.Id = 0;                                 
                    controller.AddView(view);
                    idMapper.MapID(ObjectType.View, oldViewId, view.Id);
                    this.ImportViewLayers(package, view, uri);
                }
            }
        }

        /// <summary>
        /// Rewrites the view id in a LayoutView setting name; names that do not match are left
        /// unchanged. For example, "LayoutView 3" with view 3 imported as 42 becomes "LayoutView
        /// 42". Only the first match in the name is used.
        /// </summary>
        private void RemapLayoutViewSetting(UserSetting userSetting)
        {
            // See if the user setting is for a layout view (i.e. "LayoutView 3"
            Match match = Regex.Match(userSetting.Name, VIEWSETTING_REGEX);
            if (match.Success)
            {
                string userSettingName = match.Groups["Name"].Value;
                int viewId = Int32.Parse(match.Groups["ViewId"].Value, CultureInfo.InvariantCulture);
                // Get the new view ID from the ID mapper
                int newViewId = this.idMapper.GetNewId(ObjectType.View, viewId);

                string newViewSettingName = String.Format("{0} {1}", userSettingName, newViewId);
                userSetting.Name = newViewSettingName;
            }
        }
    }
}
