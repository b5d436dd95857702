/*
 * Wraps one stored marker for reporting and keeps the view and layout it belongs to. Its name,
 * position, text and index are derived from the marker record on every access.
 */
using ZENRITIX.Data;
using ZENRITIX.Data.Model;
using ZENRITIX.Framework;
using ZENRITIX.Framework.Reporting;
using System.Windows;

namespace ZENRITIX.CoreModules.Reporting.Model
{
    public class ReportMarker : BaseDataSource
    {
        public ReportMarker(ZENRITIX.Data.EF.View view, ReportLayout reportLayout, ZENRITIX.Data.EF.Marker marker)
            : base("Marker", marker.Id, ZENRITIX.Data.Model.ObjectType.Marker)
        {
            View = view;
            Layout = reportLayout;
            Marker = marker;
        }

        #region Data Store provided Properties

        internal ZENRITIX.Data.EF.View View { get; private set; }

        internal ReportLayout Layout { get; private set; }

        internal ZENRITIX.Data.EF.Marker Marker { get; private set; }

        #endregion Data Store provided Properties

        #region UI Provided Properties

        #endregion UI Provided Properties

        #region Generated Properties

        #endregion Generated Properties

        #region Reporting Model Properties

        public string Name
        {
            // Built from the stored index; for example, index 3 gives "Marker 3". MarkerName
            // returns this same string.
            get { return $"Marker {Marker.Index}"; }
        }

        public string MarkerName
        {
            get { return Name; }
        }

        public Point Position
        {
            // Combines the stored X and Y coordinates into a WPF point, with no unit conversion.
            get { return new Point(Marker.PositionX, Marker.PositionY); }
        }

        public string Notes
        {
            get { return Marker.Text;  }
        }

        public int Index
        {
            // Explicitly cast to int from the stored index type.
            get { return (int)Marker.Index; }
        }

        #endregion Reporting Model Properties
    }
}
