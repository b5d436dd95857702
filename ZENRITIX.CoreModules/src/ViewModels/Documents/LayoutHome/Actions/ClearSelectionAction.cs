/*
 * Empties the layout's live selection and publishes a property-target event with no item through
 * the event aggregator, then redraws. It cannot be undone.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class ClearSelectionAction : LayoutAction
    {
        private Selection selection;

        public ClearSelectionAction(LayoutManager layoutManager) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Clear_selection");
            // Holds the live selection itself, not a clone, so Clear acts on whatever is selected
            // when the action executes.
            this.selection = layoutManager.Selection;
        }

        protected override void ExecuteCore()
        {
            selection.Clear();

            // The event is published with null as its argument, matching the now empty selection.
            var propEventArgs = new PropertyTargetActivatedEventArgs(null);
            ServiceManager.GetService<IEventAggregator>().GetEvent<PropertyTargetActivatedEvent>().Publish(propEventArgs);

            LayoutManager.ForceDraw();
        }

        public override bool CanUnExecute()
        {
            return false;
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }
    }
}
