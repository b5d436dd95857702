/*
 * A tree node labelled "Layouts" that groups one inspection's layouts. The constructor wires
 * NewLayoutCommand to DoNewLayout, which passes this folder to LocationHelper.AddLayout.
 * LoadChildren runs lazily: it opens a LayoutController and adds one LayoutViewModel, parented to
 * this folder, for each layout listed for the inspection. InspectionViewModel reads these children
 * when it saves, reloads or prunes layouts, and casts each child to LayoutViewModel.
 */
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Treeview;
using ZENRITIX.Data;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using Milabex.WPF.Core;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class InspectionLayoutFolderViewModel : TreeViewItemViewModel
    {
        InspectionViewModel inspection;

        public InspectionLayoutFolderViewModel(InspectionViewModel parentInspection) : base(parentInspection, true)
        {
            this.inspection = parentInspection;

            NewLayoutCommand = new DelegateCommand(DoNewLayout);
        }

        public InspectionViewModel Inspection
        {
            get { return inspection; }
        }

        #region NewLayoutCommand

        public ICommand NewLayoutCommand { get; private set; }

        public void DoNewLayout(object param)
        {
            LocationHelper.AddLayout(this);
        }

        #endregion
        public override int Id
        {
            get
            {
                // This is always 0, so the id does not tell which inspection the folder belongs
                // to; use Inspection for that.
                return 0;
            }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.InspectionLayoutFolder; }
        }

        public override string Name
        {
            get { return "Layouts"; }
        }

        protected override void LoadChildren()
        {
            MouseUtils.SetBusyState();
            using (var layoutController = new LayoutController())
            {
                var layouts = layoutController.ListLayouts(inspection.Inspection);
                foreach (var la in layouts)
                {
                    Children.Add(new LayoutViewModel(la, this));
                }
            }

            
        }
    }
}
