/*
 * Shows and manages the documents attached to the currently selected object. New attachments come
 * from a file chosen in a dialog or from webcam snapshots. Each one is imported through
 * IFileManagerService and stored with a DocumentController as a ManagedDocument whose ParentId and
 * ParentType point back at SelectedObject, then added to Attachments. Removing, opening and
 * editing notes act on SelectedAttachment. The webcam handler is attached lazily in
 * OnToolItemActivated, because the webcam service may not be registered yet when this view model
 * is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Documents;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.Collections;
using AForge.Video;
using System.Drawing.Imaging;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class AttachmentViewerViewModel : ToolItemViewModel
    {
        #region Variables
        IWebcamManagerService webcamManagerService;
        IHasAttachments selectedObject;
        #endregion

        #region Properties
        StatusBarViewModel StatusBar
        {
            get;
            set;
        }

        /// <summary>
        /// Rows shown by the tool. The add and snapshot paths add to it, and DoRemoveAttachment
        /// removes from it.
        /// </summary>
        public RangeObservableCollection<AttachmentViewModel> Attachments
        {
            get;
            private set;
        }

        public IHasAttachments SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                // Set returns true only when the value really changes, so IsToolEnabled is
                // recomputed only then; it ends up true exactly when an object is selected.
                if (Set(() => SelectedObject, ref selectedObject, value))
                {
                    if (value == null)
                    {
                        IsToolEnabled = false;
                    }
                    else
                    {
                        IsToolEnabled = true;
                    }
                }
            }
        }
        #endregion

        #region Constructor
        public AttachmentViewerViewModel()
        {
            // Configure the default settings for this window
            ConfigureWindow();

            // Create the status bar
            CreateStatusBar();

            // Subscribe to any required events
            SubscribeEvents();

            Attachments = new RangeObservableCollection<AttachmentViewModel>();

            // The tool stays disabled until SelectedObject gets a non-null value, and the context
            // menu stays hidden until an attachment is selected.
            IsToolEnabled = false;
            IsContextMenuVisible = false;
        }
        #endregion

        #region Webcam methods

        /// <summary>
        /// Numbers snapshot names for this instance: it starts at 1 and rises after each stored
        /// snapshot, giving Snapshot(1).png, Snapshot(2).png and so on. It is not reset when
        /// SelectedObject changes.
        /// </summary>
        private int snapshotCounter = 1;

        /// <summary>
        /// Handles a webcam frame by writing it as a PNG to the temp folder, importing that file,
        /// recording a ManagedDocument under SelectedObject and posting the new row to the UI.
        /// Frames that arrive while nothing is selected are dropped and do not advance
        /// snapshotCounter.
        /// </summary>
        void WebcamManagerService_NewSnapshot(object sender, NewFrameEventArgs e)
        {
            if (SelectedObject != null)
            {
                // First save the image to a temporary file location
                var tempPath = ServiceManager.GetService<IFileManagerService>().TempPath;
                
                // A GUID name keeps successive temp files from colliding; the name users see is
                // built separately from snapshotCounter.
                string fileName = Guid.NewGuid().ToString() + ".png";
                var fullPath = System.IO.Path.Combine(tempPath, fileName);
                e.Frame.Save(fullPath, ImageFormat.Png);

                // Next save the image to the inner filestream
                ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Importing snapshot", false, false, true);
                ManagedDocument document;
                using (var dc = new DocumentController())
                {
                    // ImportDocument takes the temp file path and returns the FileId stored on the
                    // record; ParentId and ParentType tie the document to the selected object.
                    document = new ManagedDocument()
                    {
                        FileId = ServiceManager.GetService<IFileManagerService>().ImportDocument(fullPath),
                        Name = "Snapshot(" + snapshotCounter.ToString() + ").png",
                        Notes = "Snapshot taken " + DateTime.Now.ToString(),
                        ParentId = SelectedObject.Id,
                        ParentType = (int)SelectedObject.ObjectType
                    };

                    // The temporary PNG is deleted only after both ImportDocument and AddDocument
                    // have run inside this controller scope.
                    dc.AddDocument(document);
                    
                    // Lastly add the attachment to our list
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Posted to the application dispatcher so the bound collection changes on
                        // the UI thread, whichever thread raised NewSnapshot; it runs
                        // asynchronously, possibly after the code below has finished.
                        Attachments.Add(new AttachmentViewModel(document));
                    }));

                    // Delete the temporary snapshot
                    File.Delete(fullPath);
                }
                ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();

                snapshotCounter++;
            }
        }
        #endregion

        #region Private methods
        private void ConfigureWindow()
        {
            Title = TranslationManager.Instance.Translate("Attachments");
            base.DefaultDock = Milabex.WPF.Core.DockLocation.Left;
            base.DockGroup = "LEFT_LOWER_TOOLS";
        }

        private void CreateStatusBar()
        {
            StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        private void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
        }

        /// <summary>
        /// Keeps the snapshot handler from being attached more than once, since OnToolItemActivated
        /// runs on every tool activation.
        /// </summary>
        private bool snapshotSubscribed;

        /// <summary>
        /// Runs for every ToolItemActivatedEvent, not only this tool's. While the webcam service is
        /// not yet registered, the subscription is retried on each later activation; once it
        /// succeeds, the flag stops further attempts.
        /// </summary>
        private void OnToolItemActivated(ToolItemEventArgs obj)
        {
            // The webcam service starts after this tool: its snapshots are taken in once a tool is activated.
            if (!snapshotSubscribed && ServiceManager.HasService<IWebcamManagerService>())
            {
                ServiceManager.GetService<IWebcamManagerService>().NewSnapshot += WebcamManagerService_NewSnapshot;
                snapshotSubscribed = true;
            }
            // Set the status bar
            if (obj.ViewModel == this)
            {
                // The status bar is swapped in only when the activated tool is this one.
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        #endregion

        #region Commands
        public ICommand AddAttachmentCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the add dialog and acts only on an explicit true result, so false or null does
        /// nothing. It imports view.SourcePath, names the document after that file's name and saves
        /// it under SelectedObject.
        /// </summary>
        public void DoAddAttachment(Object parameter)
        {
            AddAttachmentDialogViewModel view = new AddAttachmentDialogViewModel();

            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Add_attachment"), "Views/Images/Toolbar/attach.png", view);

            if (result.HasValue && result.Value)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWaitMessage("Importing attachment", false, false, true);
                // The finally hides the wait message even if the import or the database write
                // throws.
                try
                {
                using (var dc = new DocumentController())
                {
                    var fmService = ServiceManager.GetService<IFileManagerService>();

                    // Create the document data
                    ManagedDocument document = new ManagedDocument()
                    {
                        FileId = fmService.ImportDocument(view.SourcePath),
                        Name = Path.GetFileName(view.SourcePath),
                        Notes = view.Notes,
                        ParentId = SelectedObject.Id,
                        ParentType = (int)SelectedObject.ObjectType
                    };

                    dc.AddDocument(document);

                    // The row is added only after AddDocument has returned, so a failure leaves
                    // Attachments unchanged.
                    Attachments.Add(new AttachmentViewModel(document));
                }
                }
                finally
                {
                ServiceManager.GetService<IWindowManagerService>().HideWaitMessage();
                }
            }
        }

        public ICommand RemoveAttachmentCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Deletes the selected attachment's record, then drops its row; with no selection it does
        /// nothing.
        /// </summary>
        public void DoRemoveAttachment(Object parameter)
        {
            if (SelectedAttachment != null)
            {
                // Remove document from database
                using (var dc = new DocumentController())
                {
                    // The database removal comes first, so if it throws, the row stays in the
                    // list.
                    dc.RemoveDocument(SelectedAttachment.ManagedDocument);

                    // Remove the document from the collection
                    Attachments.Remove(selectedAttachment);
                }
            }
        }

        public ICommand OpenAttachmentCommand
        {
            get;
            set;
        }

        public void DoOpenAttachment(Object parameter)
        {
            if (SelectedAttachment != null)
            {
                // Open in the DocumentManager
                DocumentManager.Instance.OpenDocument(SelectedAttachment.ManagedDocument);
            }
        }

        public ICommand EditNotesCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Edits the notes in a dialog seeded with the current text. The new text is applied and
        /// saved only when the dialog returns true, so cancelling leaves both the row and the
        /// record untouched.
        /// </summary>
        public void DoEditNotes(Object parameter)
        {
            if (SelectedAttachment == null)
            {
                return;
            }

            NoteEditorDialogViewModel view = new NoteEditorDialogViewModel();

            view.Notes = SelectedAttachment.Notes;

            bool? result = ServiceManager.GetService<IWindowManagerService>().ShowDialog(TranslationManager.Instance.Translate("Edit_notes"), "Views/Images/Toolbar/comment_edit.png", view);

            if (result.HasValue && result.Value)
            {
                // update the notes for the attachment
                SelectedAttachment.Notes = view.Notes;

                // Update the record
                using (var dc = new DocumentController())
                {
                    dc.UpdateDocument(SelectedAttachment.ManagedDocument);
                }
            }
        }

        #endregion

        #region Bindings
        private bool isContextMenuVisible;
        public bool IsContextMenuVisible
        {
            get
            {
                return isContextMenuVisible;
            }
            set
            {
                Set(() => IsContextMenuVisible, ref isContextMenuVisible, value);
            }
        }

        private bool isToolEnabled;

        public bool IsToolEnabled
        {
            get
            {
                return isToolEnabled;
            }
            set
            {
                Set(() => IsToolEnabled, ref isToolEnabled, value);
            }
        }

        private AttachmentViewModel selectedAttachment;

        public AttachmentViewModel SelectedAttachment
        {
            get
            {
                return selectedAttachment;
            }
            set
            {
                Set(() => SelectedAttachment, ref selectedAttachment, value);
                // Runs on every assignment, even when Set saw no change, so the context menu is
                // shown exactly when an attachment is selected.
                IsContextMenuVisible = selectedAttachment != null;
            }
        }
        #endregion
    }
}
