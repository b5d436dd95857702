/*
 * Backs a dialog in which the user picks a script file type and a file name before a file is
 * added. The constructor fills in two type choices and selects the first, which through the
 * SelectedFileType setter fills in a default name. Every change of type or name re-runs Validate,
 * which enables adding only when the script host service accepts the name for the selected type.
 * DoAddItem asks the same service whether a file of that type already exists at the '/'-prefixed
 * path; if so it warns and keeps the dialog open, otherwise it closes it with a true result.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ManualInspection;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Services;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.ViewModels.Dialogs
{
    /// <summary>
    /// Holds one selectable script file type: its display name, the type, and the regex pattern and
    /// name template that are passed to GetDefaultFileName.
    /// </summary>
    public class ScriptFileTypeWrapper
    {
        public string Name { get; private set; }
        public ScriptFileType FileType { get; private set; }
        public string RegexPattern { get; private set; }
        public string NameTemplate { get; private set; }

        public ScriptFileTypeWrapper(string name, ScriptFileType fileType, string regexPattern, string nameTemplate)
        {
            this.Name = name;
            this.FileType = fileType;
            this.RegexPattern = regexPattern;
            this.NameTemplate = nameTemplate;
        }
    }

    /// <summary>
    /// View model for dialog that adds a package script file.
    /// </summary>
    public class AddPackageScriptFileDialogViewModel : DialogViewModel
    {
        ScriptFileTypeWrapper selectedFileType;
        public List<ScriptFileTypeWrapper> ScriptFileTypes { get; private set; }

        public ScriptFileTypeWrapper SelectedFileType
        {
            get
            {
                return selectedFileType;
            }
            set
            {
                // The previous type is read before Set replaces the field, so the default-name
                // check can compare the current name with the previous type's default.
                var originalFileType = this.SelectedFileType;

                if (Set(() => SelectedFileType, ref selectedFileType, value))
                {
                    SetDefaultNameForSelectedFileType(originalFileType);

                    Validate();
                }
            }
        }

        private void SetDefaultNameForSelectedFileType(ScriptFileTypeWrapper existingFileType)
        {
            // The name is replaced only on the first selection, when it is blank, or when it still
            // equals the previous type's default; a name the user typed, e.g. Helper.cs, is kept
            // across a type switch.
            if (existingFileType == null || string.IsNullOrWhiteSpace(this.FileName) || 
                this.FileName == ServiceManager.GetService<IScriptHostService>().GetDefaultFileName(existingFileType.FileType, existingFileType.RegexPattern, existingFileType.NameTemplate))
            {
                this.FileName = ServiceManager.GetService<IScriptHostService>().GetDefaultFileName(SelectedFileType.FileType, SelectedFileType.RegexPattern, SelectedFileType.NameTemplate);
            }
        }

        public AddPackageScriptFileDialogViewModel()
        {
            LoadScriptFileTypes();

            Validate();
        }

        private void LoadScriptFileTypes()
        {
            ScriptFileTypes = new List<ScriptFileTypeWrapper>();

            // Each pattern captures digits in a named group "index" and each template has a {0}
            // slot; both go to GetDefaultFileName.
            ScriptFileTypes.Add(new ScriptFileTypeWrapper(
                "CSharp class", ScriptFileType.CSharp,
                "(Class(?<index>[0-9]+?).cs)", "Class{0}.cs"));

            ScriptFileTypes.Add(new ScriptFileTypeWrapper(
                "XAML view", ScriptFileType.XAML,
                "(View(?<index>[0-9]+?).xaml)", "View{0}.xaml"));

            // Assigning through the setter with no previous type always sets FileName to the first
            // type's default and runs Validate.
            this.SelectedFileType = ScriptFileTypes[0];
        }

        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Validation runs only when the name actually changed.
                if (Set(() => FileName, ref fileName, value))
                {
                    Validate();
                }
            }
        }

        public ICommand AddItemCommand { get; private set; }

        public void DoAddItem(object param)
        {
            // The existence check uses the name with a leading slash, e.g. "Class1.cs" becomes
            // "/Class1.cs".
            string uriPath = GetUriPath(FileName);

            if (ServiceManager.GetService<IScriptHostService>().DoesFileExist(selectedFileType.FileType, uriPath))
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning(
                    string.Format("A file with the name '{0}' already exists.\r\nPlease give a unique name to the item you " +
                    "are adding.", FileName));
                // DialogResult stays unset, so the dialog remains open for the user to enter
                // another name.
                return;
            }
            
            DialogResult = true;
            DoCloseDialog(null);
        }

        public string GetUriPath(string fileName)
        {
            return string.Format("/{0}", fileName);
        }

        private bool isAddEnabled;
        public bool IsAddEnabled
        {
            get
            {
                return this.isAddEnabled;
            }
            set
            {
                Set(() => IsAddEnabled, ref this.isAddEnabled, value);
            }
        }

        public void Validate()
        {
            // With no selected type the button is disabled; otherwise the script host service
            // decides whether the name is valid for that type.
            if (SelectedFileType != null && 
                ServiceManager.GetService<IScriptHostService>().IsValidFileName(selectedFileType.FileType, this.FileName))
            {
                this.IsAddEnabled = true;
            }
            else
            {
                this.IsAddEnabled = false;
            }
        }
    }
}
