/*
 * Code-behind for the calibration viewer window: the constructor loads its markup, and
 * CheckBox_Checked has an empty body.
 */
namespace ZENRITIX.Floormap.Tools.CalibrationViewer
{
    /// <summary>
    /// Interaction logic for CalibrationViewerView.xaml
    /// </summary>
    public partial class CalibrationViewerView
    {
        #region Construction and Destruction ------------------------------------

        public CalibrationViewerView()
        {
            // Builds the elements declared in the matching XAML before the view is used.
            InitializeComponent();
        }

        #endregion Construction and Destruction ---------------------------------
        #region Event Handling --------------------------------------------------

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        #endregion Event Handling -----------------------------------------------
    }
}
