/*
 * Ends an active A-scan lock and points the property panel back at the current selection. It
 * removes the location marker and lets the viewer service check for unsaved changes before
 * stopping reanalysis. It then clears AScanLockActive and ReprocessingScan. Finally it publishes a
 * PropertyTargetActivatedEvent for the selection, and the action cannot be undone.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.Core.Events;
    using ZENRITIX.Core.Services;
    using ZENRITIX.CoreModules.Events;
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.CoreModules.Services;
    using ZENRITIX.Data.EF;
    using Milabex.WPF.Core;
    using Milabex.WPF.Core.UndoRedo;
    using Milabex.WPF.Services;
    using System.Linq;

    public class UnlockAScanAction : LayoutAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockAScanAction"/> class.
        /// </summary>
        public UnlockAScanAction(LayoutManager layoutManager) : base(layoutManager)
        {
        }

        /// <summary>
        /// Determines whether this instance can un execute.
        /// </summary>
        /// <returns>True if can un execute, otherwise false.</returns>
        public override bool CanUnExecute()
        {
            return false;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (this.LayoutManager.AScanLockActive)
            {
                this.LayoutManager.Renderer.RemoveShape(this.LayoutManager.Renderer.AscanLocationShape);

                var ascanViewerService = ServiceManager.GetService<IAScanViewerService>();

                // Unsaved changes are checked before reanalysis stops. The lock state is cleared
                // only after both calls return.
                ascanViewerService.CheckSaveChanges();

                ascanViewerService.StopReanalysis();

                this.LayoutManager.AScanLockActive = false;

                // Clearing ReprocessingScan reverses the renderer state that LockAScanAction set.
                this.LayoutManager.Renderer.ReprocessingScan = null;

                var selection = this.LayoutManager.Selection;

                // With exactly one selected item, that item's properties are published. Any other
                // count, including zero, publishes null.
                if (selection.Count == 1)
                {
                    // A single item that is neither IHasProperties nor ScanLayoutInfo leads to no
                    // event at all.
                    if (selection.SelectedItems.First() is IHasProperties)
                    {
                        ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs((IHasProperties)selection[0]));
                    }
                    else if (selection.SelectedItems.First() is ScanLayoutInfo)
                    {
                        var scan = (ScanLayoutInfo)selection.SelectedItems.First();

                        IHasProperties properties = null;

                        // A scan whose SourceType is "IMAGE" gets image properties. Every other
                        // source type, CSCAN included, gets C-scan properties.
                        if (scan.SourceType == "IMAGE")
                        {
                            properties = new ScanLayoutInfoImageProperties(scan, this.LayoutManager);
                        }
                        else
                        {
                            properties = new ScanLayoutInfoCScanProperties(scan, this.LayoutManager);
                        }

                        ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(properties));
                    }
                }
                else
                {
                    ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(new PropertyTargetActivatedEventArgs(null));
                }

                // The redraw happens only when a lock was active; otherwise the action does
                // nothing.
                this.LayoutManager.ForceDraw();
            }
        }

        /// <summary>
        /// Un Executes the action.
        /// </summary>
        protected override void UnExecuteCore()
        {
        }
    }
}
