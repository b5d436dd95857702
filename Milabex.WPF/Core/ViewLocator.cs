using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace Milabex.WPF.Core
{
    /// <summary>
    /// Finds the view of a view model by name: Xxx.ViewModels.FooViewModel is shown by Xxx.Views.FooView.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// The view's name for a view model's name: "FooViewModel" gives "FooView".
        /// </summary>
        public static string GetViewNameForViewModel(string viewModelName)
        {
            if (viewModelName.EndsWith("ViewModel", StringComparison.Ordinal))
                return viewModelName.Substring(0, viewModelName.Length - "Model".Length);
            return viewModelName + "View";
        }

        /// <summary>
        /// Creates the view of the view model with the view model as its DataContext.
        /// The view is searched in the view model's assembly first, then in every loaded assembly.
        /// </summary>
        public static Control GetViewForViewModel(object viewModel)
        {
            Type viewModelType = viewModel.GetType();
            Type viewType = null;
            for (Type type = viewModelType; viewType == null && type != null && type != typeof(object); type = type.BaseType)
                viewType = FindViewType(type);
            if (viewType == null)
                throw new InvalidOperationException(String.Format("No view found for {0}", viewModelType.FullName));

            var view = (Control)Activator.CreateInstance(viewType);
            view.DataContext = viewModel;
            return view;
        }

        private static Type FindViewType(Type viewModelType)
        {
            string viewName = GetViewNameForViewModel(viewModelType.Name);
            string ns = viewModelType.Namespace ?? "";
            string viewNamespace = ns.Replace(".ViewModels", ".Views");
            string fullName = string.IsNullOrEmpty(viewNamespace) ? viewName : viewNamespace + "." + viewName;

            var assemblies = new[] { viewModelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != viewModelType.Assembly && !a.IsDynamic));
            foreach (var assembly in assemblies)
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null && typeof(Control).IsAssignableFrom(type))
                    return type;
            }

            // A view beside its view model, or in another namespace of the same assembly.
            return GetTypes(viewModelType.Assembly).FirstOrDefault(t => t.Name == viewName && typeof(Control).IsAssignableFrom(t));
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
