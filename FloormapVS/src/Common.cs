/*
 * Holds the program's shared settings, working state and constants in one static value,
 * Common.CommonAtt, of struct type CommonAttributes, plus the enums and small structs that it and
 * the tank data types refer to. Nothing here computes anything. The struct has no constructor or
 * methods, so every instance field starts at its type's default (zero, false, null, Color.Empty or
 * the enum member valued zero) until a caller assigns it. Callers share state only by reading and
 * writing fields of that one static field, and the constants inside the struct are reached through
 * the type name, as Common.CommonAttributes.Title.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace FloormapVS
{
    /// <summary>
    /// Common has no instance fields of its own; its only field, CommonAtt, is static, so
    /// serializing a Common object carries none of that shared state.
    /// </summary>
    [Serializable]
    public class Common
    {
        /// <summary>
        /// CommonAttributes is a struct, so callers must write through Common.CommonAtt.Field
        /// directly. Copying CommonAtt into a local and changing the local leaves the shared value
        /// untouched. Chained writes such as Common.CommonAtt.HScroll.Value = 5 do change the
        /// shared value in place, because every step of the chain is a field.
        /// </summary>
        public static Common.CommonAttributes CommonAtt;

#region "Common Attributes"

        /// <summary>
        /// These are variables that are needed very high up the namespace
        /// </summary>
        [Serializable]
        public struct CommonAttributes
        {
            /// <summary>
            /// The two version constants both hold 4.1f but are independent, so changing one leaves
            /// the other as it is. Being const, their values are compiled into every assembly that
            /// reads them, so those assemblies must be rebuilt to see a change.
            /// </summary>
            public const float VERSION_NUMBER = 4.1f;
            public const float VERSION_NUMBER_2000 = 4.1f;
            public const string Vendor = "BETA 2";

            public const string Title = "Milabex Inspection Mapping System";
            public const string TitleSmall = "SIMS";

            /// <summary>
            /// Until something assigns them, this and the other Color fields in the struct hold
            /// default(Color), which equals Color.Empty.
            /// </summary>
            public System.Drawing.Color Colour_BackColour;
            public System.Drawing.Color ForeColourLight;
            public System.Drawing.Color ForeColourDark;
            public System.Drawing.Color ButtonColour;
            public System.Drawing.Color SelectedButtonColour;

            public System.Drawing.Color GroupBoxBackColour;
            public System.Drawing.Color GroupBoxForeColour;


            public const int Overlap_default = 10;
            public const int BatchSize = 64;
            public const int NumberOfBatches = 4;

            /// <summary>
            /// This value equals ConvertedFileExtension below, but the two are separate constants.
            /// Where code expects them to agree, a change to one must be repeated in the other.
            /// </summary>
            public const string Extension_FM3D_Top = ".FM3top";
            public const string Extension_FM3D_Bottom = ".FM3bot";

            /// <summary>
            /// The leading backslash is part of the value, so when appended to a directory path
            /// that has no trailing separator, it supplies one itself.
            /// </summary>
            public const string ImporterDir = @"\Floormap3DExporter";

            public const string ConvertedFileExtension = ".FM3top";
            public const string TempFolder = "TEMP_EXPORT";
            /// <summary>
            /// This is null until assigned, unlike the const strings around it.
            /// </summary>
            public string TempFileLocation_3D;

            public int TrackToMove_Index;
            /// <summary>
            /// The field defaults to Down, the zero member of the enum it is typed as.
            /// </summary>
            public MoveTrackDirection MoveTrackDirection;
            public bool CustomPlateText;
            public int CustomisePlate_Current_Count;
            public int CustomisePlate_Current_Row, CustomisePlate_Current_Plate;
            public bool DrawUTProveUps;

            /// <summary>
            /// CurrentUnits and PreviousUnits start as NOTSET, the zero member of Unit, so anything
            /// reading them before setup sees NOTSET rather than Metric.
            /// </summary>
            public Unit CurrentUnits;
            public Unit PreviousUnits;
            public string UnitTxt;
            public int dp;
            public const int dp_inch = 3;
            public const int dp_mm = 0;

            public string LabelText_PlateView;
            public string LabelText_PlateView_NotMessage;
            public string LabelText_EditPlateView;

            public bool MeasurePatchPlateCentre;

            public System.Drawing.Color NotForeColor;
            public System.Drawing.Color NotBackColor;

            public System.Drawing.Color NotCOMMENTForeColor;
            public System.Drawing.Color NotCOMMENTBAckColor;

            /// <summary>
            /// The spaces on each side are part of the separator, so text joined with it must be
            /// split on the full seven-character string, spaces included.
            /// </summary>
            public const string SplitString = " -*=*- ";
            public const int DefaultZoomValue = 6;

            public bool SnapTo_top, SnapTo_left;
            public bool Snap_top_sides, Snap_left_sides;

            public bool Snap;

            public bool DefectsInFillGraphicsData;
            public int mm_of_defect_to_remove;
            public int mm_of_defect_t_remove_count;
            public int fifteen_mm_of_defect_to_remove_count;

            public int Select_Plate_Move_Moethod;

            public int LayoutRow_SnapTo;
            public int LayoutPlate_SnapTo;

            public int no_defects_in_plate_temp;

            /// <summary>
            /// Any comparison against this marker must match the whole string exactly, hyphens and
            /// equals signs included.
            /// </summary>
            public const string NotAvailableString = "-=-NOT_AVAILABLE_PLATE-=-";
            public const int DefaultWidth = 1000;

            public int importThreshold;
            public const string Temp_DIR = "Temp";
            public const string Pictures_filename = "Pictures.dat";

            public const float PlateLockPercentage = 0.005f; 

            public bool DrawPatchesOnTanks;
            public const double DefectDraw_Offset_Cirrection = 7.5;

            public bool Show_Picture_References;

            public int Annular_type;
            public int annular_ring_number;

            public bool OverrideImport_Flag;
            public string OverrideImport_DirectoryString;

            public string Log;

            public double EditPlateScale;
            public int EditOffsetX;
            public int EditOffsetY;

            public bool FilterOn;

            public const int FilterThreshold = 4;
            public const float AveragingRatio = 1.15f;

            public bool ToInches;
            public bool Trackfill;
            public int NorthAngle;
            public bool ShorNorth;
            public bool PrintPreview;
            public bool NoLogo;
            public bool AboutSplash;
            public bool InitSuccessful;
            public bool TimerExit;
            public bool LoadFlag;

            public int CompMouseX;
            public int CompMouseY;
            public int CompPlateOffsetX;
            public int CompPlateOffsetY;
            public bool CompMaxDefecs;
            public Font CommonFont;

            public int NumberOfChannelsToConsume;
            public int DefectWidthinMM;
            public int SideOffset;
            /// <summary>
            /// TrackWidth (250) and TrackWidth_3D (300) match the machine widths given in the
            /// MachineType comments for VS1 and VS3D. TrackWidth3D further down is a separate
            /// non-const field that starts at zero and is not tied to either constant.
            /// </summary>
            public const int TrackWidth = 250;
            public const int TrackWidth_3D = 300;
            public const int SideOffset_3D = 10;
            public const int SideOffset_VS2i = 25;
            /// <summary>
            /// 4.6875 × 64 = 300, so sixty-four of these widths span TrackWidth_3D exactly.
            /// DefectWidthinMM_3D below is a plain field and does not take this value by itself.
            /// </summary>
            public const double DefectWidthinMM_3D_Physical = 4.6875;
            public const double DefectWidthinMM_VS2i = 15;
            /// <summary>
            /// This starts at 0.0. Dividing a double by it before it is set gives infinity or NaN,
            /// not an exception, so such results pass silently into later arithmetic. The float
            /// DataDivisor_3D behaves the same way.
            /// </summary>
            public double DefectWidthinMM_3D;
            public int TrackWidth3D;
            public int CaptureInterval_3D;
            /// <summary>
            /// The default is is_5x6, the zero member, which is also the value Normal names.
            /// </summary>
            public ImportResoluton CurrentImportResolution;
            public float DefectLengthinMM_3D;
            public float defect_offset_3D;
            public int DefaultStartOffset_3D;
            public int NotJumpTrigger_3D;
            public int NumberOfChannels_3D;
            public int ChannelStart_3D;
            public int ChannelEnd_3D;
            public int NumberOfReadingsPerDefectBlock_3D;
            public float DataDivisor_3D;
            /// <summary>
            /// The default is Both, the zero member of SurfaceType.
            /// </summary>
            public SurfaceType CurrentSurface_3D;

            public bool PrintTankIdentityTopBottomInformation;
            public bool PrintPlateTopAndBottom;
            public bool PrintPlateTop;
            public bool PrintPlateBottom;
            /// <summary>
            /// The default is VS2, the zero member, which VS1 also names.
            /// </summary>
            public Common.MachineType MachineUsed;
            public const string DeviceFM2000 = "Floormap 2000";
            public const string DeviceFMVS = "FloormapVS";

            public double defect_offset;

            public Point DefectSelectionPoint_StartMM;
            public Point DefectSelectionPoint_EndMM;
            public Point DefectSelectionPoint_StartForDrawing;
            public Point DefectSelectionPoint_EndForDrawing;
            public Point DefectSelectionPoint_InitialForDrawing;

            public Rectangle DefectSelectionRect;
            public Rectangle DefectSelectionRect_Prev;

            public double ScrollOffsetX;
            public double ScrollOffsetY;
            public double ScrollOffsetX_Tank_temp;
            public double ScrollOffsetY_Tank_temp;

            public double prev_tabcontrol_selected_index;

            public bool DeleteAreaOfDefects;
            public bool SurfaceOrigin_AreaOfDefects;

            /// <summary>
            /// The default is SurfaceOrigin, whose explicit value is 0.
            /// </summary>
            public EditSurface.DefectChange_WindowOption SurfaceOrigin_WindowType;
            public int graphics_Toggle;
            /// <summary>
            /// The default is Bottom, because Bottom is the member of SurfaceDataSetting explicitly
            /// set to 0. It is not TopAndBottom. PolySurface starts the same way.
            /// </summary>
            public SurfaceSetting.SurfaceDataSetting SurfaceOriginApplyValu;

            public int CentreRow;
            public int MaxPlatesInLongestRow;
            public int TotalMaxLengthToUse;
            public int ScaledTotalMaxLength;

            public bool DefectCheck;
            public double DefectLength, DefectWidth;

            /// <summary>
            /// All three start at 0.0 until assigned, so any scaling by them before setup gives
            /// zero.
            /// </summary>
            public double Scale, ZoomFactor, ZoomFactor_Tank_Temp;

            public const int DefectPercentage = 20;

            /// <summary>
            /// A const may have an enum type, so this hatch style is fixed when the code is
            /// compiled, unlike the Color fields beside it.
            /// </summary>
            public const HatchStyle RefHatchStyle = HatchStyle.DarkUpwardDiagonal;

            public Color RefColour;
            public Color TrackColour, TrackColourTransparent;
            public Color PlateColour;
            public Color CoordinateText;

            public int MinLossThreshold;
            public int MaxLossThreshold;

            public double XAnnularOffset;
            public double YAnnularOffset;
            public double InnerDiameter;

            public int BloatedDefectSize;
            public bool ShowBloatedDefects;
            public bool ShowMaxTrack;
            public bool ShowMaxTrackPrint;
            public bool DrawTracksCheckBox;
            public bool DrawTankPlateReference;
            public bool RowPlateText;
            public bool ShowReference;
            public bool AppruancesCheck;
            public bool TextCheck;

            /// <summary>
            /// Static fields inside the struct are not part of any CommonAttributes value. There is
            /// exactly one HorScaleBMP however often CommonAtt is copied, it is reached as
            /// Common.CommonAttributes.HorScaleBMP rather than through CommonAtt, and serializing
            /// the struct leaves it out. The same holds for the other static fields here.
            /// </summary>
            public static Bitmap HorScaleBMP;
            public static bool HScaleIsDrawn;
            public static int PrevHScalePos;

            public static Bitmap VertScaleBMP;
            public static bool VScaleIsDrawn;
            public static int PrevVScalePos;

            public bool DrawAnnularPlate;

            public int NewHScroll, NewVScroll;
            /// <summary>
            /// MouseEventArgs is a class, so these fields keep a reference to the event object that
            /// was stored, not a snapshot of it.
            /// </summary>
            public MouseEventArgs Pic3Mouse;
            public MouseEventArgs Pic3Mouse_previous;

            public int PlateMouseX, PlateMouseY;
            public bool DrawCompare;
            public bool ShowTankDatum;

            public Bitmap WithoutAnnularBMP;
            public Bitmap FSBMP;
            public Bitmap THUMBBMP;
            public Bitmap MAXTRACKBMP;
            public Bitmap ProgressLOGO;
            public Bitmap AppBMP;
            public Image Background;
            public bool ShowProgress;
            public bool ThreadExecuting;
            public int CurrPlate;
            public int CurrRow;

            /// <summary>
            /// Scroll is a struct stored by value. Through the static chain, a write such as
            /// Common.CommonAtt.HScroll.Maximum = 100 updates it in place, but a Scroll copied into
            /// a local is independent.
            /// </summary>
            public Scroll HScroll;
            public Scroll VScroll;

            public int PreviousHScrollBarValue;
            public int PreviousVScrollBarValue;

            public Scroll HScrollPlate;
            public Scroll VScrollPate;

            public int PreviousHScrollBarValuePlate;
            public int PreviousVScrollBarValuePlate;

            public MouseEventArgs Pic1Mouse;

            public int AnnularCenterOffset;

            public MouseEventArgs ZoomBoxMouse;
            public Cells cell;
            public MouseEventArgs VacMouse;
            public int VacRow;
            public int VacPlate;
            public int CurrentVacRow;
            public int CurrentVacPlate;
            public bool ShowVacPLate;
            public Bitmap BarePlate;
            public Bitmap VACBMP;
            public int CurrentSide;
            /// <summary>
            /// This is one shared DataSet for the whole program, reached through the type name
            /// rather than through CommonAtt.
            /// </summary>
            public static System.Data.DataSet DataSet;
            /// <summary>
            /// SP is null until an array is assigned. After allocation, each element starts at Row
            /// 0 and Plate 0.
            /// </summary>
            public Common.SelectedPlates[] SP;
            public TextBox InnderDTextBox;
            public double HorStart, HorEnd, VertStart, VertEnd;
            public int CurrentAnnular;
            public double CurrentRadius, CurrentAngle;
            public int AnnMouseX, AnnMouseY;
            public bool IsZoomFramePlate;
            public bool FramePlateDrawn;
            public static Bitmap PLATEBMP;
            public static Bitmap ReversableFrameBMP;
            public System.Drawing.Image BlankBackground;
            public bool PrintGrid;

            public int LoRow;
            public int HiRow;
            public int LoPlate;
            public int HiPlate;
            public Image CompanyLogo;
            public bool AllPlates;
            public bool PrintCompleteTank;
            public bool PrintLayout;
            public bool PrintSymbols;
            public bool PrintPlates;
            public bool PrintStats;
            public bool PrintTankIdentifyTopBottom;
            public bool PrintPlateDefectList;
            public bool PrintPlateAnnularList;
            public bool PrintCover;
            public bool PrintMaxTrack;
            public bool PrintVacPlate;
            public bool PrintPatchList;
            public bool Ignore_Threshold;
            public bool PrintNumberingSystem;
            public bool PlateNumberingPrinting;
            public Bitmap HEIGTMAP;
            public bool RightContextMenuFlag;
            public Bitmap SMALLTANKBITMAP;
            public Bitmap SideLOGO;
            public Bitmap MainLOGO;
            public bool DeleteDefect;
            public Bitmap EDITPLATEBMP;
            public MouseEventArgs EditMouse;
            public MouseEventArgs EditMouseDefect;
            public Bitmap PRIcompBMP, SECcompBMP;
            public bool ComparisonLoaded;
            public int PriCurrPlate, PriCurrRow, SecCurrPlate, SecCurrRow;
            public Bitmap PRIcompPlate, SECcompPlate;
            public bool SinglePlateAvailable;
            public System.Drawing.RectangleF PreviousRect;
            public Matrix PreviousTransform;
            public int prevX;
            public int prevY;
            public double ZoomAppru;
            public Shape PrevShape;
            public Bitmap BMPWithoutShapes;
            public bool Drawline;
            public Rectangle PreviousLineRect;
            public Font font;
            public bool PrinterAvailable;
            public MouseEventArgs DrawMouse;
            public int ImportPorgress;
            public int PrevPercentModify;
            public int PrevPercentModifyTop;
            public int PrevPercentModifyBottom;
            public int PrevPercentModifyBoth;
            public int PercentModify;

            public int PrevPercentModify_Annular;
            public int PercentModify_Annular;

            public float AnnularScale;
            public int AnnularIndexLock;
            public float AnnularViewX, AnnularViewY;
            public float PrevAnnularViewX, PrevAnnularViewY;
            public Point AnnDefectOrigin;
            public bool VacMouseDown;
            /// <summary>
            /// Both point arrays are null until assigned, so code reading Length before allocation
            /// throws.
            /// </summary>
            public Point[] PolygonPoints;
            public Point PrevPoint;
            public bool NewPolygon;
            public Point[] polyPoints;
            public int PolyLoss;
            public DialogResult PolyMessage;
            public int AnnularIndex;
            public int SelectedPoly;
            public bool SingleDefect;
            public string PolyString;
            public SurfaceSetting.SurfaceDataSetting PolySurface;
            public bool PrintUTProveUPList;
            public bool AllAnnulars;
            public bool PrintAnnulars;
            public bool PrintPlateList;
            public bool PrintPatchPlateList;
            public int PrintAnnularIndex;
            /// <summary>
            /// This is null until an array of indices is assigned.
            /// </summary>
            public int[] PrintableAnnulars;
            public int AnnularNumber;
            public bool PrintPatchesOnTank;

            public const int TRANSERROR = 250;
            public bool a3DWindowed;
            public bool ShowPatches;
            public bool ShowPatchNumbers;
            public int ManwayDiameter;
            public bool Success;
            public Bitmap LAYOUTBMP;
            public const float XOffset = 0;
            public const float YOffset = 0;
            public int LayoutRow;
            public int LayoutPlate;
            public MouseEventArgs LayoutMouse;

            public float ReferenceLayoutX;
            public float ReferenceLayoutY;

            /// <summary>
            /// This array and the CursorDiff loop arrays below start as null.
            /// </summary>
            public Rectangle[] PrevLayoutRect;

            public double LayoutDiffX;
            public double LayoutDiffY;

            public double LayoutScale;
            public double LayoutScalePrevious;

            public double LayoutScrollOffsetX;
            public double LayoutScrollOffsetY;

            public double PreviousLayoutScrollVScrollBarValue;
            public double PreviousLayoutScrollHScrollBarValue;

            public double LayoutVScrollBarValue;
            public double LayoutHScrollBarValue;

            public Scroll LayoutHScroll;
            public Scroll LayoutVScroll;

            public int xtemp, ytemp;

            public int LayoutXMovment;
            public int LayoutYMovment;

            public int PatchXMovement;
            public int PatchYMovement;

            public int CursorDiffX;
            public int CursorDiffY;
            public int[] CursorDiffX_loop;
            public int[] CursorDiffY_loop;

            public int XAddition;
            public int YAddition;

            public int prevXOffset;
            public int prevYOffset;

            public int PreviousLayoutScrollOffsetX;
            public int PreviousLayoutScrollOffsetY;

            public int RowCount_PrintDefectList;
            
            public int RowCount;
            public int PlateCount;
            public int TotalPlateCount;
            public int TrackCount;

            public int TotalNumberOfDefects_List;

            public int PatchCount;

            public bool RunPatchListOnce;

            public Bitmap CurrLogo;
            public int TotalNumberOfPatches;
            public int AnnularCount;
            public int AnnularCountPatch;

            public bool PrintArrowIdentifier;

            public int PatchAngle;

            public bool AllowSymbolsModifier;

            public bool PlateToFront;

            public bool HideTransverse;
            public bool HidePlateTracks;

            public bool OverlayAllDefectsOnTracksPrint;
            public bool OverlayAllDefectsOnTracksPlateView;

            public int AnnXOffsetTrackBarVal;
            public int AnnYOffsetTrackBarVal;
            public DrawPlate.CommentMessage NotCommentMessage;

            public bool MeasureUTProveupCentre;
            public bool MeasureDefectRectanglesCentre;


            /// <summary>
            /// This is held by value, so a new default copy is UnValidated, has an empty Rect and
            /// has both dates at DateTime.MinValue.
            /// </summary>
            public DataStruct.RectangleInformation CurrentDefectInformation;


            public string AssemblyName;
        }


#endregion
#region "Common Enum"

        /// <summary>
        /// Import data resolution. Most of the time should be equal to or greater than the resolution
        /// the machine is imported from. Anything lower and you might run into issues with the
        /// import algorithm.
        /// </summary> 

        [Serializable]
        public enum ImportResoluton
        {
            /// <summary>
            /// The members are numbered 0 to 3 in declaration order. Inserting a member earlier in
            /// the list shifts the stored integer of every member after it.
            /// </summary>
            is_5x6,
            is_10x10,
            is_15x15,
            is_20x20,
            /// <summary>
            /// Normal shares the value 0 with is_5x6. The two compare equal, a switch cannot list
            /// both as cases, and Enum.ToString on that value may return either name.
            /// </summary>
            Normal = is_5x6 // files that stored no resolution (the default)
        }


        /// <summary>
        /// Data type of the structed being exported from a VS2000 etc...
        /// </summary>
        [Serializable]
        public enum ImportType
        {
            /// <summary>
            /// Plate is 0 and Tank is 1.
            /// </summary>
            Plate,
            Tank
        }


        /// <summary>
        /// Possible surfaces of the tank or plate
        /// </summary>
        [Serializable]
        public enum SurfaceType
        {
            /// <summary>
            /// Both is 0 and is therefore the default of any SurfaceType field. IdentifyTopBottom
            /// is 3.
            /// </summary>
            Both,
            Bottom,
            Top,
            IdentifyTopBottom
        }


        /// <summary>
        /// Possible Units to work in
        /// </summary>
        [Serializable]
        public enum Unit
        {
            /// <summary>
            /// NOTSET is 0, so a Unit field that has never been assigned reads NOTSET.
            /// </summary>
            NOTSET,
            Metric,
            Imperial,
            ImperialFeet
        }


        /// <summary>
        /// Machine type being used. 
        /// </summary>
        [Serializable]
        public enum MachineType
        {
            VS2,
            FM3D,
            /// <summary>
            /// VS1 and VS3D are aliases, not new values: VS1 == VS2 and VS3D == FM3D are both true,
            /// and a switch may list only one name of each pair.
            /// </summary>
            VS1 = VS2,   // the 250 mm VS machine, as the importers name it
            VS3D = FM3D  // the 300 mm 3D machine
        }


        [Serializable]
        public enum MoveTrackDirection
        {
            Down,
            Up
        }


#endregion
#region "Common Structs"

        /// <summary>
        /// Percentage is stored beside Maximum, Minimum and Value, and nothing here derives it from
        /// them. A writer that changes Value must update Percentage as well.
        /// </summary>
        [Serializable]
        public struct Scroll
        {
            public int Maximum;
            public int Minimum;
            public int Value;
            public double Percentage;
        }

        [Serializable]
        public struct Settings
        {
            public Common.Unit CurrentUnits;
        }

        /// <summary>
        /// These four ints start at 0, so an unassigned Cells value points at row 0, plate 0 and
        /// track 0.
        /// </summary>
        [Serializable]
        public struct Cells
        {
            public int Row;
            public int Plate;
            public int Track;
            public int MaxLoss;
        }

        /// <summary>
        /// This is one row-and-plate pair, collected into CommonAtt.SP.
        /// </summary>
        [Serializable]
        public struct SelectedPlates
        {
            public int Row;
            public int Plate;
        }

#endregion
    }
}
