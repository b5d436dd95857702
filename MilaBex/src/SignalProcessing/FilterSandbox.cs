/*
 * Holds one scan as a 2-D array of doubles, runs it through an ordered list of IFilter stages, and
 * turns the results into byte arrays that can be serialized, reloaded and drawn. Data moves
 * between two dictionaries: StoredData holds working double arrays by name, starting with "raw",
 * and ProcessedStoredData holds the byte arrays kept for "BSF", "TOP", "BOTTOM" and "TOPBOTTOM",
 * which GetData, the bitmap helpers and GetObjectData read. Calls that push settings into filters
 * must come before Filter, because Filter empties the filter list and drops StoredData when it
 * finishes. Calibration peaks from ConfigDetails drive a five-band mapping between sensor values
 * and 0–100 grey levels, in both directions. The static helpers share one XNA graphics device,
 * created when the type loads, to pack data into textures, render them through an effect and copy
 * them into GDI+ bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using FastSerializer.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProtoBuf;
using MilaBex.AForgeHelper;
using MilaBex.FileFormats.FMTank;
using MilaBex.Xna;
using Rectangle = System.Drawing.Rectangle;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Serialized through ISerializable, so only what GetObjectData writes survives: the byte
    /// arrays and the watershed results. Filters, working doubles, textures and Configuration are
    /// not written.
    /// </summary>
    [Serializable]
    public class FilterSandbox : ISerializable, IDisposable
    {
        /// <summary>
        /// Names the result sets a caller can ask for. GetData(FilteredSet) maps only TOP, BOTTOM,
        /// TOPBOTTOM and RAW (which returns the "BSF" array). Every other member throws there.
        /// </summary>
        public enum FilteredSet
        {
            TOP = 0,
            BOTTOM = 1,
            TOPBOTTOM = 2,
            TOPpix = 3,
            BOTTOMpix = 4,
            TOPBOTTOMpix = 5,
            RAW = 6,
            RAW_ADJUSTED = 7
        }

        /// <summary>
        /// Bit flags that can be combined. The compound values are ORs of the single bits: BatchYUP
        /// is 4 | 8 = 12, BatchXUP is 2 | 8 = 10, BatchXYUP is 2 | 4 | 8 = 14, and BatchALL is 1 |
        /// 2 | 4 | 8 = 15.
        /// </summary>
        private const int BatchZ = 1;
        private const int BatchX = 2;
        private const int BatchY = 4;
        private const int BatchUP = 8;
        private const int BatchYUP = 12;
        private const int BatchXUP = 10;
        private const int BatchXYUP = 14;
        private const int BatchALL = 15;

        //This represents the size of a particular set of data.
        public static Vector2 DataSize;
        /// <summary>
        /// Static and shared by every instance. UpdateFilters rebuilds it as two triangles that
        /// cover clip space from -1 to 1. Texture v runs from 0 at the top edge to 1 at the bottom
        /// edge.
        /// </summary>
        public static List<VertexPositionTexture> Vertexes = new List<VertexPositionTexture>();
        /// <summary>
        /// Filled from the BlobDetectionOrganic stage during Filter, or from the stream in the
        /// deserialization constructor. It has no initializer, so it stays null until one of those
        /// sets it.
        /// </summary>
        public List<WatershedPixel> Watersheds;
        public Dictionary<int, WatershedPixel> WaterShedMin; 
        private double[] HighPassValuesBFIR_Across;
        private double[] HighPassValuesBFIR_Along;
        private double[] LowPassValuesBFIR_Across;
        private double[] LowPassValuesBFIR_Along;
        /// <summary>
        /// When true, PreSaveProcessing stores TOP, BOTTOM and TOPBOTTOM as clamped raw values
        /// instead of calibrated grey levels.
        /// </summary>
        public bool OverrideByteSave;
        [NonSerialized]
        private List<IFilter> FilterList = new List<IFilter>();
        public FileFormatVersion FileFormatVersion = FileFormat.Version;
        [NonSerialized]
        public Dictionary<string, double[,]> StoredData = new Dictionary<string, double[,]>();
        /// <summary>
        /// Byte results that survive serialization. GetData and the bitmap helpers read only from
        /// here.
        /// </summary>
        public Dictionary<string, byte[,]> ProcessedStoredData = new Dictionary<string, byte[,]>();
        [NonSerialized]
        public Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> StoredDataGpu = new Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D>();
        private bool OutputBitmaps;
        private bool disposed;
        private ConfigDetails Configuration;
        [NonSerialized]
        public int ModulatingFilterLength;
        private int channelsToDisable;

        [NonSerialized] 
        private static System.Windows.Forms.Control dummyControl = new System.Windows.Forms.Control();
        [NonSerialized] 
        private static GraphicsDeviceService graphicsDeviceService = GraphicsDeviceService.AddRef(dummyControl.Handle, 800, 600);
        [NonSerialized] 
        private static ServiceContainer srvContainer = new ServiceContainer(typeof(IGraphicsDeviceService), graphicsDeviceService);
        [NonSerialized]
        public static Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice = graphicsDeviceService.GraphicsDevice;
        [NonSerialized] 
        public static ContentManager ContentMgr = new ContentManager(srvContainer);

        /// <summary>
        /// Each set pushes the new value into every filter that implements INeedsChannelsToDisable.
        /// SetCalibrationPeaks pushes it again after it loads the peaks.
        /// </summary>
        public int ChannelsToDisable
        {
            get { return channelsToDisable; }
            set
            {
                channelsToDisable = value;
                var channelFilters = FilterList.Where(filter => filter is INeedsChannelsToDisable);
                foreach (var filter in channelFilters)
                {
                    var cFilter = (INeedsChannelsToDisable)filter;
                    cFilter.SetChannelsToDisable(ChannelsToDisable);
                }
            }
        }

        /// <summary>
        /// Leaves FilterList and the dictionaries at their field initializers, with no "raw" data,
        /// so the filter pipeline has nothing to work on until SetData is called.
        /// </summary>
        public FilterSandbox()
        {
        }

        /// <summary>
        /// Rebuilds an instance from the "data" blob written by GetObjectData. Field initializers
        /// still run, so StoredData and FilterList start empty. Only format V1 is read. For any
        /// other version, ProcessedStoredData stays empty and the watershed fields stay null.
        /// </summary>
        protected FilterSandbox(SerializationInfo info, StreamingContext context)
        {
            var serializationReader = new SerializationReader((byte[])info.GetValue("data", typeof(byte[])));
            FileFormatVersion = (FileFormatVersion)serializationReader.ReadInt32();
            switch (FileFormatVersion)
            {
                case FileFormatVersion.V1:
                    // Number of byte arrays that follow. Each one is stored as a key, its first
                    // dimension, and its bytes flattened in row-major order.
                    int length = serializationReader.ReadInt32();
                    ProcessedStoredData = new Dictionary<string, byte[,]>();
                    for (int i = 0; i < length; i++)
                    {
                        string key = serializationReader.ReadString();
                        int dim0Length = serializationReader.ReadInt32();
                        byte[] serArray = serializationReader.ReadByteArray();
                        // The second dimension is rebuilt by division. Example: dim0Length 3 with
                        // 12 bytes gives a 3×4 array. BlockCopy then refills it row by row,
                        // matching the way GetObjectData flattened it.
                        var data = new byte[dim0Length, serArray.Length / dim0Length];
                        Buffer.BlockCopy(serArray, 0, data, 0, data.Length);
                        ProcessedStoredData.Add(key, data);
                        serArray = null;
                        data = null;
                    }
                    try
                    {
                        // Header for the watershed list. A negative value means null, 0 means an
                        // empty list, and a positive value means entries follow.
                        int readHeader = serializationReader.ReadInt32();
                        if (readHeader < 0)
                        {
                            Watersheds = null;
                        }
                        else if (readHeader == 0)
                        {
                            Watersheds = new List<WatershedPixel>();
                        }
                        else
                        {
                            byte firstByte = serializationReader.ReadByte();
                            // Peeks one byte and steps back, so the ReadByteArray or ReadObject
                            // that follows still starts at the beginning of the block.
                            serializationReader.BaseStream.Seek(-1, SeekOrigin.Current);
                            switch (firstByte) 
                            {
                                case 207: //magic seems to work thus far
                                    byte[] watershedData = serializationReader.ReadByteArray();
                                    using(var mStream = new MemoryStream(watershedData))
                                        Watersheds = Serializer.Deserialize<List<WatershedPixel>>(mStream);
                                    break;
                                default: //in case we find an older binary data to read back
                                    Watersheds = new List<WatershedPixel>();
                                    // In the older layout the header is the number of objects, and
                                    // each is read back with ReadObject.
                                    for (int i = 0; i < readHeader; i++)
                                    {
                                        var wsPixel = (WatershedPixel)serializationReader.ReadObject();
                                        Watersheds.Add(wsPixel);
                                    }
                                    break;
                            }
                        }
                        // Same three-way header for the minimum map. In the older layout, each
                        // entry is an int key followed by an object.
                        readHeader = serializationReader.ReadInt32();
                        if (readHeader < 0)
                        {
                            WaterShedMin = null;
                        }
                        else if (readHeader == 0)
                        {
                            WaterShedMin = new Dictionary<int, WatershedPixel>();
                        }
                        else
                        {
                            byte firstByte = serializationReader.ReadByte();
                            serializationReader.BaseStream.Seek(-1, SeekOrigin.Current);
                            switch (firstByte)
                            {
                                case 207: //magic seems to work thus far
                                    byte[] watershedData = serializationReader.ReadByteArray();
                                    using (var mStream = new MemoryStream(watershedData))
                                        WaterShedMin = Serializer.Deserialize<Dictionary<int, WatershedPixel>>(mStream);
                                    break;
                                default: 
                                    WaterShedMin = new Dictionary<int, WatershedPixel>();
                                    for (int i = 0; i < readHeader; i++)
                                    {
                                        var key = serializationReader.ReadInt32();
                                        var wsPixel = (WatershedPixel)serializationReader.ReadObject();
                                        WaterShedMin.Add(key, wsPixel);
                                    }
                                    break;
                            }
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        //End of MemoryStream reached
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates an instance of FilterSandbox.
        /// This uses a default set of filters. There is no way to change this yet.
        /// </summary>
        /// <param name="d">raw data</param>
        public FilterSandbox(double[,] d, ConfigDetails conf)
        {
            // Order matters here. "raw" must be in StoredData before SetDefaultFilterList, which
            // sizes the shift filter from its dimensions. UpdateFilters then builds each filter's
            // structure for those dimensions.
            StoredData = new Dictionary<string, double[,]>();
            StoredDataGpu = new Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D>();
            Configuration = conf;
            SetDataSize(ref d);
            StoredData.Add("raw", d);
            SetDefaultFilterList();
            UpdateFilters();
        }

        /// <summary>
        /// Creates a new instance of FilterSandbox, using a custom set of filters.
        /// </summary>
        /// <param name="d">raw data</param>
        /// <param name="filters">named set of filters. Changing the set name with change the name of the resulting data.</param>
        public FilterSandbox(double[,] d, List<IFilter> filters, ConfigDetails conf)
        {
            // Uses the caller's filter list as given. StoredData comes from the field initializer,
            // and the default coefficient arrays are never set.
            Configuration = conf;
            SetDataSize(ref d);
            StoredData.Add("raw", d);
            FilterList = filters;
            UpdateFilters();
        }

        #region Filters

        /// <summary>
        /// Builds the fixed pipeline in the order Filter runs it. BatchShiftFilter is handed "BSF"
        /// and the raw dimensions, ModulatingFilter is handed "BSF" and "FFT", and
        /// BlobDetectionOrganic is handed "FFT". Needs StoredData["raw"] to exist.
        /// </summary>
        private void SetDefaultFilterList()
        {
            //This can totally be split off to allow for different filters in the future
            LowPassValuesBFIR_Across = new double[] { -0.0001045172794321, 3.501142028624e-14, 0.0006865681534571, -3.724619179388e-16, -0.00264452267421, -4.589876865676e-14, 0.007659660407391, 1.069395468236e-13, -0.018559797771, -1.770913165215e-13, 0.04070645239202, 2.45130081108e-13, -0.09052687426884, -2.94445471589e-13, 0.3127809714185, 0.5000000000003, 0.3127809714185, -2.94445471589e-13, -0.09052687426884, 2.45130081108e-13, 0.04070645239202, -1.770913165215e-13, -0.018559797771, 1.069395468236e-13, 0.007659660407391, -4.589876865676e-14, -0.00264452267421, -3.724619179388e-16, 0.0006865681534571, 3.501142028624e-14, -0.0001045172794321 };
            LowPassValuesBFIR_Along = new double[] { -0.00129635771199397, -0.00540633818316935, -0.0123871442676039, -0.0107449738568952, 0.0204205192777901, 0.0903696361832531, 0.178420922954359, 0.24062373560426, 0.24062373560426, 0.178420922954359, 0.0903696361832531, 0.0204205192777901, -0.0107449738568952, -0.01779348245077325, -0.00129635771199397 };
            HighPassValuesBFIR_Across = new double[] {-0.00425297680596732, -0.00860990803028219, -0.0209134152723574, -0.0393811096395561, -0.0592785907197913, -0.074583906283069, 0.923740117690417, -0.074583906283069, -0.0592785907197913, -0.0393811096395561, -0.0209134152723574, -0.00860990803028219, -0.00425297680596732};
            HighPassValuesBFIR_Along = new double[]{-0.0156851226981459, -0.0175357792903537, -0.0193822200112478, -0.0212031579734029, -0.0229771187425783, -0.0246827715538221, -0.0262992623297205, -0.0278065425991002, -0.0291856884474006, -0.061910506173733906, -0.0323881638797156, -0.0330981584518373, -0.0336120369289387, -0.033923082145328, 0.9659727808493, -0.033923082145328, -0.0336120369289387, -0.0330981584518373, -0.0323881638797156, -0.0314913023983632, -0.0304192037753707, -0.0291856884474006, -0.0278065425991002, -0.0262992623297205, -0.0246827715538221, -0.0229771187425783, -0.0212031579734029, -0.0193822200112478, -0.0175357792903537, -0.0156851226981459};
            FilterList = new List<IFilter>();
            var offsetsExp = new List<int> { -3, -1, 0, -33 };
            var LPfCustom = new List<double[,]>();
            LPfCustom.Add(new double[,]{{5,9,3,-1,-12,-14,-14},
                                        {6,9,4,-1,-10,-12,-11},
                                        {5,5,3,0,-6,-8,-7},
                                        {2,1,1,1,1,-1,-1},
                                        {-4,-2,-2,3,6,8,5},
                                        {-4,-8,-1,2,12,11,12},
                                        {-7,-8,-2,1,14,12,14}});
            LPfCustom.Add(new double[,]{{-3,-4, -5,-5, -3,-4,-1,-2,-3,-2},
                                        {-6,-9,-12,-14,-14,-13,-9,-7,-7,-4},
                                        {-10,-16,-19,-24,-23,-22,-15,-12,-10,-6},
                                        {-11,-15,-20,-24,-25,-24,-19,-14,-10,-6},
                                        {-11,-16,-20,-25,-26,-26,-20,-16,-10,-8},
                                        {-8,-11,-14,-19,-21,-19,-16,-12,-8,-5},
                                        {-6,-6,-9,-10,-13,-11,-11,-8,-6,-4}});

            /**Filters for Datafile**/
            LPfCustom.Add(new double[,]{{10,10,11,10,11,9,9},
                                        {10,12,13,14,13,11,10},
                                        {12,15,16,16,16,14,11},
                                        {13,16,18,19,18,15,12},
                                        {12,16,20,20,19,15,12},
                                        {10,12,16,17,16,13,10},
                                        {6,7,9,10,9,8,7},
                                        {1,1,0,0,0,2,3},
                                        {-3,-5,-9,-25,-8,-4,-2},
                                        {-7,-10,-14,-14,-14,-8,-5},
                                        {-9,-11,-15,-16,-14,-10,-7},
                                        {-7,-10,-13,-15,-13,-10,-7},
                                        {-8,-7,-11,-11,-10,-8,-6},
                                        {-5,-5,-7,-7,-7,-6,-5},
                                        {-3,-4,-4,-5,-4,-4,-4}});
            LPfCustom.Add(new double[,]{{-31.81657137, -39.9050231, -28.85794162},
                                        {-29.51718026, -37.39432171, -27.01701629},
                                        {-5.719923825, -7.525587085, -5.427604804},
                                        {21.28913784, 26.8063027, 19.52988889},
                                        {29.91666001, 37.87111715, 27.70109448},
                                        {19.13550648, 24.00634498, 17.67156834}});

            // Gets the four offsets in offsetsExp and the row and column counts of the raw array.
            BatchShiftFilter BatchShiftFilter = new BatchShiftFilter(-1, "BSF", StoredData["raw"].GetLength(0), StoredData["raw"].GetLength(1), offsetsExp, false);
            FilterList.Add(BatchShiftFilter);

            // One threshold per entry, four in all, handed to the blob detector.
            double[] thresholds = { 0.7, 0.7, 0.7, 0.7 };
            // The object initializer adds two along-track arrays and two across-track arrays to
            // the filter's collections, in the order listed.
            FilterList.Add(new ModulatingFilter("BSF", "FFT", BatchALL, 2.0, false)
            {
                AlongFilters = { HighPassValuesBFIR_Along, LowPassValuesBFIR_Along },
                AcrossFilters = { LowPassValuesBFIR_Across, HighPassValuesBFIR_Across }
            });
            FilterList.Add(new BlobDetectionOrganic("FFT", thresholds));
        }

        /// <summary>
        /// Passes the thickness to every filter that implements INeedsThickness. With none present,
        /// nothing happens.
        /// </summary>
        public void SetPlateThickness(decimal thickness)
        {
            var targetFilters = FilterList.Where(filter => filter is INeedsThickness).Select(filter => filter);
            foreach (var filter in targetFilters)
            {
                var f = (INeedsThickness)filter;
                f.SetThickness(thickness);
            }
        }

        /// <summary>
        /// Loads top/bottom settings from the named file and hands them, with the peaks, to the
        /// calibration filter.
        /// </summary>
        public void SetCalibrationPeaks(ConfigDetails peaks, string filename)
        {
            TopBottomSetting settings = new TopBottomSetting();
            TopBottomFiles tbFiles = new TopBottomFiles();
            // The settings object created above is replaced by the one LoadSettings returns.
            settings = tbFiles.LoadSettings(filename);

            var filterList = FilterList.Where(filter => filter is INeedsCalibrationFilter).Select(filter => filter);
            var anyFilter = filterList.Any();
            // More than one calibration filter throws. Zero is allowed, and the loop below then
            // does nothing.
            if (filterList.Count() > 1)
                throw new Exception("more than one top/bottom weighting filter");

            var calFilters = FilterList.Where(filter => filter is INeedsCalibrationFilter);
            foreach (var filter in calFilters)
            {
                var calFilter = (INeedsCalibrationFilter)filter;
                calFilter.SetCalibrationPeaks(peaks, settings);
            }

            // Pushes the current ChannelsToDisable again, so filters see it after calibration is
            // set.
            var channelFilters = FilterList.Where(filter => filter is INeedsChannelsToDisable);
            foreach (var filter in channelFilters)
            {
                var cFilter = (INeedsChannelsToDisable)filter;
                cFilter.SetChannelsToDisable(ChannelsToDisable);
            }
        }

        /// <summary>
        /// Gives the same array reference to the single AutoBiasFilter. With none present it
        /// returns quietly. With more than one it throws before assigning anything.
        /// </summary>
        public void SetAutoBiasValues(int[] autobias)
        {
            var autobiasFilters = FilterList.Where(filter => filter is AutoBiasFilter).Select(filter => filter);
            if (!autobiasFilters.Any())
                return;

            if (autobiasFilters.Count() > 1)
                throw new Exception("more than one auto bias filter");

            var targetFilters = FilterList.Where(filter => filter is AutoBiasFilter);
            foreach (var filter in targetFilters)
            {
                var f = (AutoBiasFilter)filter;
                f.AutoBias = autobias;
            }
        }

        /// <summary>
        /// Resets the shared quad in Vertexes, then has every filter size its internal structures
        /// to the raw array's rows and columns. Must follow any change to "raw".
        /// </summary>
        private void UpdateFilters()
        {
            Vertexes = new List<VertexPositionTexture>();
            Vertexes.AddRange(new[] { new VertexPositionTexture(new Vector3(-1f, 1f, 0f), new Vector2(0f, 0f)), 
                                          new VertexPositionTexture(new Vector3(1f, 1f, 0f), new Vector2(1f, 0f)),
                                          new VertexPositionTexture(new Vector3(-1f, -1f, 0f), new Vector2(0f, 1f)),
                                          new VertexPositionTexture(new Vector3(-1f, -1f, 0f), new Vector2(0f, 1f)),
                                          new VertexPositionTexture(new Vector3(1f, 1f, 0f), new Vector2(1f, 0f)),
                                          new VertexPositionTexture(new Vector3(1f, -1f, 0f), new Vector2(1f, 1f))});

            foreach (var f in FilterList)
            {
                f.GenerateStructure(StoredData["raw"].GetLength(0), StoredData["raw"].GetLength(1));
            }
        }
        /// <summary>
        /// Runs every filter in list order over StoredData, passing batches to each. The dictionary
        /// is passed by ref, so a filter may replace it. When all filters have run, the byte arrays
        /// are generated and the filter list and working data are released.
        /// </summary>
        public void Filter(int HalfResolution, int batches)
        {
            if (FilterList == null)
                SetDefaultFilterList();
            Stopwatch sw = new Stopwatch();

            // Each slot is set to null after its filter runs, and ClearFilters then sets
            // FilterList itself to null. Calls that walk FilterList, such as GetOffset,
            // GetMinimumDataLength and the settings pushers, must come before this method.
            for (int i = 0; i < FilterList.Count; i++)
            {
                var f = FilterList[i];
                sw.Restart();
                if (f is ModulatingFilter)
                {
                    var modFilter = f as ModulatingFilter;
                    modFilter.ModulationLength = ModulatingFilterLength;
                }
                f.ApplyFilter(ref StoredData, batches);
                sw.Stop();

                // The detector's watershed results are copied out before its slot is cleared, so
                // they outlive the filter.
                if (f is BlobDetectionOrganic)
                {
                    var blobDet = f as BlobDetectionOrganic;
                    Watersheds = blobDet.WatershedPixels;
                    WaterShedMin = blobDet.WaterShedMin;
                }
                FilterList[i] = null; //dispose of the filter list as we go, this hopefully triggers the GC
            }
            ClearFilters();
        }

        /// <summary>
        /// Converts the filtered doubles to bytes through GenerateData, then sets StoredData to
        /// null. From then on only ProcessedStoredData and the watershed fields hold results.
        /// </summary>
        private void ClearFilters()
        {
            FilterList = null;
            GenerateData();
            foreach (var data in ProcessedStoredData)
            {
                if (!data.Key.Equals("BSF") && !data.Key.Equals("TOP") && !data.Key.Equals("BOTTOM") && !data.Key.Equals("TOPBOTTOM"))
                {
                    ProcessedStoredData.Remove(data.Key);
                }
            }
            StoredData = null;
            GC.Collect();
        }

        /// <summary>
        /// Replaces the input and rebuilds the filter structures for its size. StoredData must
        /// still exist, so this only works before Filter has run.
        /// </summary>
        public void SetData(double[,] d)
        {
            StoredData.Clear();
            StoredData.Add("raw", d);
            SetDataSize(ref d);
            UpdateFilters();
        }

        /// <summary>
        /// DataSize is static, so the last instance to set it wins. Example: a 2000×256 array gives
        /// X = 256 / 4 = 64 and Y = 2000. Integer division drops any remainder of columns.
        /// </summary>
        private void SetDataSize(ref double[,] d)
        {
            DataSize = new Vector2(d.GetLength(1) / 4, d.GetLength(0));
        }

        /// <summary>
        /// Once the data has been passed through all the filters, this method will convert everything into byte arrays so
        /// that they can be saved to disk.
        /// </summary>
        private void GenerateData()
        {
            // A null StoredData is replaced with an empty one. An empty one starts a Filter pass
            // with fixed arguments 128 and 4.
            if (StoredData == null)
                StoredData = new Dictionary<string, double[,]>();

            if (StoredData.Count == 0)
                Filter(128, 4);

            // Starts a fresh byte dictionary, fills it through PreSaveProcessing, and leaves
            // StoredData empty rather than null.
            ProcessedStoredData = new Dictionary<string, byte[,]>();
            PreSaveProcessing();
            StoredData = new Dictionary<string, double[,]>();
        }

        /// <summary>
        /// Generates the byte data on first use, then returns the array for the requested set. A
        /// key missing from ProcessedStoredData throws KeyNotFoundException.
        /// </summary>
        public byte[,] GetData(FilteredSet Set)
        {
            if (ProcessedStoredData.Count == 0)
                GenerateData();
            switch (Set)
            {
                case FilteredSet.BOTTOM:
                    return ProcessedStoredData["BOTTOM"];
                case FilteredSet.TOP:
                    return ProcessedStoredData["TOP"];
                case FilteredSet.TOPBOTTOM:
                    return ProcessedStoredData["TOPBOTTOM"];
                case FilteredSet.RAW:
                    return ProcessedStoredData["BSF"];
                default:
                    throw new Exception("data set not found");
            }
        }

        /// <summary>
        /// Returns the offsets of the first filter whose exact type is BatchShiftFilter, so
        /// subclasses do not match. Returns (0, 0) when there is none.
        /// </summary>
        public BatchShiftFilterOffset GetOffset()
        {
            foreach (var filter in FilterList)
                if (filter.GetType() == typeof(BatchShiftFilter))
                {
                    var batchshift = (BatchShiftFilter)filter;
                    return batchshift.GetOffsets();
                }
            return new BatchShiftFilterOffset(0, 0);
        }

        /// <summary>
        /// Side profile of one 64-column batch: for each row, the largest value across that batch's
        /// columns. Example: batch 2 reads columns 128 to 191. The result has one byte per row.
        /// </summary>
        public byte[] GetSideView(FilteredSet set, int batch)
        {
            var data = GetData(set);

            var sideview = new byte[data.GetLength(0)];
            var offset = batch * 64;
            for (int i = 0; i < data.GetLength(0); i++)
            {
                byte max = 0;
                for (int bout = 0; bout < 64; bout++)
                    max = Math.Max(max, data[i, bout + offset]);
                sideview[i] = max;
            }
            return sideview;
        }

        /// <summary>
        /// Copies one 64-column batch into a new 8-bit indexed bitmap, one bitmap row per data row,
        /// and applies the Jet palette. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetBatchBitmap(FilteredSet set, int batch, ColorPalette palette)
        {
            var data = GetData(set);

            var bitmap = new Bitmap(64, data.GetLength(0), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            var bmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
            var bytes = new byte[bmpData.Stride * bmpData.Height];
            var offset = batch * 64;
            for (int i = 0; i < data.GetLength(0); i++)
            {
                // A 64-pixel row at 8 bits is 64 bytes, a multiple of 4, so the stride equals the
                // width and rows can be packed at i * 64.
                var rowOffset = i * 64;
                for (int bout = 0; bout < 64; bout++)
                    bytes[rowOffset + bout] = data[i, bout + offset];
            }
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bmpData.Scan0, bytes.Length);
            bitmap.UnlockBits(bmpData);
            bitmap.Palette = CustomPalette.Jet(bitmap.Palette, 255);
            return bitmap;
        }

        /// <summary>
        /// Returns TOPBOTTOM, generating it if needed. When that key is absent it returns a zeroed
        /// 1×64 array instead of throwing.
        /// </summary>
        public byte[,] GetData()
        {
            if (ProcessedStoredData.Count == 0)
                GenerateData();
            if (!ProcessedStoredData.ContainsKey("TOPBOTTOM"))
                return new byte[1, 64];
            return ProcessedStoredData["TOPBOTTOM"];
        }

        /// <summary>
        /// Smallest input length the pipeline accepts: the largest minimum reported by any
        /// IMinimumDataLength filter, plus the largest start or end margin of any BatchShiftFilter.
        /// Example: minima 30 and 50 with margins 3 and 33 give 50 + 33 = 83.
        /// </summary>
        public int GetMinimumDataLength()
        {
            var minLengths = from filter in FilterList where filter is IMinimumDataLength select ((IMinimumDataLength)filter).GetMinimumDataLength();
            // The extra 0 keeps Max from throwing when no filter reports a minimum.
            int minLength = minLengths.Concat(new[] { 0 }).Max();
            int maxExtraOffset = 0;
            foreach (IFilter filter in FilterList)
            {
                if (filter is BatchShiftFilter)
                {
                    var batchShiftFilter = filter as BatchShiftFilter;
                    BatchShiftFilterOffset offset = batchShiftFilter.GetOffsets();
                    maxExtraOffset = Math.Max(maxExtraOffset, Math.Max(offset.StartMargin, offset.EndMargin));
                }
            }

            return minLength + maxExtraOffset;
        }

        /// <summary>
        /// Turns the working doubles into bytes. TOP, BOTTOM and TOPBOTTOM go through calibration
        /// when Configuration is set and OverrideByteSave is false, and are otherwise clamped raw.
        /// BSF is always clamped raw. Other keys are dropped. A null or empty StoredData leaves
        /// ProcessedStoredData untouched.
        /// </summary>
        public void PreSaveProcessing()
        {
            if (StoredData == null)
                return;
            if (StoredData.Count > 0)
            {
                ProcessedStoredData = new Dictionary<string, byte[,]>();

                foreach (var kvp in StoredData)
                {
                    if (kvp.Key == "TOP" || kvp.Key == "BOTTOM" || kvp.Key == "TOPBOTTOM")
                    {
                        if (Configuration != null && !OverrideByteSave)
                            ProcessedStoredData.Add(kvp.Key, ConvertDoubleToByteArray(kvp.Value));
                        else
                            ProcessedStoredData.Add(kvp.Key, ConvertDoubleToByteArray(kvp.Value, true));
                    }
                    else
                        if (kvp.Key == "BSF")
                        {
                            ProcessedStoredData.Add(kvp.Key, ConvertDoubleToByteArray(kvp.Value, true));
                        }
                }
                StoredData = new Dictionary<string, double[,]>();
                GC.Collect();
            }
        }

        /// <summary>
        /// Rebuilds StoredData from every stored byte array through CalculateAdc. It therefore
        /// needs Configuration.PeaksList to hold a peak set for each 64-column group.
        /// </summary>
        public void PostLoadProcessing()
        {
            StoredData = new Dictionary<string, double[,]>();
            foreach (KeyValuePair<string, byte[,]> kvp in ProcessedStoredData)
            {
                StoredData.Add(kvp.Key, ConvertByteToDoubleArray(kvp.Value));
            }
        }

        /// <summary>
        /// Writes the layout the deserialization constructor reads: the version, the count, then
        /// for each array its key, first dimension and flattened bytes. Then each watershed
        /// collection follows as a header (-1 for null, else its count) and, only when the count is
        /// above zero, a protobuf byte block.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var serializationWriter = new SerializationWriter();
            serializationWriter.Write((int)FileFormatVersion);
            serializationWriter.Write(ProcessedStoredData.Count);
            foreach (var kv in ProcessedStoredData)
            {
                byte[,] array = kv.Value;
                var serArray = new byte[array.Length];
                Buffer.BlockCopy(array, 0, serArray, 0, array.Length);
                serializationWriter.Write(kv.Key);
                serializationWriter.Write(array.GetLength(0));
                serializationWriter.Write(serArray);
            }
            if (Watersheds == null)
                serializationWriter.Write(-1);
            else
            {
                serializationWriter.Write(Watersheds.Count);
                if (Watersheds.Count > 0)
                {
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        Serializer.Serialize(mStream, Watersheds);
                        serializationWriter.Write(mStream.ToArray());
                    }
                }
            }

            if (WaterShedMin == null)
                serializationWriter.Write(-1);
            else
            {
                serializationWriter.Write(WaterShedMin.Count);
                if (WaterShedMin.Count > 0)
                {
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        Serializer.Serialize(mStream, WaterShedMin);
                        serializationWriter.Write(mStream.ToArray());
                    }
                }
            }

            info.AddValue("data", serializationWriter.ToArray());
        }

        /// <summary>
        /// Copies a list of rows into a rectangular array, taking the width from the first row. An
        /// empty list throws, and a shorter later row throws IndexOutOfRangeException.
        /// </summary>
        public static double[,] ConvertUintToDoubleArray(List<uint[]> source)
        {
            var target = new double[source.Count, source[0].Length];
            for (int i = 0; i < source.Count; i++)
                for (int j = 0; j < source[0].Length; j++)
                    target[i, j] = source[i][j];
            return target;
        }

        /// <summary>
        /// Same shape rule as above. Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5
        /// becomes 4.
        /// </summary>
        public static uint[,] ConvertDoubleToUintArray(List<double[]> source)
        {
            var target = new uint[source.Count, source[0].Length];
            for (int i = 0; i < source.Count; i++)
                for (int j = 0; j < source[0].Length; j++)
                    target[i, j] = (uint)Math.Round(source[i][j]);
            return target;
        }

        /// <summary>
        /// 28/10/2014 - Reverses the calibration process and convert data back to grayscale (0-255 possible values)
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public double[,] ConvertByteToDoubleArray(byte[,] source)
        {
            var target = new double[source.GetLength(0), source.GetLength(1)];
            for (int i = 0; i < source.GetLength(0); i++)
                for (int j = 0; j < source.GetLength(1); j++)
                    target[i, j] = CalculateAdc(Convert.ToDouble(source[i, j]),j/64);
            return target;
        }

        /// <summary>
        /// Clamps each value to 0–100 before the byte conversion. Convert.ToByte rounds halves to
        /// even, so 42.5 stores as 42.
        /// </summary>
        public byte[,] ConvertDoubleToByteArray(double[,] source)
        {
            var target = new byte[source.GetLength(0), source.GetLength(1)];
            for (int i = 0; i < source.GetLength(0); i++)
                for (int j = 0; j < source.GetLength(1); j++)
                {
                    double result;
                    if (source[i, j] < 0) result = 0.0;
                    else if (source[i, j] > 100.0) result = 100.0;
                    else result = source[i, j];
                    target[i, j] = Convert.ToByte(result);
                }
            return target;
        }
        /// <param name="source"></param>
        /// <param name="useRaw">pre #1456 was used to keep raw signal intack when bypassing the calibration</param>
        /// <returns></returns>
        public byte[,] ConvertDoubleToByteArray(double[,] source, bool useRaw)
        {
            var target = new byte[source.GetLength(0), source.GetLength(1)];
            for (int i = 0; i < source.GetLength(0); i++)
                for (int j = 0; j < source.GetLength(1); j++)
                {
                    double result;
                    if (!useRaw)
                    {
                        if (source[i, j] < 0) result = 0.0;
                        else if (source[i, j] > 255.0) result = 1.0;
                        else
                            result = CalculatePercentage(source[i, j], j / 64);
                        result *= 100;
                        result = Math.Min(result, 255);
                        result = Math.Max(result, 0);
                    }
                    else
                    {
                        result = Math.Min(source[i, j], 255);
                        result = Math.Max(result, 0);
                    }
                    target[i, j] = Convert.ToByte(result);
                }
            return target;
        }
        /// <summary>
        /// get the set and cal peaks to determine how the sensor data was adjusted to grey values
        /// </summary>
        /// <param name="source"></param>
        /// <param name="set"></param>
        /// <returns></returns>
        private double CalculatePercentage(double source, int set)
        {
            float percentage = 0;
            float min = 0.0f;
            float max = 0.0f;
            double start = 0.0;
            if (source < Configuration.PeaksList[set][0])
            {
                min = 0.0f;
                max = Configuration.PeaksList[set][0];
            }
            else if (source >= Configuration.PeaksList[set][0] && source < Configuration.PeaksList[set][1])
            {
                min = Configuration.PeaksList[set][0];
                max = Configuration.PeaksList[set][1];
                start = 0.2f;
            }
            else if (source >= Configuration.PeaksList[set][1] && source < Configuration.PeaksList[set][2])
            {
                min = Configuration.PeaksList[set][1];
                max = Configuration.PeaksList[set][2];
                start = 0.4f;
            }
            else if (source >= Configuration.PeaksList[set][2] && source < Configuration.PeaksList[set][3])
            {
                min = Configuration.PeaksList[set][2];
                max = Configuration.PeaksList[set][3];
                start = 0.6f;
            }
            else if (source >= Configuration.PeaksList[set][3])
            {
                min = Configuration.PeaksList[set][3];
                // Above the last peak, the band width repeats the gap between the last two peaks.
                // Example: 400 + (400 − 300) = 500, so a source of 450 gives 0.9, and 600 gives
                // 1.2, which is clamped to 1.
                max = Configuration.PeaksList[set][3] + (Configuration.PeaksList[set][3] - Configuration.PeaksList[set][2]);
                start = 0.8f;
            }
            percentage = (float)((source - min) / (max - min));
            percentage = (float)(0.2f * percentage + start);
            if (percentage > 1) percentage = 1;
            if (percentage < 0) percentage = 0;
            return percentage;
        }
        /// <summary>
        /// get the set and cal peaks to determine how the sensor data was adjusted to grey values
        /// </summary>
        /// <param name="source"></param>
        /// <param name="set"></param>
        /// <returns></returns>
        private double CalculatePercentage(double source, int set, bool top)
        {
            float percentage = 0;
            float min = 0.0f;
            float max = 0.0f;
            double start = 0.0;
            // For the bottom side (top false), peak column indices are shifted by four, so
            // PeaksList needs entries beyond the first four for this path.
            int topBottomOffset = 0;

            if (!top)
                topBottomOffset = 4;


            if (source < Configuration.PeaksList[set][topBottomOffset])
            {
                min = 0.0f;
                max = Configuration.PeaksList[set][topBottomOffset];
            }
            else if (source >= Configuration.PeaksList[set+topBottomOffset][topBottomOffset] && source < Configuration.PeaksList[set][1+topBottomOffset])
            {
                min = Configuration.PeaksList[set][topBottomOffset];
                max = Configuration.PeaksList[set][1+topBottomOffset];
                start = 0.2f;
            }
            else if (source >= Configuration.PeaksList[set][1+topBottomOffset] && source < Configuration.PeaksList[set][2+topBottomOffset])
            {
                min = Configuration.PeaksList[set+topBottomOffset][1 + topBottomOffset];
                max = Configuration.PeaksList[set+topBottomOffset][2 + topBottomOffset];
                start = 0.4f;
            }
            else if (source >= Configuration.PeaksList[set][2+topBottomOffset] && source < Configuration.PeaksList[set][3+topBottomOffset])
            {
                min = Configuration.PeaksList[set][2];
                max = Configuration.PeaksList[set][3];
                start = 0.6f;
            }
            else if (source >= Configuration.PeaksList[set][3])
            {
                min = Configuration.PeaksList[set][3+topBottomOffset];
                max = Configuration.PeaksList[set][3+topBottomOffset] + (Configuration.PeaksList[set][3+topBottomOffset] - Configuration.PeaksList[set][2+topBottomOffset]);
                start = 0.8f;
            }
            percentage = (float)((source - min) / (max - min));
            percentage = (float)(0.2f * percentage + start);
            if (percentage > 1) percentage = 1;
            if (percentage < 0) percentage = 0;
            return percentage;
        }
        /// <summary>
        /// Provides reverse conversion of 8-byte data to 12-bit ADC counts given a certain set of cal peaks
        /// </summary>
        /// <param name="source">Gray value of image</param>
        /// <param name="set">index of channel set for channel to be converted</param>
        /// <returns>12-bit ADC count of pixel</returns>
        private double CalculateAdc(double source, int set)
        {
            // Grey levels above 100 return 255, and negative ones return 0, before any band is
            // checked.
            if (source > 100)
                return 255.0;
            else if (source < 0)
                return 0.0;
            double step = 0;
            if (source < 20)
            {
                step = Configuration.PeaksList[set][0] / 20.0f;
                return source * step;
            }
            else if (source < 40)
            {
                step = (Configuration.PeaksList[set][1] - Configuration.PeaksList[set][0]) / 20.0f;
                return Configuration.PeaksList[set][0] + (source - 20) * step;
            }
            else if (source < 60)
            {
                step = (Configuration.PeaksList[set][2] - Configuration.PeaksList[set][1]) / 20.0f;
                return Configuration.PeaksList[set][1] + (source - 40) * step;
            }
            else if (source < 80)
            {
                step = (Configuration.PeaksList[set][3] - Configuration.PeaksList[set][2]) / 20.0f;
                return Configuration.PeaksList[set][2] + (source - 60) * step;
            }
            else
            {
                step = (255.0f - Configuration.PeaksList[set][3]) / 20.0f;
                return Configuration.PeaksList[set][3] + (source - 80) * step;
            }
        }

        /// <summary>
        /// Splits a rectangular array into one double array per row, in row order.
        /// </summary>
        public static List<double[]> ConvertUintToDoubleList(uint[,] source)
        {
            var target = new List<double[]>();
            for (int i = 0; i < source.GetLength(0); i++)
            {
                var newDArray = new double[source.GetLength(1)];
                for (int j = 0; j < source.GetLength(1); j++)
                    newDArray[j] = source[i, j];
                target.Add(newDArray);
            }
            return target;
        }

        /// <summary>
        /// Same row split, rounding each value half-to-even before the uint cast.
        /// </summary>
        public static List<uint[]> ConvertDoubleToUintList(double[,] source)
        {
            var target = new List<uint[]>();
            for (int i = 0; i < source.GetLength(0); i++)
            {
                var uintArr = new uint[source.GetLength(1)];
                for (int j = 0; j < source.GetLength(1); j++)
                    uintArr[j] = (uint)Math.Round(source[i, j]);
                target.Add(uintArr);
            }
            return target;
        }

        /// <summary>
        /// Packs data into a Vector4 texture. Each texel holds columns col, col+64, col+128 and
        /// col+192 of one row. Rows wrap into side-by-side blocks of 2048. Example: 5000 rows give
        /// 3 blocks, height 2048 and width 3 × batchNum. Row 4500 lands in block 2 at texture row
        /// 404. The caller owns and disposes the texture.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Texture2D DataToTexture(double[,] data)
        {
            int numRows = data.GetLength(0);
            // Ceiling of rows / 2048 without floating point. Example: 2048 rows give 1 block, and
            // 2049 give 2.
            int numOutputs = ((numRows - 1) / 2048) + 1;
            int textureHeight = (numOutputs > 1) ? 2048 : numRows;
            int batchNum = data.GetLength(1) / 4;
            var texture = new Microsoft.Xna.Framework.Graphics.Texture2D(GraphicsDevice, numOutputs*(batchNum), textureHeight, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Vector4);
            var textureData = new Vector4[texture.Width * texture.Height];
            for (int rowNum = 0; rowNum < data.GetLength(0); rowNum++)
            {
                int xOffset = rowNum / texture.Height;
                for (int col = 0; col < data.GetLength(1) / 4; col++)
                    textureData[(rowNum % texture.Height) * texture.Width + xOffset * batchNum + col] =
                        new Vector4(
                            (float)data[rowNum, col],
                            (float)data[rowNum, col + 64],
                            (float)data[rowNum, col + 128],
                            (float)data[rowNum, col + 192]);
            }
            texture.SetData(textureData);
            return texture;
        }

        /// <summary>
        /// Saves a Color or Vector4 texture as an image. Any other surface format writes no file.
        /// Color data has its first and third bytes swapped per pixel into GDI+'s byte order.
        /// Vector4 data is stretched per channel so each channel's minimum maps to 0 and its
        /// maximum to 255.
        /// </summary>
        public static void TextureToPng(Microsoft.Xna.Framework.Graphics.Texture2D texture, int width, int height, ImageFormat imageFormat, string filename)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                if (texture.Format == Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color)
                {
                    Rectangle rect = new Rectangle(0, 0, width, height);
                    var textureData = new byte[4 * width * height];
                    texture.GetData(textureData);
                    for (var i = 0; i < textureData.Length; i += 4)
                    {
                        var t = textureData[i];
                        textureData[i] = textureData[i + 2];
                        textureData[i + 2] = t;
                    }
                    BitmapData bmpData = bitmap.LockBits(rect, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var pNative = bmpData.Scan0;
                    Marshal.Copy(textureData, 0, pNative, textureData.Length);
                    bitmap.UnlockBits(bmpData);
                    bitmap.Save(filename, imageFormat);
                }
                else if (texture.Format == Microsoft.Xna.Framework.Graphics.SurfaceFormat.Vector4)
                {
                    Rectangle rect = new Rectangle(0, 0, width, height);

                    var textureData = new float[4 * texture.Width * texture.Height];
                    var textureConvertedData = new byte[4 * texture.Width * texture.Height];
                    texture.GetData(textureData);
                    var minValues = new float[4] { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
                    var maxValues = new float[4] { float.MinValue, float.MinValue, float.MinValue, float.MinValue };
                    var deltas = new float[4];
                    // The loop steps by 4, so i % 4 is always 0 and the four slots hold the
                    // statistics for the output bytes: float 2 into slot 0, float 1 into slot 1,
                    // float 0 into slot 2, and float 3 into slot 3.
                    for (int i = 0; i < textureData.Length; i += 4)
                    {
                        minValues[i % 4] = Math.Min(minValues[i % 4], textureData[i + 2]);
                        minValues[(i % 4) + 1] = Math.Min(minValues[(i % 4) + 1], textureData[i + 1]);
                        minValues[(i % 4) + 2] = Math.Min(minValues[(i % 4) + 2], textureData[i + 0]);
                        minValues[(i % 4) + 3] = Math.Min(minValues[(i % 4) + 3], textureData[i + 3]);

                        maxValues[i % 4] = Math.Max(maxValues[i % 4], textureData[i + 2]);
                        maxValues[(i % 4) + 1] = Math.Max(maxValues[(i % 4) + 1], textureData[i + 1]);
                        maxValues[(i % 4) + 2] = Math.Max(maxValues[(i % 4) + 2], textureData[i + 0]);
                        maxValues[(i % 4) + 3] = Math.Max(maxValues[(i % 4) + 3], textureData[i + 3]);
                    }

                    for (var i = 0; i < deltas.Length; i++)
                        deltas[i] = maxValues[i] - minValues[i];

                    for (var i = 0; i < textureData.Length; i += 4)
                    {
                        // A channel whose values are all equal has a zero delta and keeps the
                        // array's default 0, which avoids dividing by zero.
                        if (deltas[i % 4] != 0f)
                            textureConvertedData[i + 0] = (byte)((255f * (textureData[i + 2] - minValues[i % 4])) / deltas[i % 4]);
                        if (deltas[(i % 4) + 1] != 0f)
                            textureConvertedData[i + 1] = (byte)((255f * (textureData[i + 1] - minValues[(i % 4) + 1])) / deltas[(i % 4) + 1]);
                        if (deltas[(i % 4) + 2] != 0f)
                            textureConvertedData[i + 2] = (byte)((255f * (textureData[i + 0] - minValues[(i % 4) + 2])) / deltas[(i % 4) + 2]);
                        if (deltas[(i % 4) + 3] != 0f)
                            textureConvertedData[i + 3] = (byte)((255f * (textureData[i + 3] - minValues[(i % 4) + 3])) / deltas[(i % 4) + 3]);
                    }
                    BitmapData bmpData = bitmap.LockBits(rect, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var pNative = bmpData.Scan0;
                    Marshal.Copy(textureConvertedData, 0, pNative, textureConvertedData.Length);
                    bitmap.UnlockBits(bmpData);
                    bitmap.Save(filename, imageFormat);
                }
            }
        }

        /// <summary>
        /// Saves the whole texture at its own size as a PNG.
        /// </summary>
        public static void TextureToPng(Microsoft.Xna.Framework.Graphics.Texture2D texture, string filename)
        {
            TextureToPng(texture, texture.Width, texture.Height, ImageFormat.Png, filename);
        }

        /// <summary>
        /// Renders one batch through the effect and copies the result into a 64 × 3000 bitmap. The
        /// intermediate render target is disposed here, and the returned bitmap belongs to the
        /// caller.
        /// </summary>
        public static Bitmap RenderBatchImage(Microsoft.Xna.Framework.Graphics.Texture2D texture, int batch)
        {
            var renderedTexture = RenderBatch(texture, batch);
            var bitmap = TextureToBitmap(renderedTexture, 64, 3000);
            renderedTexture.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Draws the source texture as a full-target quad through the "BatchImage" effect into a
        /// new Color render target of the same size. It then restores the default target and clears
        /// the vertex buffer, so later drawing is unaffected. The caller owns the returned target.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Texture2D RenderBatch(Microsoft.Xna.Framework.Graphics.Texture2D texture, int batch)
        {
            var renderTarget = new RenderTarget2D(GraphicsDevice, texture.Width, texture.Height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.None);
            GraphicsDevice.SetRenderTarget(renderTarget);
            // ContentManager caches loaded assets, so repeated calls return the effect loaded the
            // first time.
            var effect = ContentMgr.Load<Microsoft.Xna.Framework.Graphics.Effect>("BatchImage");
            var vertexBuffer = new VertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);
            var vertexList = new List<VertexPositionTexture>();
            vertexList.AddRange(new[] { new VertexPositionTexture(new Vector3(-1f, 1f, 0f), new Vector2(0f, 0f)), 
                                          new VertexPositionTexture(new Vector3(1f, 1f, 0f), new Vector2(1f, 0f)),
                                          new VertexPositionTexture(new Vector3(-1f, -1f, 0f), new Vector2(0f, 1f)),
                                          new VertexPositionTexture(new Vector3(-1f, -1f, 0f), new Vector2(0f, 1f)),
                                          new VertexPositionTexture(new Vector3(1f, 1f, 0f), new Vector2(1f, 0f)),
                                          new VertexPositionTexture(new Vector3(1f, -1f, 0f), new Vector2(1f, 1f))});
            vertexBuffer.SetData<VertexPositionTexture>(vertexList.ToArray());
            // Size of one texel in texture coordinates, so the shader can address neighbouring
            // texels.
            var texelSize = new Vector2(1f / texture.Width, 1f / texture.Height);
            effect.Parameters["SourceTexture"].SetValue(texture);
            effect.Parameters["texelSize"].SetValue(texelSize);
            // Culling is off so the quad draws whatever its winding. Opaque blending overwrites
            // the target instead of mixing with it.
            GraphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullNone;
            GraphicsDevice.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Opaque;
            GraphicsDevice.SetVertexBuffer(vertexBuffer);
            foreach (var pass in effect.Techniques[0].Passes)
            {
                pass.Apply();
                // Two triangles from the six vertices, drawn once for each pass of the first
                // technique.
                GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.SetVertexBuffer(null);
            vertexBuffer.Dispose();
            return renderTarget;
        }

        public static Bitmap TextureToBitmap(Microsoft.Xna.Framework.Graphics.Texture2D texture, int width, int height)
        {
            // Only Color textures are accepted, since the copy below assumes 4 bytes per texel.
            if (texture.Format != Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color)
                throw new NotSupportedException("SurfaceFormat not supported");
            var bitmap = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppArgb);
            var textureData = new byte[4 * texture.Width * texture.Height];
            texture.GetData(textureData);
            IntPtr pNative;
            BitmapData bmpData;
            var rect = new Rectangle(0, 0, width, height);
            bmpData = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            pNative = bmpData.Scan0;
            // Undoes the 2048-row wrap of DataToTexture. Output row i reads block i / 2048 at
            // texture row i % 2048. Example: batchNum 4 and i = 2050 give yOffset 2, xOffset 4,
            // and a byte offset of 4 * 64 * (2*4 + 4) = 3072.
            int batchNum = texture.Width/64;
            for (int i = 0; i < bitmap.Height; i++)
            {
                var yOffset = i % 2048;
                var xOffset = batchNum * (i / 2048);
                var offset = 64 * (yOffset * batchNum + xOffset);
                // Copies 4 × width bytes per output row, then advances the destination by the
                // bitmap's stride.
                Marshal.Copy(textureData, 4 * offset, pNative, 4 * width);
                pNative += bmpData.Stride;
            }
            bitmap.UnlockBits(bmpData);
            return bitmap;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Drops this instance's data references and then forces a collection. The static graphics
        /// device and content manager are left alone.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.Collect();
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            // Managed clean-up only. References are set to null so the large arrays can be
            // collected, and no unmanaged handles are held here.
            if (disposing)
            {
                // free managed resources
                Watersheds = null;
                WaterShedMin = null;
                ProcessedStoredData = null;
                StoredData = null;
            }
        }

        /// <summary>
        /// Releases the watershed results and working doubles but keeps ProcessedStoredData, so
        /// GetData and GetObjectData still return the byte arrays.
        /// </summary>
        public void ClearWaterSheds()
        {
            Watersheds = null;
            WaterShedMin = null;
            StoredData = null;
        }
        #endregion
    }
}
