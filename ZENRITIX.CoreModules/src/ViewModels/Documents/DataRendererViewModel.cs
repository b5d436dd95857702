/*
 * View model for a document tab that shows a DataTable; assigning Data raises a change
 * notification through Set, and the tab title is fixed when the object is built.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Localization;
using System.Data;

namespace ZENRITIX.CoreModules.ViewModels.Documents
{
    public class DataRendererViewModel : DocumentItemViewModel
    {
        private DataTable data;

        public DataTable Data
        {
            get { return data; }
            set { Set(() => Data, ref data, value); }
        }

        public DataRendererViewModel()
        {
            this.Title = "Data Output";
        }
    }

}
