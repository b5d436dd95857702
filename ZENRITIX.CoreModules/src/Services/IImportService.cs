/*
 * Contract for a device-specific importer that brings inspection files into an inspection and
 * layout. It identifies its device, file filter and any module it needs, and its flags tell the
 * import wizard which options to offer. It supplies its own wizard configuration page, imports
 * either a list of files or a folder, and creates default views for the resulting scan groups.
 * ImportOptions gathers the wizard's choices into a single value type.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using ZENRITIX.Data.EF;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.Services
{
    /// <summary>
    /// ImportFiles and ImportFolder return nothing; their outcome goes into the ImportResult the
    /// caller passes in. Because ImportOptions is a struct, each call receives a copy, so changes
    /// an importer makes to it never reach the caller. SpecificFileImport decides whether
    /// SourceFiles or SourceFolder applies, and SelectedImporter can hold an importer chosen by
    /// hand.
    /// </summary>
    public interface IImportService
    {
        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        int DeviceId { get; }

        /// <summary>
        /// Gets the file filter.
        /// </summary>
        /// <value>
        /// The file filter.
        /// </value>
        string FileFilter { get; }

        /// <summary>
        /// Gets the device description.
        /// </summary>
        /// <value>
        /// The device description.
        /// </value>
        string DeviceDescription { get; }

        /// <summary>
        /// Imports the files.
        /// </summary>
        /// <param name="inspection">The inspection.</param>
        /// <param name="layout">The layout.</param>
        /// <param name="options">The options.</param>
        /// <param name="filePaths">The file paths.</param>
        /// <param name="result">The import result.</param>
        void ImportFiles(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string[] filePaths, ImportResult result);

        /// <summary>
        /// Imports the folder.
        /// </summary>
        /// <param name="inspection">The inspection.</param>
        /// <param name="layout">The layout.</param>
        /// <param name="options">The options.</param>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="result">The import result.</param>
        void ImportFolder(Inspection inspection, Layout layout, ImportOptions options, ICustomImportOptions customOptions, string folderPath, ImportResult result);


        /// <summary>
        /// Creates the default views.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="scanGroups">The scan groups.</param>
        /// <returns></returns>
        List<View> CreateDefaultViews(Layout layout, List<ScanGroup> scanGroups);

        /// <summary>
        /// Gets the configuration stage.
        /// </summary>
        /// <param name="importDataWizardDialogViewModel">The import data wizard dialog view model.</param>
        /// <returns></returns>
        UserControl GetConfigurationStage(ImportDataWizardDialogViewModel importDataWizardDialogViewModel);
        

        /// <summary>
        /// Gets a value indicating whether [allow folders].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow folders]; otherwise, <c>false</c>.
        /// </value>
        bool AllowFolders { get; }

        /// <summary>
        /// Gets a value indicating whether [allow multiple].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow multiple]; otherwise, <c>false</c>.
        /// </value>
        bool AllowMultiple { get; }

        /// <summary>
        /// Gets a value indicating whether [allow manual tiling].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow manual tiling]; otherwise, <c>false</c>.
        /// </value>
        bool AllowManualTiling { get; }

        /// <summary>
        /// Gets a valeu indicating whether [allow custom origin]
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow custom origin]; otherwise, <c>false</c>.
        /// </value>
        bool AllowCustomOrigin { get; }

        /// <summary>
        /// Gets a value indicating whether to disable the relocation addon
        /// </summary>
        /// <value>
        /// <c>true</c> if [disable relocation]; otherwise, <c>false</c>.
        /// </value>
        bool DisableAutoTile { get; }
        
        /// <summary>
        /// The module that needs to be loaded before this importer can be used
        /// </summary>
        string RequireModule { get; }
    }

    /// <summary>
    /// Defines an options structure for a data import process
    /// </summary>
    public struct ImportOptions
    {
        #region ---===| Import Targets |===---

        /// <summary>
        /// Defines whether to create a new layout for the import or to use an existing one
        /// </summary>
        public bool CreateNewLayout;

        /// <summary>
        /// The name of the new layout (only valid when has been set to true)
        /// </summary>
        public string NewLayoutName;

        /// <summary>
        /// The target layout for the import (only valid when has been set to false)
        /// </summary>
        public Layout SelectedLayout;

        

        #endregion

        #region ---===| Layout Arrangement |===---

        /// <summary>
        /// Defines whether data should be automatically tiled 
        /// </summary>
        public bool AutoTile;

        /// <summary>
        /// Defines the orientation for the layout if autotile is true
        /// </summary>
        public string Orientation;

        /// <summary>
        /// Defines whether to repeat imported data
        /// </summary>
        public bool TileRepeat;

        /// <summary>
        /// Defines how often to repeat imported data if selected.
        /// </summary>
        public int RepeatCount;

        #endregion

        #region ---===| Sorting |===---

        /// <summary>
        /// Defines whether data should be sorted by name for import
        /// </summary>
        public bool SortByFileName;

        /// <summary>
        /// Defines whether data should be sorted by creation date for import
        /// </summary>
        public bool SortByCreationDate;

        /// <summary>
        /// The tile overlap in x direction
        /// </summary>
        public int TileOverlapX;

        /// <summary>
        /// The tile overlap in y direction
        /// </summary>
        public int TileOverlapY;

        /// <summary>
        /// Defines whether to sort data descending
        /// </summary>
        public bool SortDescending;

        #endregion

        #region ---===| Other |===---

        /// <summary>
        /// As a struct field it defaults to false. In a default ImportOptions every flag is false
        /// and every reference, including SelectedLayout, is null.
        /// </summary>
        public bool IncludeSubfolders;

        #endregion

        #region ---===| Import specific options |===---

        /// <summary>
        /// The offset for the crscan data when imported
        /// </summary>
        public Point ImportOffset;

        /// <summary>
        /// Gets or sets if the import is for a certain file
        /// </summary>
        public bool SpecificFileImport;

        /// <summary>
        /// gets or sets the selected importer if manually selected
        /// </summary>
        public IImportService SelectedImporter;

        #endregion

        /// <summary>
        /// The target inspection
        /// </summary>
        public Inspection TargetInspection;

        /// <summary>
        /// The target layout
        /// </summary>
        public Layout TargetLayout;

        /// <summary>
        /// The source files (if SpecificFileImport = true)
        /// </summary>
        public string[] SourceFiles;

        /// <summary>
        /// The target folder (if SpecificFileImport = false)
        /// </summary>
        public string SourceFolder;
    }
}
