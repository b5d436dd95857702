/*
 * Defines a docked help tutorial tool window and an attached "Body" property that loads content
 * into a WebBrowser. Setting Body from a binding runs OnBodyChanged, which either navigates the
 * browser to a web address or renders the string as HTML. The constructor sets the translated
 * title and the dock placement.
 */
using ZENRITIX.Core.ViewModels;
using Milabex.WPF.Localization;
using Milabex.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class HelpTutorialViewModel : ToolItemViewModel
    {

        #region Properties


        private string myHtmlString;
        /// <summary>
        /// Raises a change notification on every assignment, even when the new value equals the old
        /// one.
        /// </summary>
        public string MyHtmlString
        {
            get { return myHtmlString; }
            set
            {
                myHtmlString = value;
                RaisePropertyChanged("MyHtmlString");
            }
        }


        /// <summary>
        /// Registered as attached, so it can be set on any element from XAML; all its behaviour
        /// lives in the OnBodyChanged callback.
        /// </summary>
        public static readonly DependencyProperty BodyProperty =
           DependencyProperty.RegisterAttached("Body", typeof(string), typeof(HelpTutorialViewModel),
           new PropertyMetadata(OnBodyChanged));

        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        private static void OnBodyChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            // The property must be attached to a WebBrowser; the cast happens before the try
            // block.
            var webBrowser = (WebBrowser)d;
            var bodyResourceUri = (string)e.NewValue;
            try
            {
                // Strings starting with "http" (which also covers "https") are loaded as
                // addresses, other non-empty strings are shown as HTML markup, and an empty string
                // leaves the browser unchanged.
                if (bodyResourceUri.StartsWith("http"))
                {
                    webBrowser.Navigate(bodyResourceUri);
                }
                else if (bodyResourceUri != "")
                {
                    webBrowser.NavigateToString(bodyResourceUri);
                }
            
            }
            catch (System.Exception)
            {

            }
        
        }



        #endregion Properties


        #region Constructors

        public HelpTutorialViewModel()
        {
            ConfigureWindow();
        }



        #endregion Constructors


        #region Configuration


        /// <summary>
        /// Configures the view model.
        /// </summary>
        private void ConfigureWindow()
        {
            // Docked on the left in group LEFT_UPPER_TOOLS, the upper left group; the layout
            // comparer uses the lower one.
            Title = TranslationManager.Instance.Translate("Help_tutorial");
            DefaultDock = Milabex.WPF.Core.DockLocation.Left;
            DockGroup = "LEFT_UPPER_TOOLS";
        }

        #endregion
    }
}
