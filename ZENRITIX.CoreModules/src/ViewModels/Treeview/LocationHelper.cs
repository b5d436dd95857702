/*
 * Carries out the tree's context-menu actions: it adds, renames, removes, imports and exports
 * plants, folders, assets, components, inspections, layouts, scans and document folders. Most
 * actions follow one sequence: show a dialog or confirmation through the window manager service,
 * save the change through a short-lived data controller in a using block, then change the matching
 * view model node. New nodes go through one shared rule so that a parent that has not loaded its
 * children is not left with a partial list. Removals of locations and inspections run the database
 * work on a background task behind a wait message and change the tree only after that task
 * completes.
 */
using System;
using System.Threading.Tasks;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels.Treeview
{
    public static class LocationHelper
    {
        #region Private Methods

        /// <summary>
        /// Adds a node that was built from an already-saved record. If the parent still holds its
        /// lazy-load placeholder, the passed child is dropped and the parent loads its own children
        /// instead. Each caller saves the record before this call, so that load runs after the
        /// save. The parent is expanded in both cases so the new item is visible.
        /// </summary>
        private static void AddChildToTree(TreeViewItemViewModel parent, TreeViewItemViewModel child)
        {
            if (parent.HasDummyChild)
                parent.LazyLoadChildren();
            else
                parent.Children.Add(child);

            parent.IsExpanded = true;
        }

        /// <summary>
        /// Walks up from the node's parent and returns the first ancestor whose runtime type equals
        /// the given type exactly, so a subclass of that type does not match. It returns null when
        /// the root is reached without a match. The walk beyond the direct parent is handed to that
        /// parent's own FindParentModel.
        /// </summary>
        private static TreeViewItemViewModel FindParentModel(TreeViewItemViewModel node, Type type)
        {
            // A node with no parent is the root, so there is no ancestor to search.
            if (node.Parent == null)
                return null;

            if (node.Parent.GetType() == type)
                return node.Parent;
            else
                return node.Parent.FindParentModel(type);
        }

        #endregion
        #region Add

        /// <summary>
        /// Asks for a name and saves a folder under the given location, then updates the tree with
        /// the same placeholder rule as AddChildToTree, written out inline.
        /// </summary>
        public static void AddFolder(LocationViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            // ShowDialog returns a nullable bool; a null result is treated as a cancel, so nothing
            // is saved unless the dialog returns true.
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Folder"),
                "Views/Images/folder.png", dialog) ?? false)
            {
                using (var locationController = new LocationController())
                {
                    var folder = new Location()
                    {
                        ParentId = parent.Id,
                        Type = (int)ObjectType.Folder,
                        Name = dialog.LocationName
                    };
                    // The record is saved before the tree is touched, so a lazy load of the
                    // parent's children happens after the save.
                    locationController.AddLocation(folder);
                    if (parent.HasDummyChild)
                        parent.LazyLoadChildren();
                    else
                        parent.Children.Add(new LocationViewModel(folder, parent, true));

                    parent.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Same flow as AddComponent but with the asset type and icon; the name prompt and the
        /// saving are shared through AddLocation.
        /// </summary>
        public static void AddAsset(LocationViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Asset"),
                "Views/Images/equipment.png", dialog) ?? false)
                AddLocation(parent, dialog.LocationName, ObjectType.Asset);
        }

        public static void AddComponent(LocationViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Component"),
                "Views/Images/component.png", dialog) ?? false)
                AddLocation(parent, dialog.LocationName, ObjectType.Component);
        }

        /// <summary>
        /// Saves a Location of the given type under the parent's Id and then shows it in the tree.
        /// Like AddFolder, it adds the node only when the parent's children are already loaded;
        /// otherwise the parent reloads them itself.
        /// </summary>
        private static void AddLocation(LocationViewModel parent, string name, ObjectType locationType)
        {
            using (var locationController = new LocationController())
            {
                var location = new Location()
                {
                    ParentId = parent.Id,
                    Type = (int)locationType,
                    Name = name
                };
                locationController.AddLocation(location);
                if (parent.HasDummyChild)
                    parent.LazyLoadChildren();
                else
                    parent.Children.Add(new LocationViewModel(location, parent, true));

                parent.IsExpanded = true;
            }
        }

        #endregion

        #region Rename

        /// <summary>
        /// Writes the new name onto the view model, then passes the view model's underlying
        /// Location entity to the controller to persist it. If the dialog is cancelled, neither the
        /// name nor the database is changed.
        /// </summary>
        public static void RenameLocation(LocationViewModel location)
        {
            var dialog = new RenameItemDialogViewModel()
            {
                ItemName = location.Name
            };
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_Location"),
                "Views/Images/document.png", dialog) ?? false)
            {
                using (var locationProvider = new LocationController())
                {
                    location.Name = dialog.ItemName;
                    locationProvider.UpdateLocation(location.Location);
                }
            }
        }

        /// <summary>
        /// Persists the new scan name, then publishes ScanRenamedEvent with the scan entity so that
        /// other subscribers can react. The event is published only after UpdateScan returns.
        /// </summary>
        public static void RenameScan(ScanViewModel scan)
        {
            var dialog = new RenameItemDialogViewModel()
            {
                ItemName = scan.Name
            };
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_Scan"),
                "Views/Images/document.png", dialog) ?? false)
            {
                using (var scanProvider = new ScanController())
                {
                    scan.Name = dialog.ItemName;
                    scanProvider.UpdateScan(scan.Scan);
                    ServiceManager.GetService<IEventAggregator>().GetEvent<ScanRenamedEvent>().Publish(new ScanEventArgs(scan.Scan));
                }
            }
        }

        /// <summary>
        /// Same rename flow for an inspection: the view model name is set first, then the
        /// underlying Inspection entity is passed to the controller.
        /// </summary>
        public static void RenameInspection(InspectionViewModel inspection)
        {
            var dialog = new RenameItemDialogViewModel()
            {
                ItemName = inspection.Name
            };
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_Inspection"),
                "Views/Images/document.png", dialog) ?? false)
            {
                using (var provider = new InspectionController())
                {
                    inspection.Name = dialog.ItemName;
                    provider.UpdateInspection(inspection.Inspection);
                }
            }
        }

        /// <summary>
        /// Same rename flow for a layout, saved through a LayoutController.
        /// </summary>
        public static void RenameLayout(LayoutViewModel layout)
        {
            var dialog = new RenameItemDialogViewModel()
            {
                ItemName = layout.Name
            };
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_Layout"),
                "Views/Images/document.png", dialog) ?? false)
            {
                using (var provider = new LayoutController())
                {
                    layout.Name = dialog.ItemName;
                    provider.UpdateLayout(layout.Layout);
                }
            }
        }

        #endregion

        #region ContextMenu

        #region Plant

        /// <summary>
        /// Creates a plant under the given location. Besides the name, the new record gets a fixed
        /// latitude, a fixed longitude and a default zoom of 2 before it is saved.
        /// </summary>
        public static void AddPlant(LocationViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Plant"),
                "Views/Images/plant.png", dialog) ?? false)
            {
                using (var locationController = new LocationController())
                {
                    var location = new Location()
                    {
                        ParentId = parent.Id,
                        Type = (int)ObjectType.Plant,
                        Name = dialog.LocationName,
                        Latitude = 35.746f,
                        Longitude = 6.328f,
                        DefaultZoom = 2
                    };
                    locationController.AddLocation(location);
                    AddChildToTree(parent, new LocationViewModel(location, parent, true));
                }
            }
        }

        #endregion
        #region Inspection

        /// <summary>
        /// Saves a new inspection under the location, adds its node, then asks the file manager
        /// service to create the inspection's data folder. The folder step runs after
        /// AddInspection, so it receives the saved entity.
        /// </summary>
        public static void AddInspection(LocationViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Inspection"),
                "Views/Images/inspection.png", dialog) ?? false)
            {
                using (var provider = new InspectionController())
                {
                    var inspection = new Inspection() { LocationId = parent.Id, Name = dialog.LocationName };
                    provider.AddInspection(inspection);
                    AddChildToTree(parent, new InspectionViewModel(inspection, parent));
                    ServiceManager.GetService<IFileManagerService>().CreateInspectionDataFolder(inspection);
                }
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// The layout record belongs to the inspection, since its InspectionId is the inspection's
        /// Id, but the tree node is placed under the inspection's layout folder and not directly
        /// under the inspection.
        /// </summary>
        public static void AddLayout(InspectionViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Layout"),
                "Views/Images/layout.png", dialog) ?? false)
            {
                using (var provider = new LayoutController())
                {
                    var layout = new Layout() { InspectionId = parent.Id, Name = dialog.LocationName };
                    provider.AddLayout(layout);
                    AddChildToTree(parent.InspectionLayoutFolder, new LayoutViewModel(layout, parent.InspectionLayoutFolder));
                }
            }
        }

        /// <summary>
        /// Called from the layout folder node itself: the folder's parent supplies the inspection
        /// Id, while the folder is the node the new layout is attached to.
        /// </summary>
        public static void AddLayout(InspectionLayoutFolderViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Layout"),
                "Views/Images/layout.png", dialog) ?? false)
            {
                using (var provider = new LayoutController())
                {
                    var layout = new Layout() { InspectionId = parent.Parent.Id, Name = dialog.LocationName };
                    provider.AddLayout(layout);
                    AddChildToTree(parent, new LayoutViewModel(layout, parent));
                }
            }
        }

        public static void ViewLocation(LocationViewModel location)
        {

        }

        public static void ViewInspection(InspectionViewModel inspection)
        {

        }

        /// <summary>
        /// Delegates to the layout view model, passing on the requested view.
        /// </summary>
        public static void ViewLayout(LayoutViewModel layout, View view)
        {
            layout.ShowDocument(view);
        }

        /// <summary>
        /// Delegates to the scan view model to open its document.
        /// </summary>
        public static void ViewScan(ScanViewModel scan)
        {
            scan.ShowDocument();
        }

        #endregion
        #region Document

        /// <summary>
        /// Nested folder under another document folder: ParentType is DocumentFolder, and together
        /// with ParentId it tells the record which kind of parent the Id refers to.
        /// </summary>
        public static void AddDocumentFolder(DocumentFolderViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Document_Folder"),
                "Views/Images/Toolbar/folder_add.png", dialog) ?? false)
            {
                using (var provider = new DocumentController())
                {
                    var folder = new DocumentFolder() { ParentId = parent.Id, ParentType = (int)ObjectType.DocumentFolder, Name = dialog.LocationName };
                    provider.AddFolder(folder);
                    AddChildToTree(parent, new DocumentFolderViewModel(parent, folder));
                }
            }
        }

        /// <summary>
        /// Top-level document folder of an inspection: the same record shape, but ParentType marks
        /// ParentId as an inspection Id.
        /// </summary>
        public static void AddDocumentFolder(InspectionDocumentFolderViewModel parent)
        {
            var dialog = new AddLocationDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_Document_Folder"),
                "Views/Images/Toolbar/folder_add.png", dialog) ?? false)
            {
                using (var provider = new DocumentController())
                {
                    var folder = new DocumentFolder() { ParentId = parent.Id, ParentType = (int)ObjectType.Inspection, Name = dialog.LocationName };
                    provider.AddFolder(folder);
                    AddChildToTree(parent, new DocumentFolderViewModel(parent, folder));
                }
            }
        }

        #endregion
        #region Remove

        /// <summary>
        /// The asset, folder and plant removals differ only in their confirmation text; each passes
        /// the node to RemoveLocation only after the user confirms.
        /// </summary>
        public static void RemoveAsset(LocationViewModel asset)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_asset")))
            {
                RemoveLocation(asset);
            }
        }

        public static void RemoveFolder(LocationViewModel folder)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_folder")))
            {
                RemoveLocation(folder);
            }
        }

        public static void RemovePlant(LocationViewModel plant)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_plant")))
            {
                RemoveLocation(plant);
            }
        }

        /// <summary>
        /// The wait message is shown and the inspection's documents are closed before the delete
        /// starts. RemoveInspection then runs on a thread-pool task so the window stays responsive.
        /// After the await, work resumes on the caller's context, which for a WPF UI-thread call
        /// lets it change the tree's Children collection and hide the wait message.
        /// </summary>
        public async static void RemoveInspection(InspectionViewModel inspection)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_inspection")))
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Removing inspection", false, false, true);
                inspection.CloseDocuments(false);

                await Task.Run(() =>
                {
                    using (var provider = new InspectionController())
                    {
                        provider.RemoveInspection(inspection.Inspection);
                    }
                });

                inspection.Parent.Children.Remove(inspection);
                ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
            }
        }

        /// <summary>
        /// Closes the scan's open documents, deletes the record and removes the node. It then finds
        /// the enclosing InspectionViewModel and tells it to drop the scan from its layouts. That
        /// lookup starts from the scan's own Parent link, so it needs an InspectionViewModel
        /// somewhere above the scan.
        /// </summary>
        public static void RemoveScan(ScanViewModel scan)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_scan")))
            {
                scan.CloseDocuments(false);

                using (var scanProvider = new ScanController())
                {
                    scanProvider.RemoveScan(scan.Scan);
                    scan.Parent.Children.Remove(scan);
                }

                ((InspectionViewModel)FindParentModel(scan, typeof(InspectionViewModel))).RemoveScanFromLayouts(scan.Scan);
            }
        }

        /// <summary>
        /// Shared by the asset, folder and plant removals. It follows the same sequence as
        /// RemoveInspection: show the wait message, close the open documents, delete on a
        /// background task, then remove the node and hide the message once the task finishes.
        /// </summary>
        private async static void RemoveLocation(LocationViewModel location)
        {
            ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Removing location", false, false, true);

            location.CloseDocuments(false);

            await Task.Run(() =>
            {
                using (var locationProvider = new LocationController())
                {
                    locationProvider.RemoveLocation(location.Location);
                }
            });

            location.Parent.Children.Remove(location);
            ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
        }

        /// <summary>
        /// Unlike the location and inspection removals, the delete runs synchronously on the
        /// calling thread with no wait message. The node is removed after the controller has been
        /// disposed.
        /// </summary>
        public static void RemoveDocumentFolder(DocumentFolderViewModel folder)
        {
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(TranslationManager.Instance.Translate("Confirm_remove_document_folder")))
            {
                using (var provider = new DocumentController())
                {
                    provider.RemoveFolder(folder.DocumentFolder);
                }

                folder.Parent.Children.Remove(folder);
            }
        }
 
        #endregion

        #region Import

        /// <summary>
        /// The dialog performs the file import itself; only a successful import produces a
        /// ManagedDocument that points at the imported file Id and belongs to this folder. The
        /// early return keeps a successful import from reaching the failure warning.
        /// </summary>
        public static void ImportDocument(DocumentFolderViewModel parent)
        {
            var dialog = new ImportDocumentDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Import_Document"),
            "Views/Images/Toolbar/folder_go.png", dialog) ?? false)
            {
                if (dialog.ImportSuccesfull)
                {
                    var doc = new ManagedDocument() { FileId = dialog.ImportedFileId, Name = dialog.ImportedFileName, ParentId = parent.Id, ParentType = (int)ObjectType.DocumentFolder };
                    using (var provider = new DocumentController())
                    {
                        provider.AddDocument(doc);
                    }

                    AddChildToTree(parent, new DocumentViewModel(parent, doc));
                    return;
                }
                // A failed import shows a warning only when the dialog captured an exception
                // message; with an empty message the dialog simply closes with no feedback.
                if (!string.IsNullOrEmpty(dialog.ExceptionMessage))
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("Import_failed") + "\r\n" + dialog.ExceptionMessage);
            }
        }

        /// <summary>
        /// Same as the folder overload, except that ParentType marks the document as belonging
        /// directly to an inspection.
        /// </summary>
        public static void ImportDocument(InspectionDocumentFolderViewModel parent)
        {
            var dialog = new ImportDocumentDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Import_Document"),
            "Views/Images/Toolbar/folder_go.png", dialog) ?? false)
            {
                if (dialog.ImportSuccesfull)
                {
                    var doc = new ManagedDocument() { FileId = dialog.ImportedFileId, Name = dialog.ImportedFileName, ParentId = parent.Id, ParentType = (int)ObjectType.Inspection };
                    using (var provider = new DocumentController())
                    {
                        provider.AddDocument(doc);
                    }

                    AddChildToTree(parent, new DocumentViewModel(parent, doc));
                    return;
                }
                if (!string.IsNullOrEmpty(dialog.ExceptionMessage))
                    ServiceManager.GetService<IWindowManagerService>().ShowWarning(TranslationManager.Instance.Translate("Import_failed") + "\r\n" + dialog.ExceptionMessage);
            }
        }

        /// <summary>
        /// Starts the import wizard for the whole inspection; passing null as the layout argument
        /// leaves no layout chosen.
        /// </summary>
        public static void ImportData(InspectionViewModel inspection)
        {
            ServiceManager.GetService<IImportManagerService>().StartImportWizard(inspection.Inspection, null);
        }

        /// <summary>
        /// Looks up the enclosing InspectionViewModel so the wizard gets both the inspection and
        /// the layout to import into.
        /// </summary>
        public static void ImportData(LayoutViewModel layout)
        {
            InspectionViewModel insp = (InspectionViewModel)layout.FindParentModel(typeof(InspectionViewModel));

            ServiceManager.GetService<IImportManagerService>().StartImportWizard(insp.Inspection, layout.Layout);
        }
        #endregion
        #region Export

        /// <summary>
        /// ExportInspectionStartedEvent is published before the dialog opens, so subscribers are
        /// told even when the user then cancels the export. The export itself runs synchronously
        /// with the file name and A-scan option chosen in the dialog.
        /// </summary>
        public static void ExportInspection(InspectionViewModel inspection)
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ExportInspectionStartedEvent>().Publish(new ExportInspectionStartedEventArgs(inspection.Inspection));

            var dialog = new ExportInspectionDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Export_Inspection"),
                "Views/Images/Toolbar/Export.png", dialog) ?? false)
            {
                var expInspection = new Services.Exporters.InspectionExporter();
                expInspection.Export(inspection.Inspection, dialog.Filename, dialog.IncludeAScans);
            }
        }

       /// <summary>
       /// Reads the file chosen in the dialog and imports an inspection from it into the given
       /// location through InspectionImporter. Nothing here adds a node to the tree.
       /// </summary>
       public static void ImportInspection(LocationViewModel location)
        {
            var dialog = new ViewModels.Documents.Dialogs.ImportInspectionDialogViewModel();
            if (ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Import_Inspection"),
                "Views/Images/Toolbar/Export.png", dialog) ?? false)
            {
                var expInspection = new Services.Importers.InspectionImporter();
                expInspection.Import(location.Location, dialog.Filename);
            }
        }


        #endregion
        #endregion
    }
}
