/*
 * A script editor document that takes its title from a script file's name and installs its own
 * toolbar, bound to itself, each time it becomes the active document. The toolbar's save command
 * asks the script host service to save its active package.
 */
using ActiproSoftware.Text;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Views.Documents;
using Milabex.WPF.Services;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ScriptEditor
{
    public class ScriptEditorViewModel : DocumentItemViewModel
    {
        private ScriptFile scriptFile;
        public ScriptEditorViewModel(ScriptFile scriptFile)
        {
            // Only the file-name part of the URI's original string is used, so "C:\scripts\a.py"
            // becomes the title "a.py".
            this.Title = System.IO.Path.GetFileName(scriptFile.Uri.OriginalString);
            // The document exists before the view does: the script host fills it right after AddDocument.
            editorDocument = new ActiproSoftware.Windows.Controls.SyntaxEditor.EditorDocument();
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            var eAg = ServiceManager.GetService<IEventAggregator>();
            eAg.GetEvent<DocumentItemActivatedEvent>().Subscribe(OnDocumentItemActivated);
            eAg.GetEvent<DocumentItemDeactivatedEvent>().Subscribe(OnDocumentItemDeactivated);
        }

        private void OnDocumentItemDeactivated(DocumentItemEventArgs obj)
        {
        }

        /// <summary>
        /// A new toolbar is built on every activation, and its DataContext is this view model, so
        /// its bindings reach SavePackageCommand.
        /// </summary>
        private void OnDocumentItemActivated(DocumentItemEventArgs obj)
        {
            if (obj.ViewModel == this)
            {
                var tb = new ScriptEditorViewToolbar();
                tb.DataContext = this;
                var windowManager = ServiceManager.GetService<IWindowManagerService>();
                windowManager.SetToolbars(tb);
            }
        }

        private IEditorDocument editorDocument;
        public IEditorDocument EditorDocument
        {
            get { return editorDocument; }
            set { editorDocument = value; }
        }

        public ICommand SavePackageCommand { get; set; }

        /// <summary>
        /// This saves whatever package the script host currently treats as active, which is decided
        /// by the service and not by this document.
        /// </summary>
        private void DoSavePackage(object param)
        {
            var scriptHostService = ServiceManager.GetService<IScriptHostService>();
            scriptHostService.SaveActivePackage();
        }
    }
}
