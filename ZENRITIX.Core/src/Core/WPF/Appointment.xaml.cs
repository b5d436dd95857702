/*
 * Code-behind for a user control with no behavior of its own: the constructor only loads the XAML
 * layout, and no properties or methods are added.
 */
namespace ZENRITIX.Core.WPF
{
    #region Using

    using System.Windows.Controls;

    #endregion
    
    /// <summary>
    /// Interaction logic for Appointment.xaml
    /// </summary>
    public partial class Appointment : UserControl
    {
        // Instance ------------------------

        #region Construction

        public Appointment()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties


        #endregion

        #region Methods


        #endregion
    }
}
