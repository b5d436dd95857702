/*
 * Supplies hover content for a breakpoint tag in the script editor, giving its current line and
 * character and marking it when it is disabled. The tag's stored range is translated to the
 * document's latest snapshot, so the position follows any edits made since the tag was placed.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Text.Tagging;
using System;
using System.Windows;
using ActiproSoftware.Text.Tagging.Implementation;

namespace ZENRITIX.CoreModules.ViewModels.Documents.ScriptEditor
{
    internal class BreakpointIndicatorTagContentProvider : IContentProvider
    {
        private TagVersionRange<BreakpointIndicatorTag> tagRange;

        /// <summary>
        /// The range is required, because GetContent reads it with no further checks.
        /// </summary>
        public BreakpointIndicatorTagContentProvider(TagVersionRange<BreakpointIndicatorTag> tagRange)
        {
            if (tagRange == null)
                throw new ArgumentNullException("tagRange");

            this.tagRange = tagRange;
        }

        public object GetContent()
        {
            // Without this translation, the reported position would be the one from the snapshot
            // in which the breakpoint was created.
            TextSnapshotRange snapshotRange = tagRange.VersionRange.Translate(tagRange.VersionRange.Document.CurrentSnapshot);

            return new HtmlContentProvider(string.Format("At line <b>{0}</b>, character <b>{1}</b>{2}",
                snapshotRange.StartPosition.DisplayLine, 
                snapshotRange.StartPosition.DisplayCharacter,
                (tagRange.Tag.IsEnabled ? string.Empty : " <i>(disabled)</i>"))).GetContent();
        }
    }  // Class
}
