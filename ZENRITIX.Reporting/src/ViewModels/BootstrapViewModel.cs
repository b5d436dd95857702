/*
 * Holds the start-up status text, which the bootstrapper sets from a worker thread before each
 * loading step.
 */
namespace ZENRITIX.Reporting.ViewModels
{
    using System.Windows;
    using Milabex.WPF.Core;
    public class BootstrapViewModel : ViewModelBase
    {
        private string status;

        public string Status
        {
            get => status;
            set => Set(() => Status, ref status, value);
        }
    }
}
