/*
 * Holds one tank inspection's header data, its plates and its calibration selection, and lays
 * rectangular plates out in rows. AutoPlacePlates loads the plates if needed, groups rectangular
 * plates by row, and centres the middle row on the origin. Rows numbered below the centre are
 * stacked using PWFTop, a top-edge profile built from the plates already placed, to find each
 * plate's height. Rows numbered above the centre only get X positions. PWFTop and PWFBot persist
 * on the instance, and AutoPlacePlates only ever adds to them.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using MilaBex.Devices.MFL;
using FastSerializer;
using System.Collections.Concurrent;

namespace MilaBex.FileFormats.FMTank
{
	public class Tank
	{
		public int AnnularStartAngle = 0;
		public int AnnularWidth;

		/// <summary>
		/// Excluded from serialization; the list reference is volatile so other threads see a
		/// replaced list.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		public volatile List<MFLScannerCalibration> Calibration;
		public string Customer;

		public DateTime Date;

		public int Diameter;

		public string EquipmentSerial;

		[XmlIgnore]
		public string FileLocation;

		[XmlIgnore]
		public bool IsFullyLoaded = false;

		[XmlIgnore]
		public bool IsLoaded = false;

		public string Location;
		public int NorthAngle = 0;

		public int NumberOfAnnulars = 0;

		public string Operator;

		public int Overlap = 50;

		public bool InspectionClosed = false;
		public List<string> CalibrationFile;

		[XmlIgnore()]
		public PointWaveFront PWFBot = new PointWaveFront();

		[XmlIgnore()]
		public PointWaveFront PWFTop = new PointWaveFront();

		public string ServiceCompany;

		public bool Metric = true;

		public string TankID;

		public string SoftwareVersion;

		public bool MFLi3000;
 
		[XmlIgnore]
		public List<Plate> Plates = new List<Plate>();

		/// <summary>
		/// Freescan DAC curve selection
		/// </summary>
        public int? FreescanSelectedCalibration = null;

		/// <summary>
		/// Normal scan DAC curve selection
		/// </summary>
        public int? NormalSelectedCalibration = null;

        /// <summary>
        /// Volatile so reads on other threads see the latest selection; the property reads and
        /// writes it without locking.
        /// </summary>
        private volatile int _currentlySelectedCalibration = 0;
	    public int CurrentlySelectedCalibration
	    {
	        get
	        {
                return _currentlySelectedCalibration;
	        }
            set
            {
                _currentlySelectedCalibration = value;
            }
	    }

		/// <summary>
		/// Zero-padded year, month and day, then Customer and TankID, all joined by hyphens.
		/// </summary>
		public string GetName()
		{
			return String.Format("{0:0000}-{1:00}-{2:00}-{3}-{4}", Date.Year, Date.Month, Date.Day, Customer, TankID);
		}

		/// <summary>
		/// Gives each plate a new empty track list and then forces a garbage collection so the old
		/// track data can be reclaimed.
		/// </summary>
		public void ClearPlateTrackData()
		{
			foreach (Plate tP in this.Plates)
			{
				tP.Tracks = new List<Track>();
			}

			System.GC.Collect();
		}

        /// <summary>
        /// Right-referenced plates have their origin on the right, so X is moved one bounds width
        /// past runningX. For example, runningX -1000 and width 500 give X = -500; other plates
        /// start at runningX.
        /// </summary>
        private void SetPlateX(RectangularPlate rp, float runningX)
        {
            var bounds = rp.GetPath().GetBounds();
            switch(rp.Reference)
            {
                case Plate.PlateReference.BottomRight:
                case Plate.PlateReference.TopRight:
                    rp.Position.X = runningX + bounds.Width;
                    return;
                default:
                    rp.Position.X = runningX;
                    return;
            }
        }

		public void AutoPlacePlates()
		{
			int minRow = int.MaxValue;
			int maxRow = int.MinValue;
			int centerRow;

			int minPlate = int.MaxValue;
			int maxPlate = int.MinValue;

			var rowWidth = new Dictionary<int, float>();
			var rowPlates = new Dictionary<int, List<RectangularPlate>>();

			// When plates are not fully loaded, the list is replaced with one loaded by
			// TankFileHelper.
			if (!this.IsFullyLoaded)
			{
				this.Plates = TankFileHelper.LoadPlates(this);
			}


			// Plates that are not RectangularPlate are skipped, so they take no part in placement.
			foreach (var p in this.Plates)
			{
				if (p is RectangularPlate)
				{
					var rp = p as RectangularPlate;

					minRow = Math.Min(minRow, rp.Row);
					maxRow = Math.Max(maxRow, rp.Row);

					minPlate = Math.Min(minPlate, rp.PlateNum);
					maxPlate = Math.Max(maxPlate, rp.PlateNum);

					var bounds = rp.GetPath().GetBounds();

					if (!rowWidth.ContainsKey(rp.Row))
					{
						rowWidth.Add(rp.Row, bounds.Width);
						var tmp = new List<RectangularPlate>();
						tmp.Add(rp);
						rowPlates.Add(rp.Row, tmp);
					}
					else
					{
						rowWidth[rp.Row] += bounds.Width;
						rowPlates[rp.Row].Add(rp);
					}
				}
			}

			centerRow = (maxRow + minRow) / 2; // Integer division rounds down, Plates should start on row 0 or 1

			// Only the centre row is sorted; the other rows keep their order from Plates. If there
			// are no rectangular plates, or the centre row is empty (for example rows 0 and 2
			// only), this lookup throws KeyNotFoundException.
			rowPlates[centerRow].Sort(new PlateComparer());

			// Starts the row half its total width left of zero. For example, three plates 1000
			// wide start at -1500 and span -1500 to 1500.
			var runningX = (-rowWidth[centerRow]) / 2;

			foreach (var rp in rowPlates[centerRow])
			{
				var bounds = rp.GetPath().GetBounds();
				this.SetPlateX(rp, runningX);

			    // Each plate is centred vertically on y=0, and its top and bottom edges over its X
			    // span are recorded in PWFTop and PWFBot.
			    switch (rp.Reference)
			    {
                    case Plate.PlateReference.BottomLeft:
                    case Plate.PlateReference.BottomRight:
						rp.Position.Y = -bounds.Height / 2;
						this.PWFTop.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y + bounds.Height), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y + bounds.Height));
						this.PWFBot.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y));
			            break;
                    default:
						rp.Position.Y = bounds.Height / 2;
						this.PWFTop.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y));
						this.PWFBot.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y - bounds.Height), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y - bounds.Height));
			            break;
			    }

				runningX += bounds.Width;
			}

            // Top Rows if any
			if (centerRow > minRow)
			{
				// Rows are placed nearest-first, so each row rests on the PWFTop profile left by
				// the row placed before it.
				for (int i = centerRow - 1; i >= minRow; i--)
				{
					if (rowPlates.ContainsKey(i))
					{
						runningX = (-rowWidth[i]) / 2;

						foreach (var rp in rowPlates[i])
						{
							var bounds = rp.GetPath().GetBounds();
							this.SetPlateX(rp, runningX);

						    // h is the highest PWFTop value across the plate's X span. The plate's
						    // bottom edge sits at h: bottom-referenced plates take Y = h, and
						    // others take Y = h plus their height.
						    var h = this.PWFTop.Max(rp.Position.X + bounds.Left, rp.Position.X + bounds.Right);
                            // Position.X was already set, so advancing runningX before the switch
                            // does not affect this plate.
                            runningX += bounds.Width;

				            switch (rp.Reference)
				            {
				                case Plate.PlateReference.BottomLeft:
				                case Plate.PlateReference.BottomRight:
				                    rp.Position.Y = h;
				                    this.PWFTop.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y + bounds.Height), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y + bounds.Height));
				                    this.PWFBot.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y));
				                    break;
				                default:
				                    rp.Position.Y = h + bounds.Height;
				                    this.PWFTop.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y));
				                    this.PWFBot.Add(new PointLR(rp.Position.X - bounds.Left, rp.Position.Y - bounds.Height), new PointLR(rp.Position.X + (bounds.Width - bounds.Left), rp.Position.Y - bounds.Height));
				                    break;
				            }

				            
						}
					}
				}
			}

			// Bottom Rows if any
			if (centerRow < maxRow)
			{
				// These rows get only X positions; Y is left unchanged and neither profile is
				// updated.
				for (int i = centerRow + 1; i <= maxRow; i++)
				{
					if (rowPlates.ContainsKey(i))
					{
						runningX = (-rowWidth[i]) / 2;
						foreach (var rp in rowPlates[i])
						{
							var bounds = rp.GetPath().GetBounds();
							this.SetPlateX(rp, runningX);
							runningX += bounds.Width;
						}
					}
				}
			}


		}
	}
}
