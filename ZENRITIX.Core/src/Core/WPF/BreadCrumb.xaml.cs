/*
 * Shows a navigation path as a single breadcrumb line. Setting the NavigationPath dependency
 * property runs a static change callback, which joins the segments and writes the text into the
 * pathLabel element declared in the XAML.
 */
namespace ZENRITIX.Core.WPF
{
    #region Using

    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;

    #endregion

    /// <summary>
    /// Interaction logic for BreadCrumb.xaml
    /// </summary>
    public partial class BreadCrumb : UserControl
    {
        // Static --------------------------

        #region Fields

        public static readonly DependencyProperty NavigationPathProperty =
            DependencyProperty.Register("NavigationPath", typeof(String[]),
            typeof(BreadCrumb), new PropertyMetadata(new String[] { }, OnNavigationPathPropertyChanged));

        #endregion

        #region Properties

        public String[] NavigationPath
        {
            get { return (String[])this.GetValue(NavigationPathProperty); }
            set { this.SetValue(NavigationPathProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each segment gets a trailing separator, so {"Home","Orders"} becomes "Home &gt; Orders
        /// &gt; ", and an empty array gives empty text. A null value leaves the previous label
        /// content in place.
        /// </summary>
        private static void OnNavigationPathPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                StringBuilder sb = new StringBuilder();
                // The StringBuilder itself becomes the label content, so the label shows its
                // ToString text.
                foreach (var path in e.NewValue as String[])
                    sb.AppendFormat("{0} > ", path);

                (source as BreadCrumb).pathLabel.Content = sb;
            }
        }

        #endregion

        // Instance ------------------------

        #region Construction

        public BreadCrumb()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
