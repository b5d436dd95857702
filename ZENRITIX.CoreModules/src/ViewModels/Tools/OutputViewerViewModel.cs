/*
 * Tool pane view model titled Output that exposes one bindable Text string, seeded with a tagged
 * test value and changed through Set.
 */
namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class OutputViewerViewModel : ZENRITIX.Core.ViewModels.ToolItemViewModel
    {
        string text = "[red]TESTING[/red]";

        public OutputViewerViewModel()
        {
            this.Title = "Output";
        }

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                Set(() => this.Text, ref this.text, value);
            }
        }
    }
}
