/*
 * Holds one gate's settings for the UI and raises property-change notifications through Set.
 * Attributes decide what the property grid shows, and GetProperties hands the grid this same
 * object. FromAScanGateInfo builds a gate from AScanGateInfo data, and ToOpenCLGateInfo packs it
 * into an OpenCLGateInfo with flag bits. Tracking links a gate to another GateInfo through an
 * offset and a value. Several setters clamp their input to fixed ranges.
 */
using ZENRITIX.CoreModules.Utilities;
using Milabex.DSP.UT;
using Milabex.Graphics;
using Milabex.IO.AScan;
using Milabex.WPF.Core;
using Milabex.WPF.UI;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// Class for storing UI gate information.
    /// </summary>
    public class GateInfo : ViewModelBase, IHasProperties
    {
        public GateInfo()
        {

        }

        /// <summary>
        /// X Position in 500px width ascan viewer.
        /// </summary>
        [Browsable(false)]
        [Category("Position")]
        public double X { get; set; }

        /// <summary>
        /// Y position represents gate height.
        /// </summary>
        [Browsable(false)]
        [Category("Position")]
        public double Y { get; set; }

        /// <summary>
        /// The gate's position in the gate list. FromAScanGateInfo sets it to the count of gates
        /// already converted, and ToOpenCLGateInfo uses it as the byte index of a tracked gate.
        /// </summary>
        private int gateIndex;
        [Browsable(false)]
        public int GateIndex
        {
            get => gateIndex;
            set { Set(() => GateIndex, ref gateIndex, value); }
        }

        /// <summary>
        /// Holds the latest measurement; SetGateTracking reads its flank position.
        /// </summary>
        private GateResult gateResult;

        [Browsable(false)]
        public GateResult GateResult
        {
            get => gateResult;
            set { Set(() => GateResult, ref gateResult, value); }
        }


        private string name;

        [Category("General Settings")]
        public string Name
        {
            get => name;
            set { Set(() => Name, ref name, value); }
        }

        /// <summary>
        /// FromAScanGateInfo fills it in the 0–255 range, inverted from the screen Y. The setter
        /// does not clamp it, and ToOpenCLGateInfo casts it to a byte.
        /// </summary>
        private int level;

        public int Level
        {
            get => level;
            set { Set(() => Level, ref level, value); }
        }

        private int start;

        [Category("Position")]
        [Browsable(false)]
        public int Start
        {
            get => start;
            set { Set(() => Start, ref start, value); }
        }

        private int end;

        [Category("Position")]
        [Browsable(false)]
        public int End
        {
            get => end;
            set { Set(() => End, ref end, value); }
        }

        /// <summary>
        /// Points to the gate this one follows. When it is null, TrackGateIndex reports -1 and
        /// ToOpenCLGateInfo leaves the tracking fields unset.
        /// </summary>
        private GateInfo trackGate;

        [Browsable(false)]
        public GateInfo TrackGate
        {
            get => trackGate;
            set { Set(() => TrackGate, ref trackGate, value); }
        }

        private bool isFloating;

        [Category("Float Settings")]
        [DisplayName("Is Floating Gate")]
        [Description("If this is set, the gate will float at a percentage of the signal amplitude")]
        public bool IsFloating
        {
            get => isFloating;
            set { Set(() => IsFloating, ref isFloating, value); }
        }

        private int trackValue = 1;

        [Browsable(false)]
        public int TrackValue
        {
            get => trackValue;
            set { Set(() => TrackValue, ref trackValue, value); }
        }

        private int trackOffset;

        [Browsable(false)]
        public int TrackOffset
        {
            get => trackOffset;
            set { Set(() => TrackOffset, ref trackOffset, value); }
        }

        private int flankAdjustment;

        [Category("Flank Settings")]
        [DisplayName("Flank Adjustment")]
        [Editor(typeof(Milabex.WPF.PropertyGrid.FlankOffsetIntegerEditor), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
        [Description("Add an adjustment in samples to the calculated flank position. This is provided for legacy reasons to support RMS data and should no longer be used")]
        public int FlankAdjustment
        {
            get => flankAdjustment;
            set
            {
                // Limited to -20..20, so 35 becomes 20.
                value = MathUtil.Clamp(value, -20, 20);
                Set(() => FlankAdjustment, ref flankAdjustment, value);
            }
        }

        private int flankIndex;

        [Category("Flank Settings")]
        [DisplayName("Flank Select")]
        [Editor(typeof(Milabex.WPF.PropertyGrid.FlankIndexIntegerEditor), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
        [Description("Choose which flank position to be used for measurement. This is provided for legacy reasons to support RMS data and should no longer be used")]
        public int FlankIndex
        {
            get => flankIndex;
            set
            {
                // Limited to 1..5. The field stays at 0 until the setter runs, which is why
                // ToOpenCLGateInfo applies a minimum of 1.
                value = MathUtil.Clamp(value, 1, 5);
                Set(() => FlankIndex, ref flankIndex, value);
            }
        }

        private int minFloatPercentage;

        [Category("Float Settings")]
        [DisplayName("Minimum Float %")]
        [Description("Specify the minimum level to which a gate will float")]
        [Editor(typeof(Milabex.WPF.PropertyGrid.PercentageIntegerEditor), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
        public int MinFloatPercentage
        {
            get => minFloatPercentage;
            set
            {
                // Limited to 0..100.
                value = MathUtil.Clamp(value, 0, 100);
                Set(() => MinFloatPercentage, ref minFloatPercentage, value);
            }
        }

        private int dpsPercentage;

        [Category("Peak Settings")]
        [Editor(typeof(Milabex.WPF.PropertyGrid.PercentageIntegerEditor), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
        public int DPSPercentage
        {
            get => dpsPercentage;
            set
            {
                // Limited to 0..100.
                value = MathUtil.Clamp(value, 0, 100);
                Set(() => DPSPercentage, ref dpsPercentage, value);
            }
        }

        private System.Windows.Media.Color color;
        [Category("General Settings")]
        public System.Windows.Media.Color Color
        {
            get => color;
            set { Set(() => Color, ref color, value); }
        }

        private bool isReferenceGate;
        [Category("General Settings")]
        [DisplayName("Is Reference Gate")]
        [Description("The reference gate is used to set the 0 position in the AScan viewer")]
        public bool IsReferenceGate
        {
            get => isReferenceGate;
            set { Set(() => IsReferenceGate, ref isReferenceGate, value); }
        }

        /// <summary>
        /// Call this in gate order and append each result to existingGates. The new index is
        /// existingGates.Count, and any gate it tracks must already be in the list. Level is 255
        /// minus the clamped start Y, so a start Y of 55 gives 200. Negative start and end values
        /// become 0.
        /// </summary>
        public static GateInfo FromAScanGateInfo(AScanGateInfo ascanGateInfo, List<GateInfo> existingGates)
        {
            var gate = new GateInfo
            {
                GateIndex = existingGates.Count,
                Name = ascanGateInfo.Name,
                Color = ColorHelper.ConvertFromABGRString(ascanGateInfo.Color),
                Level = 255 - (int)MathUtil.Clamp((float)ascanGateInfo.GateStartY, 0f, 255f),
                Start = (int)Math.Max(0, ascanGateInfo.GateStartX),
                End = (int)Math.Max(0, ascanGateInfo.GateEndX)
            };

            // if the gate is a deep gate, put it in position 1 and set the tracking value accordingly
            if (ascanGateInfo.Type != AScanGateType.IPSFixed &&
                ascanGateInfo.IndexOfGateToMeasureFrom != -1 &&
                ascanGateInfo.IndexOfGateToMeasureFrom != gate.GateIndex &&
                ascanGateInfo.OffsetForPeak != 0)
            {
                // DPS offsets from the deep gate (ie, we measure surface gate depth position based on user choice, then offset from the deep gate after)
                gate.TrackValue = 1;
                // Throws unless IndexOfGateToMeasureFrom names a gate that was already converted.
                gate.TrackGate = existingGates[ascanGateInfo.IndexOfGateToMeasureFrom];
                // The peak offset is stored negated: an offset of 40 gives a TrackOffset of -40.
                gate.TrackOffset = -(int)ascanGateInfo.OffsetForPeak;
            }

            // Goes through the clamping setter, so values above 100 become 100.
            gate.DPSPercentage = (int)ascanGateInfo.DynamicPeakSelection;

            if (ascanGateInfo.FlankFloatingGateOn)
            {
                gate.MinFloatPercentage = (int)ascanGateInfo.FlankFloatingLimit;
                gate.IsFloating = true;
                // A starting height of 25% gives 255 - (int)63.75 = 192, the same inverted scale
                // as Level above.
                gate.Level = 255 - (int)((double)ascanGateInfo.FlankFloatingInitPercentHeight / 100.0 * 255.0);
            }
            else
            {
                gate.MinFloatPercentage = 0;
            }

            // Both values pass through the clamping setters, so a FlankToSelect of 0 is stored as
            // 1.
            gate.FlankAdjustment = (int)ascanGateInfo.FlankOffset;
            gate.FlankIndex = ascanGateInfo.FlankToSelect;

            return gate;
        }

        [Browsable(false)]
        public int TrackGateIndex
        {
            get
            {
                if (TrackGate != null)
                {
                    return TrackGate.GateIndex;
                }
                return -1;
            }
        }

        /// <summary>
        /// Flags start at None. Tracking is added only when TrackGate is set and Floating only when
        /// IsFloating is set, and their fields are filled only in those cases. Level becomes a byte
        /// and Start and End become unsigned values.
        /// </summary>
        public OpenCLGateInfo ToOpenCLGateInfo()
        {
            var gate = new OpenCLGateInfo();

            gate.Level = (byte)Level;
            gate.Start = (uint)Start;
            gate.End = (uint)End;
            gate.GateFlags = OpenCLGateFlags.None;
            gate.FlankAdjustment = FlankAdjustment;
            gate.FlankIndex = (byte)Math.Max(1, FlankIndex);
            gate.DPSPercentage = DPSPercentage;

            if (TrackGate != null)
            {
                gate.TrackGate = (byte)TrackGate.GateIndex;
                gate.TrackOffset = (uint)TrackOffset;
                gate.TrackValue = (byte)TrackValue;
                gate.GateFlags |= OpenCLGateFlags.Tracking;
            }

            if (IsFloating)
            {
                gate.MinFloatPercentage = MinFloatPercentage;
                gate.GateFlags |= OpenCLGateFlags.Floating;
            }

            return gate;
        }

        /// <summary>
        /// Result slots per gate type, in a different order from GateEditorViewModel's output
        /// indexes: amplitude is 3 here but output 2 there. An unlisted type throws.
        /// </summary>
        public static int GetGateResultIndex(AScanGateInfo gateInfo)
        {
            switch (gateInfo.Type)
            {
                case AScanGateType.IPSAmplitude:
                case AScanGateType.IPSAmplitudeInverted:
                    return 3;
                case AScanGateType.IPSPeakMinimum:
                case AScanGateType.IPSPeakNegative:
                case AScanGateType.IPSPeakPositive:
                    return 2;
                case AScanGateType.IPSFixed:
                    return 0;
                case AScanGateType.IPSFlankNegative:
                case AScanGateType.IPSFlankPositive:
                case AScanGateType.IPSFlankBoth:
                    return 1;
            }
            throw new Exception("Unhandled gate type");
        }

        /// <summary>
        /// Returns the gate itself, so property-grid edits change this instance directly.
        /// </summary>
        public object GetProperties()
        {
            return this;
        }

        /// <summary>
        /// Shows the gate name in lists; this is null until Name is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
