/*
 * Keeps an attachment tool window in step with whichever object was last announced as the
 * attachment target. CreateWindow builds the view model, registers it with the window manager as a
 * tool and subscribes to the target-activated event. Each event sets SelectedObject, whose setter
 * either reloads that object's document list or empties it. CreateWindow must run before any event
 * arrives, because the property reads and writes through the view model it creates.
 */
#region

using System.Linq;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;

#endregion

namespace ZENRITIX.CoreModules.Services
{
    public class AttachmentViewerService : Service, IAttachmentViewerService
    {
        private AttachmentViewerViewModel attachmentViewerViewModel;

        private IHasAttachments SelectedObject
        {
            get { return attachmentViewerViewModel.SelectedObject; }
            // The view model is updated first, so that LoadAttachments reads the new object's Id
            // and ObjectType.
            set
            {
                attachmentViewerViewModel.SelectedObject = value;
                if (attachmentViewerViewModel.SelectedObject != null)
                {
                    LoadAttachments();
                }
                else
                {
                    ClearAttachments();
                }
            }
        }

        internal void CreateWindow()
        {
            attachmentViewerViewModel = new AttachmentViewerViewModel();
            ServiceManager.GetService<IWindowManagerService>().AddTool(attachmentViewerViewModel, true);

            ServiceManager.GetService<IEventAggregator>().GetEvent<Events.AttachmentTargetActivatedEvent>().
                Subscribe(OnAttachmentTargetActivated);
        }

        private void OnAttachmentTargetActivated(Events.AttachmentTargetActivatedEventArgs obj)
        {
            // Both branches assign the event's target, so a null target clears the list and any
            // other target reloads it.
            if (obj.AttachmentTarget != null)
            {
                SelectedObject = obj.AttachmentTarget;
            }
            else if (obj.AttachmentTarget == null)
            {
                SelectedObject = null;
            }
        }

        private void LoadAttachments()
        {
            // Clearing first keeps a reload from appending to the previous object's documents.
            ClearAttachments();

            using (var dataController = new DocumentController())
            {
                // Documents are looked up by the pair of object id and object type, so objects of
                // different types that share an id get separate lists.
                var documents = dataController.ListDocuments(SelectedObject.Id, SelectedObject.ObjectType);
                attachmentViewerViewModel.Attachments.AddRange(documents.Select(x => new AttachmentViewModel(x)).ToList());
            }
        }

        private void ClearAttachments()
        {
            attachmentViewerViewModel.Attachments.Clear();
        }
    }
}
