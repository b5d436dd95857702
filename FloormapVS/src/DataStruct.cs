/*
 * Declares the serializable value types that hold an inspected tank. A Tank owns an array of Row,
 * each Row an array of Plate, and each Plate arrays of Track and Trans scans with their Defect and
 * Nots arrays, plus patches, vacuum boxes and rectangles. The annular ring, statistics and shapes
 * hang off Tank separately. All members are plain fields with no logic, so arrays stay null until
 * allocated and count fields are not kept in step with array lengths. Elements can be changed in
 * place, as in tank.Row[i].Plates[j].NoOfTracks = n, but an element copied to a local is
 * independent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FloormapVS
{
    /// <summary>
    /// DataStruct itself carries no Serializable attribute and no members; each nested type
    /// declares its own attribute.
    /// </summary>
    public class DataStruct
    {
        /// <summary>
        /// NoOfTracks and NoOfTransverseTracks are stored apart from the Track and Transverse
        /// arrays, so whoever resizes an array must also update its count.
        /// </summary>
        [Serializable]
        public struct Plate
        {
            public int ID;
            public int Row;
            public int PlateNumber;
            public string Operator;
            /// <summary>
            /// Dates is kept as text, unlike the DateTime fields of RectangleInformation.
            /// </summary>
            public string Dates;
            public string PlateOrientation;
            public string TankDatum;
            public double PlateWidth;
            public double PlateLength;
            public int NoOfTracks;
            public string ScanMethod;
            public int NoOfTransverseTracks;
            public int SideOffset;
            public string CustomNumbering;
            public Track[] Track;
            public Trans[] Transverse;
            public int PercentageOffset;
            public int PercentageOffsetTop;
            public int PercentageOffsetBottom;
            public VacBox[] Vacuum;
            public Patch[] PatchPlate;
            public RectangleInformation[] UTProveUp;

            public AnnularPoly[] DefectPoly;
            public bool Loaded_TopSurface;
            public bool Loaded_BottomSurface;
            public float OffsetX;
            public float OffsetY;
            public RectangleInformation[] DefectRectangles;
            
                
        }


        /// <summary>
        /// NoOfPlatesInRow is a separate field from Plates.Length, and nothing here checks that the
        /// two agree.
        /// </summary>
        [Serializable]
        public struct Row
        {
            public int ID;
            public int NoOfPlatesInRow;
            public Plate[] Plates;
        }


        [Serializable]
        public struct Track
        {
            public bool IsVirtual;
            public int Id;
            public int NoOfReadings;
            public int Length;
            public int X1;
            public int Y1;
            public int X2;
            public int Y2;
            public int Overlap;
            public Defect[] DefectArr;
            public Nots[] NotsArr;
        }


        [Serializable]
        public struct Nots
        {
            public int Id;
            public int TrackNumber;
            public int Start;
            public int Ends;
        }


        /// <summary>
        /// Defect and DeepDefect share five fields, but they are distinct struct types. A value of
        /// one cannot be assigned to the other, so it must be copied field by field.
        /// </summary>
        [Serializable]
        public struct Defect
        {
            public int Channel;
            public int Distance;
            public int Loss;
            public int TopOrBottom;
            public string Type;
            public int _p1;
        }


        [Serializable]
        public struct DeepDefect
        {
            public int Channel;
            public int Distance;
            public int Loss;
            public int TopOrBottom;
            public string Type;
        }


        /// <summary>
        /// A transverse scan stores a DistanceX and DistanceY position, where Track stores two end
        /// points, X1,Y1 to X2,Y2.
        /// </summary>
        [Serializable]
        public struct Trans
        {
            public bool IsVirtual;
            public int ID;
            public int DistanceX;
            public int DistanceY;
            public int Length;
            public string ScanDirection;
            public TransDefect[] DefectArr;
            public TransNots[] NotsArr;
        }


        [Serializable]
        public struct TransDefect
        {
            public int Channel;
            public int Distance;
            public int Loss;
            public int TopOrBottom;
            public string Type;
        }


        [Serializable]
        public struct TransNots
        {
            public int ID;
            public int TrackNumber;
            public int Start;
            public int Ends;
        }


        /// <summary>
        /// Pixel position and size (X, Y, Width, Height) sit beside XinMM and YinMM. Nothing here
        /// recomputes one from the other, so both must be set together.
        /// </summary>
        [Serializable]
        public struct Comment
        {
            public int X;
            public int Y;
            public double XinMM;
            public double YinMM;
            public int Width;
            public int Height;
            public string Text;
            public Font Font;
        }

        [Serializable]
        public struct VacBox
        {
            public int Side;
            public int X1;
            public int X2;
            public int Y1;
            public int Y2;
            public string Caption;
        }


        /// <summary>
        /// Copying a Tank copies only references to its arrays and to ReportLogo, so the copy and
        /// the original share the same rows, comments and bitmap.
        /// </summary>
        [Serializable]
        public struct Tank
        {
            public Common.MachineType MachineUsed;
            public String Company;
            public String Location;
            public String TankID;
            public int TotalNoOfPlates;
            public int TotalNoOfRows;
            public bool NewDataType;
            public String Operator;
            public String EquipmentSerial;
            public string InspDate;
            public Row[] Row;
            public Annular Annular;
            public DefectStats Stats;
            public bool RowPlateNumbering;
            public bool RowPlateRasterText;
            public bool RowPlateCUSTOMText;
            public Comment[] Comments;
            public ShapeList shapes;
            public stats StatData;
            public Bitmap ReportLogo;
            public int ManwayDiameter;
        }


        /// <summary>
        /// Compared with Tank, TankSave adds Client and lacks MachineUsed, EquipmentSerial, Row,
        /// RowPlateRasterText and RowPlateCUSTOMText. Moving between them therefore drops or leaves
        /// unset those fields.
        /// </summary>
        [Serializable]
        public struct TankSave
        {
            
            public String Company;
            public String Client;
            public String Location;
            public String TankID;
            public int TotalNoOfPlates;
            public int TotalNoOfRows;
            public bool NewDataType;
            public String Operator;
            public string InspDate;
            public Annular Annular;
            public DefectStats Stats;
            public bool RowPlateNumbering;
            public Comment[] Comments;
            public ShapeList shapes;
            public stats StatData;
            public Bitmap ReportLogo;
            public int ManwayDiameter;
        }

        /// <summary>
        /// Track is a string here, while tracks elsewhere are identified by int.
        /// </summary>
        [Serializable]
        public struct Info {//for stats
            public int Row;
            public int Plate;
            public string Track;
            public int Loss;
        }
        /// <summary>
        /// There are eight Info arrays, a20To30 through a90To100. Nothing here decides which Info
        /// goes into which array, or whether a boundary value such as 30 belongs to the lower or
        /// the upper array.
        /// </summary>
        [Serializable]
        public struct stats
        {
            public Info[] a20To30;
            public Info[] a30To40;
            public Info[] a40To50;
            public Info[] a50To60;
            public Info[] a60To70;
            public Info[] a70To80;
            public Info[] a80To90;
            public Info[] a90To100;
        }



        /// <summary>
        /// The ten S counters cover 0 to 100 in steps of ten. The Previous and Current percentages
        /// are kept separately for plates and for the annular.
        /// </summary>
        [Serializable]
        public struct DefectStats
        {
            public int S010;
            public int S1020;
            public int S2030;
            public int S3040;
            public int S4050;
            public int S5060;
            public int S6070;
            public int S7080;
            public int S8090;
            public int S90100;
            public int PreviousPercentage;
            public int CurrentPercentage;
            public int PreviousPercentage_Annular;
            public int CurrentPercentage_Annular;
        }


        


        [Serializable]
        public struct ShapeList
        {
            public Shape[] Shape;
        }


        /// <summary>
        /// Width, InnerDiameter, XOffset and YOffset are doubles here but ints in Annular_tracks.
        /// Copying across needs an explicit cast, which truncates toward zero, so 12.7 becomes 12
        /// and -12.7 becomes -12.
        /// </summary>
        [Serializable]
        public struct Annular
        {
            public bool IsPlateAbove;
            public int NoOfPlates;
            public double Width;
            public double AngleOffset;
            public double InnerDiameter;
            public double YOffset;
            public double XOffset;
            public Defect[] AnnularDefect;
            public AnnularPoly[] AnnularPoly;
            public MPI[] MPI;
            public int[] Condition;
            public string CustomNumbering;
        
        }


        [Serializable]
        public struct Outer_Annulars
        {
            public Annular[] Annular;
        }


        [Serializable]
        public struct Annular_tracks
        {
            public int plateLength;
            public int plateWidth;
            public int Radius;
            public int Height;
            public int SideOffset;
            public double Theta;
            public int StartCorner;
            public int NoOfTracks;
            public int Annular_number;
            public bool IsPlateAbove;
            public int NoOfPlates;
            public int Width;
            public double AngleOffset;
            public int InnerDiameter;
            public int YOffset;
            public int XOffset;
            public Track[] Annular_track;
            public int PercentageOffset;
            public RectangleInformation[] UTProveUp;
            public RectangleInformation[] DefectRectangles;
        }


        [Serializable]
        public struct Outer_Annulars_track_data
        {
            public Annular_tracks[] Annular;
        }


        [Serializable]
        public struct AnnularDefect
        {
            public int AnnularNumber;
            public double Y;
            public double X;
            public double Angle;
            public double Radius;
            public int Loss;
            public string Type;
        }


        /// <summary>
        /// Each numbered AnnularPoly holds several Polygon entries, each a closed point list with
        /// its own loss, type and surface.
        /// </summary>
        [Serializable]
        public struct AnnularPoly
        {
            public int PolyNumber;
            public Polygon[] Polygon;
        }


        [Serializable]
        public struct Polygon
        {
            public Point[] Poly;
            public int Loss;
            public string Type;
            /// <summary>
            /// This defaults to Bottom, the SurfaceDataSetting member valued 0.
            /// </summary>
            public SurfaceSetting.SurfaceDataSetting SurfaceOrigin;
        }


        [Serializable]
        public struct MPI
        {
            public double StartAngle;
            public double EndAngle;
            public double Comment;
            public double SweepAngle;
        }


        
        /// <summary>
        /// Inside DataStruct, the simple name Patch means this struct. The PatchShape field below
        /// therefore has to name the class as FloormapVS.Patch to reach its enum.
        /// </summary>
        [Serializable]
        public struct Patch
        {
            public PointF StartPt;
            public PointF EndPt;
            public float X;
            public float Y;
            public float Height;
            public float Width;
            public string Comment;
            public int Rotation;
            public FloormapVS.Patch.PatchShape PatchShape;
        }

        [Serializable]
        public struct TankThickness
        {
            public double Thickness;
            public double Annular_Thickness;
        }

        /// <summary>
        /// UnValidated is 0, so every new RectangleInformation starts unvalidated.
        /// </summary>
        [Serializable]
        public enum Validation {
            UnValidated,
            Validated
        }

        /// <summary>
        /// StartPt, EndPt and Rect each describe the rectangle, and nothing here keeps them
        /// consistent, so a writer must update all three.
        /// </summary>
        [Serializable]
        public struct RectangleInformation
        {
            public PointF StartPt;
            public PointF EndPt;
            public RectangleF Rect;
            public string Comment;
            public int Rotation;
            public float UTValue;
            public int PercentageLoss;
            public Validation Validate;
            public double TopSurfaceSum;
            public double Sum;
            public int Max;
            public double Average;
            public int NumberOfDefectPixels;
            public float AreaOfDefectPixels;
            public PointF CentreOfDefect;
            public double TopSurfaceAverage;
            public DateTime DateAdded;
            public DateTime DateModified;
        }
	    
    }
}
