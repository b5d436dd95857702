namespace ZENRITIX.Core.WPF
{
    using Milabex.WPF.Core;
    using Milabex.WPF.Services;

    /// <summary>
    /// Injects the view for the view model into the docking window when its container is prepared
    /// </summary>
    public class ViewInjectionDockSite : global::ActiproSoftware.Windows.Controls.Docking.DockSite
    {
        protected override void PrepareContainerForItemOverride(global::ActiproSoftware.Windows.Controls.Docking.DockingWindow element, 
                   object item, global::ActiproSoftware.Windows.Controls.Docking.DockingWindowItemType type)
        {
            this.ItemContainerRetentionMode =
            global::ActiproSoftware.Windows.Controls.Docking.DockingWindowItemContainerRetentionMode.None;

            base.PrepareContainerForItemOverride(element, item, type);
            var view = ViewLocator.GetViewForViewModel((ViewModelBase)item);
            view.DataContext = item;
            element.Content = view;
        }
    }
}
