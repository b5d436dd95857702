/*
 * Declares an internal SelectUserAction with only an empty constructor.
 */
using Milabex.WPF.Core;
using Milabex.WPF.XAML;


namespace ZENRITIX.CoreModules.ViewModels.Documents.ScanHome.UserActions
{
    class SelectUserAction
    {
        public SelectUserAction()
        {
        }
    }
}
