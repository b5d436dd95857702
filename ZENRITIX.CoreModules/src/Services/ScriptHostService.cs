using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ZENRITIX.Core.Scripting.Facades;
using ZENRITIX.CoreModules.Scripting;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Scripting.Facades;
using ZENRITIX.CoreModules.ViewModels.Documents.ScriptEditor;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Scripting;
using ZENRITIX.Framework.Scripting.Facades;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF.Services;
using Milabex.Text;
using ZENRITIX.Core.ViewModels;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Languages.DotNet.Reflection.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace ZENRITIX.CoreModules.Services
{
    public class ScriptHostService : Service, IScriptHostService
    {
        private const String SCRIPT_CSHARP_EXTENSION = ".cs";

        private const String SCRIPT_XAML_EXTENSION = ".xaml";
        
        private Dictionary<Type, List<IScriptExtension>>    scriptExtensions = new Dictionary<Type, List<IScriptExtension>>();
        private PackageExplorerViewModel                    packageExplorerViewModel;
        private OutputViewerViewModel                       outputViewerViewModel;
        private List<IScriptPackage>                        scriptPackages = new List<IScriptPackage>();
        private IApplicationHost                            applicationHost;

        public InternalScriptPackage ActivePackage { get; private set; }

        public ScriptHostService() : base()
        {
            SubscribeEvents();

            CreateApplicationHost();
        }

        public void OutputWrite(string message)
        {
            outputViewerViewModel.Text += message;
        }

        public void ClearOutput()
        {
            outputViewerViewModel.Text = "";
        }

        private void CreateApplicationHost()
        {
            // Create the application host
            applicationHost = new Host();
        }
        
        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();
        }

        internal void Install()
        {
            outputViewerViewModel = new OutputViewerViewModel();
            ServiceManager.GetService<IWindowManagerService>().RegisterTool(outputViewerViewModel, false);

            packageExplorerViewModel = new PackageExplorerViewModel();
            ServiceManager.GetService<IWindowManagerService>().AddTool(packageExplorerViewModel, true);

            // Load and compile all installed packages

            LoadInstalledPackages();
        }

        private void LoadPackage(string path)
        {
            ActivePackage = PackageLoader.LoadPackage(path);
            packageExplorerViewModel.LoadPackage(ActivePackage);
        }

        internal void Shutdown()
        {
            IParseRequestDispatcher dispatcher = AmbientParseRequestDispatcherProvider.Dispatcher;

            if (dispatcher != null)
            {
                AmbientParseRequestDispatcherProvider.Dispatcher = null;
                dispatcher.Dispose();
            }

            IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository;

            if (repository != null)
            {
                repository.PruneCache();
            }
        }

        internal void Startup()
        {
            AmbientParseRequestDispatcherProvider.Dispatcher = new ThreadedParseRequestDispatcher();
            AmbientAssemblyRepositoryProvider.Repository = new FileBasedAssemblyRepository(ServiceManager.GetService<IFileManagerService>().AssemblyPath);
            DisplayItemClassificationTypeProvider syntaxEditorTypeProvider = new DisplayItemClassificationTypeProvider();
            syntaxEditorTypeProvider.RegisterAll();
        }

        public DocumentItemViewModel OpenScriptFile(ScriptFile scriptFile)
        {
            ScriptEditorViewModel scriptEditorViewModel = new ScriptEditorViewModel(scriptFile);
            ServiceManager.GetService<IWindowManagerService>().AddDocument(scriptEditorViewModel);
            scriptFile.EditorDocument = scriptEditorViewModel.EditorDocument;
            scriptFile.EditorDocument.SetText(scriptFile.Text);

            ActivePackage.AddDocument(scriptFile.EditorDocument);

            return scriptEditorViewModel;
        }

        public void BuildActivePackage()
        {
            if (ActivePackage != null)
            {
                if (ActivePackage.Build(applicationHost))
                {
                    ServiceManager.GetService<IWindowManagerService>().ShowInfo("Package installed");
                }
            }
        }

        public void RegisterExtension<T>(ScriptExtension<T> extension) where T : IExtensible
        {
            int count = 0;

            if (!scriptExtensions.ContainsKey(typeof(T)))
            {
                // Create new item
                scriptExtensions.Add(typeof(T), new List<IScriptExtension>());
            }
            else
            {
                // Remove any item with matching name (overwritten)
                List<IScriptExtension> extensions = ServiceManager.GetService<IScriptHostService>().GetExtensions<T>();
                count = extensions.Count;
                foreach (IScriptExtension extensionItem in extensions)
                {
                    if (extensionItem.Name == extension.Name)
                    {
                        // Removed the extension with the matching name
                        scriptExtensions[typeof(T)].Remove(extensionItem);
                        count--;
                        break;
                    }
                }
            }

            scriptExtensions[typeof(T)].Add(extension);
            count++;

            // Every time a new extension is added, sort the entire list to keep the tree building consistent
            if (count > 1)
            {
                scriptExtensions[typeof(T)].Sort((x, y) => x.Name.CompareTo(y.Name));
            }
        }

        public List<IScriptExtension> GetExtensions<T>() where T : IExtensible
        {
            if (scriptExtensions.ContainsKey(typeof(T)))
            {
                return scriptExtensions[typeof(T)];
            }

            return null;
        }

        private void LoadInstalledPackages()
        {
            // Look through the packages folder and execute each package found
            List<InternalScriptPackage> packages = PackageLoader.EnumeratePackages(ServiceManager.GetService<IFileManagerService>().PackagesPath).ToList();

            foreach (InternalScriptPackage package in packages)
            {
                IScriptPackage scriptPackage = new PackageScriptEngine(applicationHost).ExecutePackage(package);

                if (scriptPackage != null)
                {
                    scriptPackages.Add(scriptPackage);
                }
            }
        }

        public static Asset GetAsset(string path)
        {
            string[] folders = path.Split('/');

            using (LocationController controller = new LocationController())
            {
                ZENRITIX.Data.EF.Location location = controller.GetRootLocation();

                foreach (string folder in folders)
                {
                    location = controller.GetLocation(location, folder);

                    if (location == null)
                    {
                        throw new FrameworkException("Invalid asset path");
                    }
                }

                return new Asset(new AssetScriptFacade(location));
            }
        }
       
        public IApplicationHost GetApplicationHost()
        {
            return applicationHost;
        }

        public ScriptFile AddScriptFile()
        {
            if (ActivePackage == null)
            {
                return null;
            }
            
            AddPackageScriptFileDialogViewModel dlgVm = new AddPackageScriptFileDialogViewModel();

            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog("Add Package Item", "\\Views\\Images\\packages.png", dlgVm);
           
            if (result.HasValue && result.Value)
            {
                string fileUri = string.Format("/{0}", dlgVm.FileName);

                ScriptFile file = new ScriptFile(ActivePackage, new Uri(fileUri, UriKind.Relative), dlgVm.SelectedFileType.FileType);

                // We add directly to the package and do not wait for a successful build
                ActivePackage.AddNewScript(file);

                return file;
            }

            return null;
        }

        public ScriptFile AddReferenceFile()
        {
            if (ActivePackage == null)
            {
                return null;
            }

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title = "Select reference file";
            dlg.Filter = ".Net Assembly | *.dll";
            dlg.CheckFileExists = true;
            
            bool? result = dlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                string fileName = System.IO.Path.GetFileName(dlg.FileName);

                string fileUri = string.Format("/{0}", fileName);

                ScriptFile file = new ScriptFile(ActivePackage, new Uri(fileUri, UriKind.Relative), ScriptFileType.Reference);

                // We add directly to the package and do not wait for a successful build
                ActivePackage.AddReference(file, dlg.FileName);

                return file;
            }

            return null;
        }

        public void RemoveScriptFile(ScriptFile scriptFile)
        {
            ActivePackage.RemoveScript(scriptFile);
        }

        public string GetDefaultFileName(ScriptFileType fileType, string regexPattern, string nameTemplate)
        {
            int index = NameUtil.GetNextNameIndex(ActivePackage.ScriptFiles.Select(s => System.IO.Path.GetFileName(s.Uri.OriginalString)).ToArray(), regexPattern);

            return string.Format(nameTemplate, index); 
        }

        public bool IsValidFileName(ScriptFileType fileType, string fileName)
        {
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                return true;
            }

            return false;
        }

        public void RenameScriptFile(ScriptFile scriptFile, string fileUri)
        {
            if (!DoesFileExist(scriptFile.FileType, fileUri))
            {
                ActivePackage.RenameScript(scriptFile, fileUri);
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning("A file with that name already exists.");
            }
        }

        public bool DoesFileExist(ScriptFileType fileType, string fileUri)
        {
            return ActivePackage.ScriptFiles.Where(s => s.Uri.OriginalString == fileUri).Count() > 0;
        }

        public void NewPackage()
        {
            CheckSaveActivePackage();

            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Title = "New Package";
            dlg.AddExtension = true;
            dlg.Filter = "Package file (*.cpk)|*.cpk";
            dlg.ValidateNames = true;
            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;

            bool? result = dlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                InternalScriptPackage scriptPackage = new InternalScriptPackage(dlg.FileName);

                scriptPackage.Save();

                LoadPackage(dlg.FileName);
            }
        }

        public void OpenPackage()
        {
            CheckSaveActivePackage();

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title = "Open Package";
            dlg.AddExtension = true;
            dlg.Filter = "Package file (*.cpk)|*.cpk";
            dlg.ValidateNames = true;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;

            bool? result = dlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                LoadPackage(dlg.FileName);
            }
        }

        public void SaveActivePackage()
        {
            ActivePackage.Save();
        }

        public void SaveActivePackageAs()
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Title = "New Package";
            dlg.AddExtension = true;
            dlg.Filter = "Package file (*.cpk)|*.cpk";
            dlg.ValidateNames = true;
            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;

            bool? result = dlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                ActivePackage.Path = dlg.FileName;
                ActivePackage.Save();
            }
        }

        private void CheckSaveActivePackage()
        {
        }
    }
}
