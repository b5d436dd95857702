 /*
  * Holds a color gradient as an ordered list of regions plus a clamped lower and upper bound, and
  * keeps a rendered pixel copy of it in TextureData. The factory methods build an instance from
  * XML, from a fixed five-region default, or from copies of settings regions, and each one
  * finishes by calling CreateTextureData. Setting LowerBound or UpperBound, replacing Regions, or
  * adding and removing regions all rebuild the texture. Edits to a region's own ratios or colors
  * do not, so code that changes a region in place must call CreateTextureData itself.
  */
 using System;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Milabex.WPF.Core;


namespace ZENRITIX.Core.Controls
{
	public class GradientData : ViewModelBase
	{
		public GradientData()
		{
		}

		/// <summary>
		/// Palette for FromDefault. Region i runs from entry i to entry i+1, so five default
		/// regions use the first six colors.
		/// </summary>
		static Color[] DefaultColors = new Color[] { Colors.Red, Colors.Yellow, Colors.Green, Colors.Blue, Colors.White, Colors.Black, Colors.Brown, Colors.CadetBlue, Colors.DarkMagenta, Colors.DarkOrange, Colors.Pink };

		/// <summary>
		/// Number of regions FromDefault creates. It is a double so that the ratio divisions in the
		/// loop are done in floating point.
		/// </summary>
		const double DEFAULT_REGION_COUNT = 5f;

		/// <summary>
		/// Raw pixel bytes of the rendered gradient, filled by CreateTextureData: 1024 rows of 2
		/// pixels at 4 bytes each.
		/// </summary>
		byte[] textureData;
		public byte[] TextureData
		{
			get { return textureData; }
			set { Set ( () => TextureData, ref textureData, value ); }
		}

		/// <summary>
		/// RangeMinimum and RangeMaximum are the clamping limits for LowerBound and UpperBound, 0
		/// to 100 by default.
		/// </summary>
		double rangeMinimum;
		public double RangeMinimum
		{
			get { return rangeMinimum; }
			set { Set ( () => RangeMinimum, ref rangeMinimum, value ); }
		}

		double rangeMaximum = 100.0f;
		public double RangeMaximum
		{
			get { return rangeMaximum; }
			set { Set ( () => RangeMaximum, ref rangeMaximum, value ); }
		}

		double lowerBound;
		public double LowerBound
		{
			get
			{
				return lowerBound;
			}
			set
			{
				// Out-of-range values are clamped rather than rejected, so with the default range
				// 150 becomes 100.
				if ( value < RangeMinimum ) value = RangeMinimum;
				if ( value > RangeMaximum ) value = RangeMaximum;

				// The texture is rebuilt only when Set returns true for this assignment.
				if ( Set ( () => LowerBound, ref lowerBound, value ) )
				{
					CreateTextureData ();
				}
			}
		}

		double upperBound = 100.0f;
		public double UpperBound
		{
			get
			{
				return upperBound;
			}
			set
			{
				if ( value < RangeMinimum ) value = RangeMinimum;
				if ( value > RangeMaximum ) value = RangeMaximum;

				if ( Set ( () => UpperBound, ref upperBound, value ) )
				{
					CreateTextureData ();
				}
			}
		}

		string name;
		public string Name
		{
			get { return name; }
			set { Set ( () => Name, ref name, value ); }
		}

		int id;
		public int Id
		{
			get { return id; }
			set { Set ( () => Id, ref id, value ); }
		}

		private void regions_CollectionChanged ( object sender, NotifyCollectionChangedEventArgs e )
		{
			CreateTextureData ();
		}

		public ObservableCollection<GradientRegion> regions;
		public ObservableCollection<GradientRegion> Regions
		{
			get { return regions; }
			set
			{
				// The change handler moves from the old collection to the new one, so only the
				// current collection triggers rebuilds. Assigning the public field directly skips
				// this wiring.
				if ( regions != null )
				{
					regions.CollectionChanged -= regions_CollectionChanged;
				}

				Set ( () => Regions, ref regions, value );

				if ( regions != null )
				{
					regions.CollectionChanged += regions_CollectionChanged;
				}
			}
		}

		/// <summary>
		/// Writes Id, the bounds, and each region's ratios and colors, with numbers in invariant
		/// culture; Name and the range limits are not written. Regions must not be null, because
		/// the loop dereferences it.
		/// </summary>
		public string ToXml ()
		{
			ColorConverter converter = new ColorConverter ();

			System.Text.StringBuilder builder = new System.Text.StringBuilder ();
			builder.AppendFormat ( CultureInfo.InvariantCulture, "<Gradient Id='{0}' LowerBound='{1}' UpperBound='{2}'>\r\n", Id, LowerBound, UpperBound );

			foreach ( GradientRegion region in Regions )
			{
				builder.AppendFormat ( CultureInfo.InvariantCulture, "<Region StartRatio='{0}' EndRatio='{1}' StartColor='{2}' EndColor='{3}' />\r\n",
					region.StartRatio, region.EndRatio, converter.ConvertToString ( region.StartColor ), converter.ConvertToString ( region.EndColor ) );
			}

			builder.AppendFormat ( "</Gradient>\r\n" );

			return builder.ToString ();
		}

