/*
 * A tree node for one layout View under a LayoutViewModel parent. Renaming writes through to the
 * View entity and to any open document. Its commands pass the work to the parent layout, opening
 * the layout on this view first where an editor is needed.
 */
using System.Windows.Input;
using ZENRITIX.Core.Events;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using Milabex.WPF.Core;
using ZENRITIX.Data.Services;

namespace ZENRITIX.CoreModules.ViewModels
{
    public class ViewViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// The underlying View entity; Name and Id read straight from it.
        /// </summary>
        public View View { get; private set; }

        public ViewViewModel(View view, LayoutViewModel parent) : base(parent, true)
        {
            View = view;
        }

        public override string Name
        {
            get { return View.Name; }
            set 
            {
                // An unchanged name does nothing: no notification and no document rename.
                if (View.Name != value)
                {
                    View.Name = value;
                    NotifyPropertyChanged(() => Name);
                    if(ViewDocument != null)
                    {
                        // Keeps an open document's caption in line with the entity's new name.
                        ViewDocument.Rename(View.Name);
                    }
                }
            }
        }

        public override int Id
        {
            get { return View.Id; }
        }

        public override ObjectType ObjectType
        {
            get { return ObjectType.View; }
        }

        public ICommand ViewLayoutCommand { get; private set; }
        /// <summary>
        /// Passes this node's own View to the parent layout, not the command parameter.
        /// </summary>
        public void DoViewLayout(object parameter) 
        {
            (Parent as LayoutViewModel).DoViewLayout(View);
        }
        
        public ICommand ImportCommand { get; private set; }
        public void DoImport(object parameter)
        {
            (Parent as LayoutViewModel).DoImport(parameter);
        }

        public ICommand EditViewsCommand { get; private set; }
        public void DoEditViews(object parameter)
        {
            // Opens the layout on this view, then its view editor (LayoutHomeViewModel.DoEditViews).
            var layout = Parent as LayoutViewModel;
            // The parent is assumed to be a LayoutViewModel, as the constructor requires.
            layout.ShowDocument(View);
            (layout.ViewDocument as Documents.LayoutHome.LayoutHomeViewModel)?.DoEditViews(parameter);
        }
    }
}
