/*
 * Draws a GradientData as stacked horizontal bands and, when IsEditEnabled is set, lets the user
 * select, resize and move regions with the mouse. Mouse positions are turned into ratios of
 * ActualHeight, so they compare directly with region StartRatio and EndRatio. A left press picks a
 * region and starts a resize near its bottom edge, or a drag on a second press of the region
 * already selected. Each move then applies the change, rebuilds the texture and publishes
 * GradientDataChangedEvent with true; release publishes it again with false and frees the mouse
 * capture.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using Milabex.WPF.Services;
using ZENRITIX.Core.Events;

namespace ZENRITIX.Core.Controls
{
	public class GradientPanel : FrameworkElement
	{
		#region Dependency Properties and Static Events

		/// <summary>
		/// Every property in this region uses AffectsRender, so setting any of them schedules a new
		/// OnRender.
		/// </summary>
		private static readonly DependencyProperty GradientDataProperty = DependencyProperty.Register ( "GradientData", typeof ( GradientData ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public GradientData GradientData
		{
			get { return (GradientData)GetValue ( GradientDataProperty ); }
			set { SetValue ( GradientDataProperty, value ); }
		}

		private static readonly DependencyProperty IsEditEnabledProperty = DependencyProperty.Register ( "IsEditEnabled", typeof ( bool ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( false, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public bool IsEditEnabled
		{
			get { return (bool)GetValue ( IsEditEnabledProperty ); }
			set { SetValue ( IsEditEnabledProperty, value ); }
		}

		private static readonly DependencyProperty SelectedRegionProperty = DependencyProperty.Register ( "SelectedRegion", typeof ( GradientRegion ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( new GradientRegion (), FrameworkPropertyMetadataOptions.AffectsRender ) );
		public GradientRegion SelectedRegion
		{
			get { return (GradientRegion)GetValue ( SelectedRegionProperty ); }
			set { SetValue ( SelectedRegionProperty, value ); }
		}

		private static readonly DependencyProperty HoverRegionProperty = DependencyProperty.Register ( "HoverRegion", typeof ( GradientRegion ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public GradientRegion HoverRegion
		{
			get { return (GradientRegion)GetValue ( HoverRegionProperty ); }
			set { SetValue ( HoverRegionProperty, value ); }
		}

		/// <summary>
		/// Changing this value forces a redraw through AffectsRender.
		/// </summary>
		private static readonly DependencyProperty DrawCounterProperty = DependencyProperty.Register ( "DrawCounter", typeof ( int ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( 0, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public int DrawCounter
		{
			get { return (int)GetValue ( DrawCounterProperty ); }
			set { SetValue ( DrawCounterProperty, value ); }
		}

		/// <summary>
		/// Copies of the selected region's ratios, refreshed on a left press and on each resize
		/// step.
		/// </summary>
		private static readonly DependencyProperty SelectedRegionStartProperty = DependencyProperty.Register ( "SelectedRegionStart", typeof ( double ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( 0.0, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public double SelectedRegionStart
		{
			get { return (double)GetValue ( SelectedRegionStartProperty ); }
			set { SetValue ( SelectedRegionStartProperty, value ); }
		}

		private static readonly DependencyProperty SelectedRegionEndProperty = DependencyProperty.Register ( "SelectedRegionEnd", typeof ( double ), typeof ( GradientPanel ), new FrameworkPropertyMetadata ( 0.0, FrameworkPropertyMetadataOptions.AffectsRender ) );
		public double SelectedRegionEnd
		{
			get { return (double)GetValue ( SelectedRegionEndProperty ); }
			set { SetValue ( SelectedRegionEndProperty, value ); }
		}

		#endregion

		/// <summary>
		/// Edit modes: StartResize or StartDragRegion sets them, MouseUp clears them, and MouseMove
		/// checks resizing first.
		/// </summary>
		private bool resizing;
		private bool dragging;
		/// <summary>
		/// Pointer ratio at the previous drag step, so Drag moves by the change since the last
		/// event.
		/// </summary>
		private double oldRatioPosition;

		public GradientPanel ()
		{
			MouseLeave += GradientPanel_MouseLeave;
			MouseDown += GradientPanel_MouseDown;
			MouseUp += GradientPanel_MouseUp;
			MouseMove += GradientPanel_MouseMove;

			resizing = false;
		}

		#region Mouse Input

		private void GradientPanel_MouseMove ( object sender, MouseEventArgs e )
		{
			Point mousePosition = e.GetPosition ( this );
			// Example: with ActualHeight 350 the grab size is 7/350 = 0.02, so a pointer at ratio
			// 0.385 over a region ending at 0.4 is 0.015 from the edge and gets the resize cursor.
			double ratioPosition = mousePosition.Y / ActualHeight;
			double ratioGrabSize = GradientRegion.GRAB_HEIGHT / ActualHeight;

			if ( resizing )
			{
				Resize ( ratioPosition );
				InvalidateVisual ();
			}
			else if ( dragging )
			{
				Drag ( ratioPosition );
				InvalidateVisual ();
			}
			else
			{
				// Runs whether or not IsEditEnabled is set; Render shows the hover highlight only
				// in edit mode.
				HoverRegion = GetRegionFromPosition ( ratioPosition );

				if ( HoverRegion != null )
				{
					if ( HoverRegion.EndRatio - ratioPosition <= ratioGrabSize )
					{
						Mouse.OverrideCursor = Cursors.SizeNS;
					}
					else
					{
						Mouse.OverrideCursor = Cursors.Arrow;
					}
				}
			}
		}

		private void GradientPanel_MouseUp ( object sender, MouseButtonEventArgs e )
		{
			if ( resizing )
			{
				// Final publish after a resize, sent with false after the true publishes sent on
				// each move.
				ServiceManager.GetService<IEventAggregator> ().GetEvent<GradientDataChangedEvent> ().Publish ( new GradientDataEventArgs ( GradientData, false ) );
				resizing = false;
			}

			if ( dragging )
			{
				ServiceManager.GetService<IEventAggregator> ().GetEvent<GradientDataChangedEvent> ().Publish ( new GradientDataEventArgs ( GradientData, false ) );
				dragging = false;
			}

			// Clears the cursor override and releases the capture taken in StartResize or
			// StartDragRegion.
			Mouse.OverrideCursor = null;
			Mouse.Capture ( null );
		}

		/// <summary>
		/// Finds the first region whose half-open span from StartRatio up to, but not including,
		/// EndRatio contains the ratio; a ratio of exactly 1.0 matches none.
		/// </summary>
		private GradientRegion GetClickedRegion ( double ratio )
		{
			if ( GradientData == null || GradientData.Regions == null )
				return null;

			for ( int i = 0; i < GradientData.Regions.Count; i++ )
			{
				if ( ratio >= GradientData.Regions[ i ].StartRatio && ratio < GradientData.Regions[ i ].EndRatio )
					return GradientData.Regions[ i ];
			}

			return null;
		}

		private GradientRegion GetRegionFromPosition ( double ratio )
		{
			GradientRegion hoverRegion = null;

			if ( GradientData == null || GradientData.Regions == null )
				return hoverRegion;

			// Stops before the last region, so that region is never hovered, never marked Active
			// and never shows a grip, and it has no following region for Resize to move. The
			// matching region is marked Active and the others are cleared; a redraw is requested
			// only when a region newly becomes active.
			for ( int i = 0; i < GradientData.Regions.Count - 1; i++ )
			{
				if ( ratio >= GradientData.Regions[ i ].StartRatio && ratio < GradientData.Regions[ i ].EndRatio )
				{
					if ( GradientData.Regions[ i ].Active == false )
					{
						GradientData.Regions[ i ].Active = true;
						InvalidateVisual ();
					}

					hoverRegion = GradientData.Regions[ i ];
				}
				else
				{
					GradientData.Regions[ i ].Active = false;
				}
			}

			return hoverRegion;
		}

		private void GradientPanel_MouseDown ( object sender, MouseButtonEventArgs e )
		{
			if ( !IsEditEnabled )
				return;

			Point mousePosition = e.GetPosition ( this );
			double ratioPosition = mousePosition.Y / ActualHeight;
			double ratioGrabSize = GradientRegion.GRAB_HEIGHT / ActualHeight;
			GradientRegion startRegion = SelectedRegion;

			// Any button updates the selection, even to null when the press misses every region;
			// only the left button goes on to start an edit.
			SelectedRegion = GetClickedRegion ( ratioPosition );

			if ( e.ChangedButton == MouseButton.Left && SelectedRegion != null )
			{
				// A press within the grab height above the region's end starts a resize, which
				// takes precedence over dragging.
				if ( SelectedRegion.EndRatio - ratioPosition <= ratioGrabSize )
				{
					StartResize ();
				}
				else if ( startRegion == SelectedRegion )
				{
					// Dragging starts only when the press lands on the region that was already
					// selected, so the first press only selects it.
					StartDragRegion ( ratioPosition );
				}

				SelectedRegionStart = SelectedRegion.StartRatio;
				SelectedRegionEnd = SelectedRegion.EndRatio;
			}
		}

		private void StartResize ()
		{
			resizing = true;
			Mouse.Capture ( this );
		}

		private void StartDragRegion ( double ratioPosition )
		{
			// The first and last regions cannot be moved, because Drag shifts the boundaries on
			// both sides. The mouse is captured either way and released on MouseUp.
			int regionIndex = GradientData.Regions.IndexOf ( SelectedRegion );
			if ( regionIndex != 0 && regionIndex != GradientData.Regions.Count - 1 )
			{
				oldRatioPosition = ratioPosition;
				dragging = true;
				Mouse.OverrideCursor = Cursors.SizeAll;
			}

			Mouse.Capture ( this );
		}

		private void GradientPanel_MouseLeave ( object sender, MouseEventArgs e )
		{
			// Clears every hover highlight and the cursor override; a resize or drag in progress
			// is not ended here.
			if ( GradientData != null && GradientData.Regions != null )
			{
				foreach ( GradientRegion region in GradientData.Regions )
				{
					region.Active = false;
				}
			}

			Mouse.OverrideCursor = null;
			InvalidateVisual ();
		}
		#endregion

		private void Drag ( double ratioPosition )
		{
			// Example: with prev 0.2 to 0.4, selected 0.4 to 0.6, next 0.6 to 0.8 and a delta of
			// 0.05, the result is 0.2 to 0.45, 0.45 to 0.65 and 0.65 to 0.8.
			double delta = ratioPosition - oldRatioPosition;

			int regionIndex = GradientData.Regions.IndexOf ( SelectedRegion );
			if ( regionIndex != 0 && regionIndex != GradientData.Regions.Count - 1 )
			{
				GradientRegion nextRegion = GradientData.Regions[ regionIndex + 1 ];
				GradientRegion prevRegion = GradientData.Regions[ regionIndex - 1 ];

				// The move is applied only if both neighbours keep a positive length; the outer
				// edges of the neighbours stay fixed.
				if ( prevRegion.EndRatio + delta > prevRegion.StartRatio && nextRegion.StartRatio + delta < nextRegion.EndRatio )
				{
					SelectedRegion.StartRatio += delta;
					prevRegion.EndRatio += delta;
					SelectedRegion.EndRatio += delta;
					nextRegion.StartRatio += delta;

					GradientData.CreateTextureData ();
					ServiceManager.GetService<IEventAggregator> ().GetEvent<GradientDataChangedEvent> ().Publish ( new GradientDataEventArgs ( GradientData, true ) );
				}
			}

			// Updated even when the move was refused, so a blocked step is dropped instead of
			// being added to the next one.
			oldRatioPosition = ratioPosition;
		}

		private void Resize ( double ratioPosition )
		{
			if ( SelectedRegion != null )
			{
				// Index of the region after the selected one; the last region has none, so its end
				// cannot be resized.
				int regionIndex = GradientData.Regions.IndexOf ( SelectedRegion ) + 1;

				if ( regionIndex < GradientData.Regions.Count )
				{
					GradientRegion nextRegion = GradientData.Regions[ regionIndex ];

					// The shared boundary moves to the pointer only while it stays strictly
					// between the selected region's start and the next region's end, so neither
					// region shrinks to zero length or inverts.
					if ( ratioPosition > SelectedRegion.StartRatio && ratioPosition < nextRegion.EndRatio )
					{
						SelectedRegion.EndRatio = ratioPosition;
						nextRegion.StartRatio = ratioPosition;
						GradientData.CreateTextureData ();
						ServiceManager.GetService<IEventAggregator> ().GetEvent<GradientDataChangedEvent> ().Publish ( new GradientDataEventArgs ( GradientData, true ) );
					}
				}

				SelectedRegionStart = SelectedRegion.StartRatio;
				SelectedRegionEnd = SelectedRegion.EndRatio;
			}
		}

		protected override void OnRender ( DrawingContext drawingContext )
		{
			base.OnRender ( drawingContext );

			// The clip keeps region rectangles, which are one unit taller than their span, inside
			// the panel.
			Rect panelTarget = new Rect ( 0, 0, ActualWidth, ActualHeight );
			drawingContext.PushClip ( new RectangleGeometry ( panelTarget ) );
			Render ( drawingContext );
			drawingContext.Pop ();
		}

		/// <summary>
		/// Public so that other code can draw the regions into its own DrawingContext at the
		/// panel's current size. In edit mode a hovered region gets a grip, each other region a
		/// bottom line, and the selected region a red frame.
		/// </summary>
		public void Render ( DrawingContext drawingContext )
		{
			if ( GradientData != null && GradientData.Regions != null )
			{
				Rect panelTarget = new Rect ( 0, 0, ActualWidth, ActualHeight );

				foreach ( GradientRegion region in GradientData.Regions )
				{
					if ( !IsEditEnabled )
					{
						region.Draw ( drawingContext, panelTarget, false, false, false );
					}
					else
					{
						region.Draw ( drawingContext, panelTarget, region.Active, true, region == SelectedRegion );
					}
				}
			}
		}
	}
}