		public static GradientData FromXml ( string xml )
		{
			// Expects exactly one Gradient element, since Single throws if there are none or
			// several. Bounds pass through float.Parse and are then clamped by the LowerBound and
			// UpperBound setters to the default 0 to 100 range, because the range limits are not
			// read from the XML.
			var gradientData = ( from gradientElement in XDocument.Parse ( xml ).Descendants ( "Gradient" )
								 select new GradientData
								 {
									 Id = int.Parse ( gradientElement.Attribute ( "Id" ).Value, CultureInfo.InvariantCulture ),
									 LowerBound = float.Parse ( gradientElement.Attribute ( "LowerBound" ).Value, CultureInfo.InvariantCulture ),
									 UpperBound = float.Parse ( gradientElement.Attribute ( "UpperBound" ).Value, CultureInfo.InvariantCulture ),
									 Regions = new ObservableCollection<GradientRegion> (
										 from regionElement in gradientElement.Descendants ( "Region" )
										 select new GradientRegion
										 {
											 StartRatio = double.Parse ( regionElement.Attribute ( "StartRatio" ).Value, CultureInfo.InvariantCulture ),
											 EndRatio = double.Parse ( regionElement.Attribute ( "EndRatio" ).Value, CultureInfo.InvariantCulture ),
											 StartColor = (Color)ColorConverter.ConvertFromString ( regionElement.Attribute ( "StartColor" ).Value ),
											 EndColor = (Color)ColorConverter.ConvertFromString ( regionElement.Attribute ( "EndColor" ).Value ),
										 } )
								 } ).Single ();

			// Needed because the bounds were set while Regions was still null, so
			// CreateTextureData returned without rendering; assigning Regions raises no collection
			// change.
			gradientData.CreateTextureData ();

			return gradientData;
		}

		public static GradientData FromDefault ()
		{
			GradientData gradientData = new GradientData
			{
				LowerBound = 0,
				UpperBound = 100
			};

			gradientData.Regions = new ObservableCollection<GradientRegion> ();
			// With five regions the ratios are 0 to 0.2, 0.2 to 0.4, up to 0.8 to 1.0, and region
			// 2 runs from Green to Blue. Each Add raises CollectionChanged, so the texture is
			// re-rendered per region as well as once more at the end.
			for ( double i = 0; i < DEFAULT_REGION_COUNT; i++ )
			{
				gradientData.Regions.Add ( new GradientRegion
				{
					StartRatio = i / DEFAULT_REGION_COUNT,
					EndRatio = ( i + 1 ) / DEFAULT_REGION_COUNT,
					StartColor = DefaultColors[ (int)i ],
					EndColor = DefaultColors[ (int)( i + 1 ) ],
				} );
			}

			gradientData.CreateTextureData ();

			return gradientData;
		}

		public static GradientData FromSettings ( ColorSettings settings )
		{
			GradientData gradientData = new GradientData
			{
				LowerBound = 0,
				UpperBound = 100
			};

			gradientData.Regions = new ObservableCollection<GradientRegion> ();
			// Each region is copied into a new instance, so later edits here leave the settings'
			// regions unchanged; Active is not copied.
			foreach ( GradientRegion region in settings.ColorRegions )
			{
				gradientData.Regions.Add ( new GradientRegion
				{
					StartRatio = region.StartRatio,
					EndRatio = region.EndRatio,
					StartColor = region.StartColor,
					EndColor = region.EndColor,
				} );
			}

			gradientData.CreateTextureData ();

			return gradientData;
		}

		public void CreateTextureData ()
		{
			// With no regions, the previous texture bytes are kept as they are.
			if ( Regions == null || Regions.Count == 0 )
				return;

			DrawingVisual drawingVisual = new DrawingVisual ();
			// The texture is 2 pixels wide and 1024 tall at 96 DPI, so a region spanning ratios
			// 0.2 to 0.4 covers rows about 205 to 410.
			RenderTargetBitmap renderTarget = new RenderTargetBitmap ( 2, 1024, 96, 96, PixelFormats.Default );

			using ( DrawingContext drawingContext = drawingVisual.RenderOpen () )
			{
				Rect panelTarget = new Rect ( 0, 0, 2, 1024 );
				drawingContext.PushClip ( new RectangleGeometry ( panelTarget ) );

				// Regions are drawn last to first. Each region's rectangle is one unit taller than
				// its span, so at every seam the earlier region's extra row paints over the first
				// row of the region after it.
				for ( int i = Regions.Count - 1; i >= 0; i-- )
				{
					Regions[ i ].Draw ( drawingContext, panelTarget, false, false, false );
				}

				drawingContext.Pop ();
			}

			renderTarget.Render ( drawingVisual );

			// Four bytes per pixel give a stride of 8 and a buffer of 8192 bytes. The field is
			// written directly, not through the TextureData setter.
			int stride = (int)renderTarget.Width * 4;
			textureData = new byte[ (int)renderTarget.Height * stride ];
			renderTarget.CopyPixels ( textureData, stride, 0 );
		}
	}
}
