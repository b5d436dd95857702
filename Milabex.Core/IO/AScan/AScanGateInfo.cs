using System.Windows;

namespace Milabex.IO.AScan
{
    /// <summary>
    /// A gate on an A-scan: its set-up as stored in the A-scan header, and the values that the
    /// last evaluation (Milabex.DSP.UT.GateCalculator) gave it. X values are samples, Y values amplitudes 0..255
    /// (set-up Y counted from the top, calculated Y from the bottom).
    /// </summary>
    public class AScanGateInfo
    {
        public AScanGateInfo()
        {
            IndexOfGateToMeasureFrom = -1;
            FlankToSelect = 1;
            IsActive = true;
        }

        public string Name { get; set; }

        /// <summary>Colour as "#AARRGGBB".</summary>
        public string Color { get; set; }

        public bool IsActive { get; set; }

        public AScanGateType Type { get; set; }

        public double GateStartX { get; set; }
        public double GateEndX { get; set; }
        public double GateStartY { get; set; }
        public double GateEndY { get; set; }
        public double Width { get; set; }

        public bool IsTracking { get; set; }

        /// <summary>Gate whose trigger this gate measures from; -1 for none.</summary>
        public int IndexOfGateToMeasureFrom { get; set; }
        /// <summary>Gates used by the gate formula; 0 for none.</summary>
        public int IndexOfGateToSubtract { get; set; }
        public int IndexOfGateToAdd { get; set; }
        public int IndexOfGateToCompareMin { get; set; }
        public int IndexOfGateToCompareMax { get; set; }
        public int IndexOfGateToCalculateRatio { get; set; }

        public AScanMathOperation MathOperation { get; set; }
        public double MathOperationOffset { get; set; }

        public double OffsetForPeak { get; set; }
        public double FlankOffset { get; set; }
        /// <summary>1-based number of the flank to trigger on.</summary>
        public int FlankToSelect { get; set; }
        public bool FlankFloatingGateOn { get; set; }
        public double FlankFloatingGateLevel { get; set; }
        public double FlankFloatingInitPercentHeight { get; set; }
        public double FlankFloatingLimit { get; set; }
        /// <summary>Percentage below the highest peak within which the first peak is taken; 0 takes the highest.</summary>
        public double DynamicPeakSelection { get; set; }

        /// <summary>Sound velocity in mm/µs.</summary>
        public double Velocity { get; set; }
        public bool InterfaceTriggerEnabled { get; set; }

        public double MeasureIndex { get; set; }
        public double PreviousGateValue { get; set; }
        public double PreviousGateIndex { get; set; }
        public string MeasurementName { get; set; }

        // Results of the last evaluation
        public double CalculatedGateStartX { get; set; }
        public double CalculatedGateEndX { get; set; }
        public double CalculatedGateStartY { get; set; }
        public double CalculatedGateEndY { get; set; }
        public Point? TriggerPoint { get; set; }
        public Point? DynamicPeakThreshold { get; set; }
        public double? GateValue { get; set; }
        public double? CalculatedValue { get; set; }
        public double? GateDistance { get; set; }
        public double GateTime { get; set; }
        public AScanGateStatus GateStatus { get; set; }

        public AScanGateInfo Clone()
        {
            return (AScanGateInfo)MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
