using System.ComponentModel;
using System.Windows;

namespace Milabex.WPF.Bootstrap
{
    /// <summary>
    /// Base of the application's bootstrapper: the derived class starts the application, and
    /// <see cref="Shutdown"/> runs when the application exits.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private static bool? inDesignMode;

        protected BootstrapperBase()
        {
            if (!InDesignMode && Application.Current != null)
                Application.Current.Exit += OnApplicationExit;
        }

        /// <summary>
        /// True when the code runs inside a XAML designer.
        /// </summary>
        public static bool InDesignMode
        {
            get
            {
                if (inDesignMode == null)
                    inDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return inDesignMode.Value;
            }
        }

        protected virtual void Startup()
        {
        }

        protected virtual void Shutdown()
        {
        }

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            Application.Current.Exit -= OnApplicationExit;
            Shutdown();
        }
    }
}
