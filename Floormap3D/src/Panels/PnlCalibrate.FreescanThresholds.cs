/*
 * Exports calibration charts as EMF files and sets the two thresholds of the free calibration from
 * either a slider or a click on the matching chart. Each threshold change writes to Freecal and
 * then redraws only the chart it affects. Saving merges the current _cal into the calibration
 * database file at calDbPath.
 */
using CommonTools;
using MilaBex;
using MilaBex.Devices.MFL;

using MilaBex.Controls;
using System;
using System.Windows.Forms;
using ZedGraph;
using MilaBex.FileFormats.CalibrationDB;

using NLog;

namespace Floormap3D.Panels
{
    public partial class PnlCalibrate : UserControl
    {
        private void BtnExportCurve_Click( object sender, EventArgs e )
        {
            // Outside MFLi3000 mode the charts of _cal are exported; in that mode the
            // free-calibration charts are exported, each named after its calibration plus a
            // suffix.
            if ( MainForm.Mode != MainForm.ProgramMode.MFLi3000 )
            {
                graphYAxis.SaveAs( _cal.Name + "_MFL.emf" );
                graphUnderpole.SaveAs( _cal.Name + "_STARS.emf" );
            }
            else
            {
                zedFreeY.SaveAs( Freecal.Name + "_Y.emf" );
                zedFreeMFLi.SaveAs( Freecal.Name + "_MFLi.emf" );
            }
        }

        private void threshMFLi_UpdatePercentage( int percentValue )
        {
            Freecal.MFLiThreshold = percentValue;
            GenerateFreeMFLi();
        }

        private void threshReporting_UpdatePercentage( int percentValue )
        {
            Freecal.ReportingThreshold = percentValue;
            GenerateFreeY();
        }

        private void zedFreeY_Click( object sender, EventArgs e )
        {
            MouseEventArgs ptr = e as MouseEventArgs;
            // ReverseTransform turns the click's pixel row into a Y-axis value, and the cast
            // truncates it, so 42.7 becomes 42.
            double click = zedFreeY.GraphPane.YAxis.Scale.ReverseTransform( ptr.Y );

            threshReporting.Value = (int)click;
            // Sets the slider so it matches the chart, then applies the same value through the
            // slider's own handler.
            threshReporting_UpdatePercentage( (int)click );
        }

        private void zedFreeMFLi_Click( object sender, EventArgs e )
        {
            MouseEventArgs ptr = e as MouseEventArgs;
            double click = zedFreeMFLi.GraphPane.YAxis.Scale.ReverseTransform( ptr.Y );

            threshMFLi.Value = (int)click;
            threshMFLi_UpdatePercentage( (int)click );
        }

        private void threshReporting_EnabledChanged( object sender, EventArgs e ) { logger.Trace( "threshReporting_EnabledChanged {0}", threshReporting.Enabled ); }

        private void btnSaveCalToDB_Click( object sender, EventArgs e )
        {
            if ( _cal == null ) return;


            // The whole file is loaded first, so existing entries are written back together with
            // _cal.
            using ( CalibrationDB db = new CalibrationDB() )
            {
                db.Load( calDbPath );
                db.Add( _cal );
                db.Save( calDbPath );
            }
        }
    }
}
