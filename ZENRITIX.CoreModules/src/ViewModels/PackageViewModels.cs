/*
 * Builds the tree nodes for a script package. PackageViewModel is the root: a folder with no
 * parent that loads one script-file node per file in its package. Script-file nodes open, rename
 * and delete their file through IScriptHostService. Each one remembers the editor it opened in
 * ViewDocument and clears it when a DocumentItemClosedEvent reports that editor closed.
 * Package-level handlers add files, and pass open, new, save and save-as requests to the same
 * service.
 */
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System.IO;


namespace ZENRITIX.CoreModules.ViewModels
{
    public class PackageFolderViewModel : TreeViewItemViewModel
    {
        public InternalScriptPackage ScriptPackage { get; private set; }
        private string name;

        public override string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        /// <summary>
        /// Package folders have no database identity, so the Id is fixed at zero.
        /// </summary>
        public override int Id
        {
            get { return 0; }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.PackageFolder; }
        }

        public PackageFolderViewModel(InternalScriptPackage package, PackageFolderViewModel parent) : base(parent, true)
        {
            this.ScriptPackage = package;
        }

        /// <summary>
        /// Adds one child node per script file, in the package's order, each with this folder as
        /// its parent.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var script in ScriptPackage.ScriptFiles)
            {
                Children.Add(new PackageScriptFileViewModel(script, this));
            }
        }
        
    }

    public class PackageScriptFileViewModel : TreeViewItemViewModel, IHasDocument
    {
        public ScriptFile ScriptFile { get; private set; }

        public PackageScriptFileViewModel(ScriptFile scriptFile, PackageFolderViewModel parent) : base(parent, false)
        {
            ScriptFile = scriptFile;
            // Subscribes at construction so that closing the editor from anywhere resets this
            // node's document reference.
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<DocumentItemClosedEvent>().Subscribe(OnDocumentItemClosed);
        }

        private void OnDocumentItemClosed(DocumentItemEventArgs obj)
        {
            // Only the document this node opened is forgotten; other closed documents are ignored.
            if(ReferenceEquals(obj.ViewModel, ViewDocument))
            {
                ViewDocument = null;
            }
        }

        public override string Name
        {
            // Derived from the last segment of the file's URI. It has no setter, so a rename must
            // raise the change notification itself.
            get { return System.IO.Path.GetFileName(ScriptFile.Uri.OriginalString); }
        }

        public override int Id
        {
            get { return 0; }
        }

        public override ObjectType ObjectType
        {
            get { return  ObjectType.PackageScriptFile; }
        }

        public ICommand OpenScriptFileCommand { get; private set; }

        private void DoOpenScriptFile(object param)
        {
            OpenDocument();
        }

        public ICommand RenameScriptFileCommand { get; private set; }
        private void DoRenameScriptFile(object param)
        {
            RenameDocument();
        }

        public ICommand DeleteScriptFileCommand { get; private set; }
        private void DoDeleteScriptFile(object param)
        {
            DeleteDocument();
        }

        /// <summary>
        /// The first call opens an editor; later calls bring the existing one forward instead of
        /// opening a duplicate.
        /// </summary>
        public void OpenDocument()
        {
            if (ViewDocument == null)
            {
                ViewDocument = ServiceManager.GetService<IScriptHostService>().OpenScriptFile(ScriptFile);
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ActivateDocument(ViewDocument);
            }
        }

        public void RenameDocument()
        {
            var vm = new RenameItemDialogViewModel();
            vm.ItemName = System.IO.Path.GetFileName(ScriptFile.Uri.OriginalString);
            var dialogResult = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Rename_script"), "Views/Images/document.png", vm);
            // The dialog result is nullable; only an explicit true applies the rename.
            if(dialogResult.HasValue && dialogResult.Value == true)
            {
                // Builds a root-relative URI from the entered name. For example, "init.py" becomes
                // "/init.py".
                var newUri =  string.Format("/{0}", vm.ItemName);
                ServiceManager.GetService<IScriptHostService>().RenameScriptFile(ScriptFile, newUri);
                // Name reads from ScriptFile.Uri, so bindings are told to reread it after the
                // service has renamed the file.
                NotifyPropertyChanged(() => Name);
                if (ViewDocument != null)
                {
                    // Keeps an already open editor's title in line with the new file name.
                    ViewDocument.Title = vm.ItemName;
                }
            }
        }

        public void DeleteDocument()
        {
            var name = System.IO.Path.GetFileName(ScriptFile.Uri.OriginalString);
            // Nothing is removed unless the user confirms.
            if (ServiceManager.GetService<IWindowManagerService>().Confirm(string.Format("'{0}' will be deleted permanently.", name)))
            {
                ServiceManager.GetService<IScriptHostService>().RemoveScriptFile(ScriptFile);
                // After the service removes the file, the node also removes itself from its
                // parent's children so the tree stops showing it.
                Parent.Children.Remove(this);
            }
        }
    }

    public class PackageViewModel : PackageFolderViewModel
    {
        /// <summary>
        /// The root passes a null parent and loads its children right away.
        /// </summary>
        public PackageViewModel(InternalScriptPackage scriptPackage) : base(scriptPackage, null)
        {
            LoadChildren();
        }

        public override string Name
        {
            // Shows the package path without folder or extension. For example, "scripts/tools.pkg"
            // shows as "tools".
            get { return System.IO.Path.GetFileNameWithoutExtension(ScriptPackage.Path); }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.Package; }
        }

        public ICommand AddScriptFileCommand { get; private set; }

        private void DoAddScriptFile(object param)
        {
            var scriptFile = ServiceManager.GetService<IScriptHostService>().AddScriptFile();
            if(scriptFile != null)
            {
                // A new node is added only when the service returns a file; a null result leaves
                // the tree unchanged.
                var viewModel = new PackageScriptFileViewModel(scriptFile, this);
                Children.Add(viewModel);
            }
        }

        public ICommand OpenPackageCommand { get; private set; }

        private void DoOpenPackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().OpenPackage();
        }

        public ICommand NewPackageCommand { get; private set; }

        private void DoNewPackage(object param)
        {            
            ServiceManager.GetService<IScriptHostService>().NewPackage();
        }

        public ICommand SavePackageCommand { get; private set; }

        private void DoSavePackage(object param)
        {
            ServiceManager.GetService<IScriptHostService>().SaveActivePackage();
        }

        public ICommand SavePackageAsCommand { get; private set; }

        private void DoSavePackageAs(object param)
        {
            ServiceManager.GetService<IScriptHostService>().SaveActivePackageAs();
            // Assigning Name runs the inherited folder setter, which raises the change
            // notification. The getter still derives its text from ScriptPackage.Path.
            Name = System.IO.Path.GetFileName(ServiceManager.GetService<IScriptHostService>().ActivePackage.Path);
        }
    }
}
