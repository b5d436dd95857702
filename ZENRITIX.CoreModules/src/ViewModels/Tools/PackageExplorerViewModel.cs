/*
 * Drives the package explorer tool pane by showing the loaded script package as the single root of
 * a tree and turning each command into a call on IScriptHostService. LoadPackage must run before
 * the file commands, because adding, opening, renaming and deleting script files all go through
 * PackageViewModel and its Children. Commands that target one file find it through
 * SelectedScriptFile, which returns the index of the first child flagged IsMultiSelected. They
 * then call that child's own OpenDocument, RenameDocument or DeleteDocument.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class PackageExplorerViewModel : ToolItemViewModel
    {
        /// <summary>
        /// Backing field for PackageViewModel; SelectedScriptFile reads it directly instead of
        /// going through the property.
        /// </summary>
        PackageViewModel packageViewModel;

        public PackageViewModel PackageViewModel
        {
            get
            {
                return this.packageViewModel;
            }

            set
            {
                Set(() => this.PackageViewModel, ref this.packageViewModel, value);
            }
        }

        /// <summary>
        /// LoadPackage leaves exactly one node here, the package itself, which gives the tree a
        /// single root.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> RootNodes { get; } = new ObservableCollection<TreeViewItemViewModel>();

        public PackageExplorerViewModel()
        {

            ConfigureWindow();
        }

        void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Package_Explorer");
            // Docks on the left by default and shares the LEFT_UPPER_TOOLS group with other tools
            // using that name.
            DefaultDock = Milabex.WPF.Core.DockLocation.Left;
			
			DockGroup = "LEFT_UPPER_TOOLS";

        }
        internal void LoadPackage(InternalScriptPackage package)
        {
            // The new PackageViewModel replaces the old one, and the root list is cleared before
            // the add, so a reload does not leave the previous package's node in the tree.
            PackageViewModel = new PackageViewModel(package);
            RootNodes.Clear();
            RootNodes.Add(this.PackageViewModel);
			RaisePropertyChanged("RootNodes");
        }
		
		//command that opens a package
		public ICommand OpenPackageCommand { get; private set; }

        //handler
        private void DoOpenPackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().OpenPackage();
        }
		
		//command that creates a new package
        public ICommand NewPackageCommand { get; private set; }

        //handler
        private void DoNewPackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().NewPackage();
        }
		
		//command that saves the package
        public ICommand SavePackageCommand { get; private set; }

        //handler
        private void DoSavePackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().SaveActivePackage();
        }
		
		//command that saves the package at a location
        public ICommand SavePackageAsCommand { get; private set; }
        //handler
        private void DoSavePackageAs(object param)
        {
            // After Save As, the shown name is refreshed from the file name of the active
            // package's new path, so a path ending in \demo.pkg shows demo.pkg.
            ServiceManager.GetService<IScriptHostService>().SaveActivePackageAs();//save package function
            PackageViewModel.Name = System.IO.Path.GetFileName(ServiceManager.GetService<IScriptHostService>().ActivePackage.Path);
        }
		
		//command that adds a script file to the package
        public ICommand AddScriptFileCommand { get; private set; }
        //handler
        private void DoAddScriptFile(object param)
        {
            ScriptFile newScript = ServiceManager.GetService<IScriptHostService>().AddScriptFile();
            // A null result means the service added no file, and the tree stays unchanged;
            // otherwise the new node is appended under the package, with the package as its
            // parent.
            if(newScript != null)
            { 
                PackageScriptFileViewModel scriptViewModel = new PackageScriptFileViewModel(newScript, this.PackageViewModel);
                PackageViewModel.Children.Add(scriptViewModel);
            }
        }
		
		//command that adds a dll reference to the package
        public ICommand AddReferenceCommand { get; private set; }
        //handler
        private void DoAddReference(object param)
        {
            // Reference files reuse the script file node type, so they sit in the same Children
            // list and the index-based commands reach them too.
            ScriptFile newScript = ServiceManager.GetService<IScriptHostService>().AddReferenceFile();
            if (newScript != null)
            {
                PackageScriptFileViewModel scriptViewModel = new PackageScriptFileViewModel(newScript, this.PackageViewModel);
                PackageViewModel.Children.Add(scriptViewModel);
            }
        }
		
		//command that opens a script file
        public ICommand OpenScriptFileCommand { get; private set; }
        //handler
        private void DoOpenScriptFile(object param)
        {
            // A result of -1, meaning nothing is flagged, makes the command do nothing.
            int selectedScriptFile = SelectedScriptFile();
            if (selectedScriptFile >= 0)
            {
                // The cast matches the one SelectedScriptFile applies, so every child is expected
                // to be a PackageScriptFileViewModel.
                PackageScriptFileViewModel selectedFileViewModel = (PackageScriptFileViewModel)PackageViewModel.Children[selectedScriptFile];
                selectedFileViewModel.OpenDocument();
            }
        }
		
		//command that renames a script file
        public ICommand RenameScriptFileCommand { get; private set; }
        //handler
        private void DoRenameScriptFile(object param)
        {
            int selectedScriptFile = SelectedScriptFile();
            if (selectedScriptFile >= 0)
            {
                PackageScriptFileViewModel selectedFileViewModel = (PackageScriptFileViewModel)PackageViewModel.Children[selectedScriptFile];
                selectedFileViewModel.RenameDocument();
            }
        }
		
		//command that builds the package
        public ICommand BuildPackageCommand { get; set; }
        //handler
        private void DoBuildPackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().BuildActivePackage();
        }

        //command that deletes a script file
        public ICommand DeleteScriptFileCommand { get; private set; }
        //handler
        private void DoDeleteScriptFile(object param)
        {
            int selectedScriptFile = SelectedScriptFile();
            if (selectedScriptFile >= 0)
            {
                PackageScriptFileViewModel selectedFileViewModel = (PackageScriptFileViewModel)PackageViewModel.Children[selectedScriptFile];
                selectedFileViewModel.DeleteDocument();
            }
        }

        //helper function to get the index of selected Script File
        int SelectedScriptFile()
        {
            // Returns the index of the first child with IsMultiSelected set, or -1; with children
            // [a, b, c] where b and c are flagged, the result is 1, so only the first flagged file
            // is acted on.
            int result = -1;
            int index = 0;
            //only select packages if there are packages to select
            if (PackageViewModel.Children.Count > 0)
            {
                foreach (var scriptFile in packageViewModel.Children)
                    {
                    if (((PackageScriptFileViewModel)scriptFile).IsMultiSelected)
                    {
                        result = index;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }
    }
}
