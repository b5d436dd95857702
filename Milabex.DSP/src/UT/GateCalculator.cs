/*
 * Turns one byte-valued A-scan trace into per-gate results: each gate gets a window, a detection
 * level, a trigger point, a raw value in samples or amplitude, a status and a final calculated
 * value. CalculateGates first runs every gate in list order through CalculateGate, which clamps
 * the entered window, resets the gate's outputs and hands the gate to a routine chosen by its
 * type. Those routines read a reference gate by index, so a gate that follows another should sit
 * after it in the list; otherwise it sees what the reference held from the previous call. A second
 * pass then combines CalculatedValue across gates with subtract, add, offset, minimum and maximum
 * rules. Everything, including clamped and swapped entered values, is written back into the
 * AScanGateInfo objects.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.DSP.Cache;
using Milabex.Hardware.UltrasonicFlaw.Algorithms;
using Milabex.Maths;
using Milabex.IO.AScan;

#endregion

namespace Milabex.DSP.UT
{
    /// <summary>
    /// Holds no state of its own beyond a constant; every result lands in the AScanGateInfo objects
    /// of the list handed to CalculateGates, so the same instance can be reused trace after trace.
    /// </summary>
    public class GateCalculator
    {
        #region Fields

        /// <summary>
        /// Full scale of a byte sample. Entered heights are clamped to 0..255 and turned into
        /// detection levels as 255 minus the entered height, so an entered height of 55 gives a
        /// level of 200 in sample units. Level gates report their trigger height as a percentage of
        /// this value.
        /// </summary>
        public const double MAXY_DATA = 255.0;

        #endregion Fields

        /// <summary>
        /// gates, signalBuffer, minima, maxima and sampleRate go unchanged to every per-gate
        /// routine. The flank routines treat minima[i] and maxima[i] as the two ends of one flank,
        /// so both lists are read in parallel by position.
        /// </summary>
        public void CalculateGates(List<AScanGateInfo> gates, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // First pass in list order: a gate whose reference sits at a lower index sees that
            // reference's trigger and status for this trace, while a reference at a higher index
            // still carries its results from the previous call.
            for (int iGate = 0; iGate < gates.Count; iGate++)
            {
                CalculateGate(gates, iGate, signalBuffer, minima, maxima, sampleRate);
            }

            // second pass for formulas.  Do this to prevent the gate positions moving values changing the formula results
            for (int iGate = 0; iGate < gates.Count; iGate++)
            {
                // A formula index of 0 means "no operand", so gate 0 can never be an operand here.
                // Because this pass also runs in list order, an operand at a lower index has
                // already had its own formula applied, while one at a higher index supplies its
                // first-pass value.
                AScanGateInfo gate = gates[iGate];

                // Subtraction happens first, then addition, then the offset, then the min and max
                // comparisons; reordering these changes results whenever more than one is set.
                if (gate.IndexOfGateToSubtract != 0)
                {
                    var gateSubtrahend = gates[gate.IndexOfGateToSubtract];
                    if (gateSubtrahend.TriggerPoint != null)
                    {
                        // Example: a value of 10.0 with a triggered subtrahend of 4.0 gives 6.0; a
                        // subtrahend with no trigger leaves 10.0 untouched.
                        gate.CalculatedValue = gate.CalculatedValue - gateSubtrahend.CalculatedValue;
                    }
                }

                if (gate.IndexOfGateToAdd != 0)
                {
                    // Example: 6.0 plus a triggered summand of 2.5 gives 8.5; an untriggered
                    // summand is ignored in the same way as the subtrahend.
                    var gateSummand = gates[gate.IndexOfGateToAdd];
                    if (gateSummand.TriggerPoint != null)
                    {
                        gate.CalculatedValue = gate.CalculatedValue + gateSummand.CalculatedValue;
                    }
                }

                // A zero offset is skipped, so it never turns a null value into a number. Example:
                // 8.5 with an offset of 1.5 gives 10.0.
                if (gate.MathOperationOffset != 0.0)
                {
                    gate.CalculatedValue = gate.CalculatedValue + gate.MathOperationOffset;
                }

                if (gate.IndexOfGateToCompareMin != 0)
                {
                    // Min rule: the other gate counts only if it has a trigger. If this gate also
                    // has one, the smaller value wins (10.0 against 5.0 gives 5.0); if this gate
                    // has none, the other gate's value is taken outright.
                    var gateToCompare = gates[gate.IndexOfGateToCompareMin];

                    if (gateToCompare.TriggerPoint != null) // make sure its valid
                    {
                        if (gate.TriggerPoint != null)
                        {
                            if (gateToCompare.CalculatedValue < gate.CalculatedValue)
                            {
                                gate.CalculatedValue = gateToCompare.CalculatedValue;
                            }
                        }
                        else
                        {
                            gate.CalculatedValue = gateToCompare.CalculatedValue;
                        }
                    }
                }

                if (gate.IndexOfGateToCompareMax != 0)
                {
                    // Max rule mirrors the min rule: 10.0 against a triggered 12.0 gives 12.0, and
                    // an untriggered gate simply takes the other gate's value.
                    var gateToCompare = gates[gate.IndexOfGateToCompareMax];

                    if (gateToCompare.TriggerPoint != null) // make sure its valid
                    {
                        if (gate.TriggerPoint != null)
                        {
                            if (gateToCompare.CalculatedValue > gate.CalculatedValue)
                            {
                                gate.CalculatedValue = gateToCompare.CalculatedValue;
                            }
                        }
                        else
                        {
                            gate.CalculatedValue = gateToCompare.CalculatedValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sanitizes the entered window, clears every output, then dispatches on gate type. The
        /// clamping and swapping below change the gate's entered values permanently, not only a
        /// working copy.
        /// </summary>
        private void CalculateGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // perform basic boundary validation on all gates
            var gateToCalculate = gates[indexOfGateToCalculate];
            // Zeroing here means a gate whose routine finds nothing reports a CalculatedValue of 0
            // unless that routine overwrites it.
            gateToCalculate.CalculatedGateStartX = 0;
            gateToCalculate.CalculatedGateStartY = 0;
            gateToCalculate.CalculatedGateEndX = 0;
            gateToCalculate.CalculatedGateEndY = 0;
            gateToCalculate.CalculatedValue = 0;

            // perform basic validation on enteredvalues.  Check for out of range and make sure start is before stop.
            gateToCalculate.GateStartX = MathUtil.Clamp(gateToCalculate.GateStartX, 0, signalBuffer.Length);
            // Clamped values are written back into the gate. Example: an end of 5000 on a
            // 4096-sample buffer becomes 4096; X may equal the buffer length, one past the last
            // sample index. Heights are held to 0..255.
            gateToCalculate.GateEndX = MathUtil.Clamp(gateToCalculate.GateEndX, 0, signalBuffer.Length);
            gateToCalculate.GateStartY = MathUtil.Clamp(gateToCalculate.GateStartY, 0, MAXY_DATA);
            gateToCalculate.GateEndY = MathUtil.Clamp(gateToCalculate.GateEndY, 0, MAXY_DATA);

            // Swap start and end if need be
            if (gateToCalculate.GateStartX > gateToCalculate.GateEndX)
            {
                // After the swap start is never greater than end for any routine below; e.g. an
                // entered 300..100 becomes 100..300 and stays that way in the gate.
                double temp = gateToCalculate.GateStartX;

                gateToCalculate.GateStartX = gateToCalculate.GateEndX;
                gateToCalculate.GateEndX = temp;
            }

            // reset some values that might not always be calculated
            gateToCalculate.TriggerPoint = null;
            // Together with the trigger cleared above, a routine that finds nothing leaves
            // GateValue null and status Invalid, which the measurement step and the formula pass
            // treat as "no result".
            gateToCalculate.GateValue = null;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            // Level and InterfaceLevel share the amplitude routine and Threshold uses the crossing
            // routine; any type without a case throws, so a new AScanGateType needs an entry here.
            switch (gateToCalculate.Type)
            {
                case AScanGateType.Level:
                case AScanGateType.InterfaceLevel:
                    CalculateAmplitudeGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.Fixed:
                    CalculateFixedGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.Flank:
                    CalculateFlankGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.OmniFlank:
                    CalculateOmniFlankGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    // OmniFlank values are made positive only when the gate ended Valid; a
                    // Tracking or Out_of_Range gate keeps GateValue as its routine left it, which
                    // may be null.
                    if (gates[indexOfGateToCalculate].GateStatus == AScanGateStatus.Valid)
                        gates[indexOfGateToCalculate].GateValue = Math.Abs((double)gates[indexOfGateToCalculate].GateValue);
                    break;
                case AScanGateType.Threshold:
                    CalculateIntersectGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.Peak:
                    CalculatePeakGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.OmniPeak:
                    CalculateOmniPeakGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                case AScanGateType.BScanPeakDetect:
                    CalculateBScanPeakGate(gates, indexOfGateToCalculate, signalBuffer, minima, maxima, sampleRate);
                    break;
                default:
                    throw new Exception("Invalid gate type");
            }
        }

        /// <summary>
        /// Picks the first maximum, in list order, that lies inside the gate at or above its level
        /// and falls no more than thresholdPercentage below peakValue. It also records the
        /// threshold line for display in DynamicPeakThreshold. peakValue must have a value, as it
        /// is read without a check.
        /// </summary>
        private DataPoint1D<byte>? GetFirstDataPointWithinThreshold(AScanGateInfo gate, List<DataPoint1D<byte>> maxima, DataPoint1D<byte>? peakValue, double thresholdPercentage,
            SignalBuffer1D<byte> signalBuffer)
        {
            // Cleared first so a gate where nothing qualifies shows no threshold marker from an
            // earlier trace.
            gate.DynamicPeakThreshold = null;
            for (int iMax = 0; iMax < maxima.Count; iMax++)
            {
                var dataPoint = maxima[iMax];
                // Logic in this if statement says if the data point intersects the gate (based on gate values) and the data point amplitude/peakValue is less than +thresholdPercentage
                if (DataPointIntersectsGate(gate, dataPoint, true) && (peakValue.Value.Value - dataPoint.Value) / (double)(peakValue.Value.Value) <= thresholdPercentage / 100.0)
                {
                    // Example: peak 200 and threshold 20 give a line of 160. A maximum of 170
                    // qualifies, since (200 − 170) / 200 = 0.15 is within 0.20, while 150 does not
                    // (0.25).
                    double thresholdLine = peakValue.Value.Value - (peakValue.Value.Value * (thresholdPercentage / 100.0));

                    // The marker sits at the qualifying maximum's X but at the threshold height,
                    // not at that maximum's own amplitude.
                    gate.DynamicPeakThreshold = new System.Windows.Point(dataPoint.X, thresholdLine);

                    // we found the first peak that meets the dynamic logic, so return the X location of the peak
                    while (signalBuffer[dataPoint.X + 1] == dataPoint.Value)
                        dataPoint = new DataPoint1D<byte>(dataPoint.X + 1, dataPoint.Value);

                    // Before returning, the point is walked right while the next sample equals its
                    // value, so on a flat top the last sample of the plateau is returned; e.g. 170
                    // at X 40, 41 and 42 gives X 42.
                    return dataPoint;
                }
            }

            // For Peak and Level gates peakValue comes from this same maxima list under the same
            // in-gate test and has zero drop, so a peak above zero always qualifies and null is
            // not returned for them.
            return null;
        }

        /// <summary>
        /// Returns the highest maximum inside the window, or null if none lies there. The strict
        /// comparison keeps the earliest of equal values: maxima of 230 at X 120 and 180 give X
        /// 120. With checkAmplitude false, as the flank routines pass, the level is ignored and
        /// only X matters.
        /// </summary>
        private DataPoint1D<byte>? GetGateMaxDataPoint(AScanGateInfo gate, List<DataPoint1D<byte>> maxima, bool checkAmplitude)
        {
            DataPoint1D<byte>? dataPoint = null;

            for (int iMax = 0; iMax < maxima.Count; iMax++)
            {
                var maximaDataPoint = maxima[iMax];

                if (DataPointIntersectsGate(gate, maximaDataPoint, checkAmplitude))
                {
                    if ((dataPoint == null) || (maximaDataPoint.Value > dataPoint.Value.Value))
                    {
                        dataPoint = maximaDataPoint;
                    }
                }
            }

            return dataPoint;
        }

        /// <summary>
        /// Scans raw samples from the truncated start up to, but not including, the truncated end,
        /// rather than the maxima list; the earliest of equal highs wins. It never returns null: an
        /// empty window or all-zero samples give the point (0, 0), which the caller's strict test
        /// against a level of at least 0 rejects.
        /// </summary>
        private DataPoint1D<byte>? GetBScanGateMaxDataPoint(AScanGateInfo gate, SignalBuffer1D<byte> data)
        {
            int iMaxPoint = 0;
            byte peakValue = 0;

            // Bounds are truncated to int, so a window of 10.7..20.3 scans samples 10 through 19.
            for (int i = (int)gate.CalculatedGateStartX; i < (int)gate.CalculatedGateEndX; i++)
            {
                if (data[i] > peakValue)
                {
                    peakValue = data[i];
                    iMaxPoint = i;
                }
            }

            return new DataPoint1D<byte>(iMaxPoint, peakValue);
        }

        /// <summary>
        /// X must lie in the window inclusive of both ends. With checkAmplitude the value must also
        /// be at or above the level: with level 128, 128 passes and 127 fails.
        /// </summary>
        private bool DataPointIntersectsGate(AScanGateInfo gate, DataPoint1D<byte> dataPoint, bool checkAmplitude)
        {
            if (dataPoint.X >= gate.CalculatedGateStartX && dataPoint.X <= gate.CalculatedGateEndX)
            {
                if (checkAmplitude)
                {
                    if (dataPoint.Value < gate.CalculatedGateStartY)
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the trigger X where the signal rises through the gate level on the selected flank,
        /// with a fractional position between samples. The window may first be moved relative to a
        /// reference gate, and its level may float with the highest maximum in the window.
        /// GateValue ends as a sample position or a sample distance from the reference.
        /// </summary>
        private void CalculateOmniFlankGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // Decides below between a whole-sample trigger and one interpolated between the two
            // samples that straddle the level.
            bool includeAbsoluteFlank = false;

            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];

            // The entered window is copied, and the heights are inverted into levels, before any
            // tracking or floating adjusts them.
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            if (gateToCalculate.Type == AScanGateType.OmniFlank)
                includeAbsoluteFlank = true;

            // Read by index without checking for a sentinel, so IndexOfGateToMeasureFrom must be a
            // valid list index for this gate type, even for gate 0.
            var gateToMeasureFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];

            // if not an interface gate we want to track the initial flank, so we need to modify the beginning of the gate 
            // to be relative to the measurement of the gate we are measuring from
            if (indexOfGateToCalculate > 0)
            {
                // move the start X of this gate based on it's position relative to the previous gate
                double deltaStartX = -gateToCalculate.OffsetForPeak;
                // Width comes from the already clamped and swapped entered window, so a moved
                // window keeps the entered width.
                double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                if (gateToMeasureFrom.GateStatus == AScanGateStatus.Valid)
                {
                    if (gateToMeasureFrom.TriggerPoint != null)
                    {
                        if (gateToCalculate.Type != AScanGateType.OmniFlank)
                        {
                            // Example: a reference trigger at X 300 with OffsetForPeak 20 and
                            // width 100 gives a window of 280..380.
                            gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }
                    }
                    else
                    {
                        if (gateToCalculate.Type != AScanGateType.OmniFlank)
                        {
                            gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.CalculatedGateStartX + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }
                        // Tracking marks a reference that is Valid but has no trigger; the status
                        // can still become Valid below once a crossing is found.
                        gateToCalculate.GateStatus = AScanGateStatus.Tracking;     // a special status used in the UI
                        gateToCalculate.TriggerPoint = null;
                    }
                }
                else
                {
                    if (gateToCalculate.Type != AScanGateType.OmniFlank)
                    {
                        if (gateToMeasureFrom.TriggerPoint != null)
                            gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                        else
                            gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.CalculatedGateStartX + deltaStartX;
                        gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                    }
                    // Any reference that is not Valid also leaves this gate Tracking with no
                    // trigger until the search below succeeds.
                    gateToCalculate.GateStatus = AScanGateStatus.Tracking;     // a special status used in the UI
                    gateToCalculate.TriggerPoint = null;
                }

                // move the end of the X to be consistent with gate width
                gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;

                // Is the end in range or do we need to clamp it?
                if (gateToCalculate.CalculatedGateEndX > signalBuffer.Length)
                {
                    // Only the end is clamped: start 4050 with width 100 on a 4096-sample buffer
                    // gives an end of 4096.
                    gateToCalculate.CalculatedGateEndX = signalBuffer.Length;
                }
            }

            // Counts intersecting flank pairs seen so far and is compared with FlankToSelect,
            // which is 1-based, so a FlankToSelect of 0 never matches.
            int iFlankCountIndex = 0;
            // Highest maximum in the window regardless of level; it is used only to set the
            // floating height below.
            var flankMaxDataPoint = GetGateMaxDataPoint(gateToCalculate, maxima, false);
            // a dynamic floating gate means the position of the gate is relative to the height of the highest flank in the measurement area            
            // this adjust the height of the gate based on window position if floating height is on
            if (gateToCalculate.FlankFloatingGateOn && flankMaxDataPoint != null)
            {
                // Example: a highest maximum of 200 with FlankFloatingInitPercentHeight 30 gives
                // 140. With FlankFloatingLimit 60 the floor is 153, so the clamp raises the level
                // to 153; the ceiling is 255.
                gateToCalculate.CalculatedGateStartY = (1.0 - gateToCalculate.FlankFloatingInitPercentHeight / 100.0) * flankMaxDataPoint.Value.Value;
                gateToCalculate.CalculatedGateEndY = (1.0 - gateToCalculate.FlankFloatingInitPercentHeight / 100.0) * flankMaxDataPoint.Value.Value;
                gateToCalculate.CalculatedGateStartY = MathUtil.Clamp(gateToCalculate.CalculatedGateStartY, MAXY_DATA * (gateToCalculate.FlankFloatingLimit / 100.0), MAXY_DATA);
                gateToCalculate.CalculatedGateEndY = MathUtil.Clamp(gateToCalculate.CalculatedGateEndY, MAXY_DATA * (gateToCalculate.FlankFloatingLimit / 100.0), MAXY_DATA);
            }

            // The truncated window start; the signal's value there decides whether the special
            // case below applies.
            int iPointOnLine = (int)gateToCalculate.CalculatedGateStartX;

            // handle the "special case where the point on the line is already > gateheight for a flank.  In that case, look for the first point on the line that goes <.
            if (signalBuffer[iPointOnLine] > gateToCalculate.CalculatedGateStartY)
            {
                // The signal is already above the level at the window start, so this looks for the
                // first sample at or below it. Example: level 140 with samples 200, 190, 150, 120
                // from X 100 stops at 103 and puts the trigger at 102, the last sample above the
                // level. If nothing drops, the loop ends at the truncated end and the trigger is
                // one before it.
                for (iPointOnLine = (int)gateToCalculate.CalculatedGateStartX; iPointOnLine < (int)gateToCalculate.CalculatedGateEndX; iPointOnLine++)
                {
                    if (signalBuffer[iPointOnLine] <= gateToCalculate.CalculatedGateStartY)
                        break;
                }

                gateToCalculate.TriggerPoint = new System.Windows.Point(iPointOnLine - 1, gateToCalculate.CalculatedGateStartY);
                // Here GateValue is a whole sample index, with no FlankOffset and no
                // interpolation.
                gateToCalculate.GateValue = iPointOnLine - 1;

                if (gateToMeasureFrom != null)
                {
                    if (gateToMeasureFrom.GateStatus == AScanGateStatus.Valid)
                    {
                        // The distance uses the reference's GateValue rather than its trigger X,
                        // and is made positive: 102 against 60 gives 42.
                        gateToCalculate.GateValue = Math.Abs((double)gateToCalculate.GateValue - (double)gateToMeasureFrom.GateValue);

                        CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                    else
                    {
                        // With the reference not Valid the value is dropped, so no measurement
                        // runs and CalculatedValue keeps the 0 set by CalculateGate.
                        gateToCalculate.GateValue = null;
                        gateToCalculate.GateStatus = AScanGateStatus.Tracking;
                    }
                }
                else
                {
                    CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                }
                // Returning here skips the flank search entirely for this trace.
                return;
            }

            for (int iMin = 0; iMin < minima.Count; iMin++)
            {
                // Pairs are taken by position: minima[i] with maxima[i].
                var flankMin = minima[iMin];

                if (iMin >= maxima.Count)   // if there is not a maxima for the last minima, we're done
                    break;

                var flankMax = maxima[iMin];

                // A pair counts only if its maximum reaches the level and it is not wholly before
                // the window.
                if (FlankIntersectsGate(gateToCalculate, flankMin, flankMax))
                {
                    iFlankCountIndex++;

                    // we found a flank that intersects the gate, but we need to know the number based on the flank we want
                    if (iFlankCountIndex == gateToCalculate.FlankToSelect)
                    {
                        // now find the exact point the flank line intersects the gate height level
                        for (int iPointOnTheFlankLine = (int)gateToCalculate.CalculatedGateStartX; iPointOnTheFlankLine < (int)gateToCalculate.CalculatedGateEndX; iPointOnTheFlankLine++)
                        {
                            // A rising crossing is a sample at or below the level followed by one
                            // at or above it; the length check keeps i + 1 inside the buffer.
                            // Example: level 140, s[i] = 100 and s[i+1] = 180 match at i.
                            if ((iPointOnTheFlankLine + 1 < signalBuffer.Length) && (signalBuffer[iPointOnTheFlankLine] <= gateToCalculate.CalculatedGateStartY && signalBuffer[iPointOnTheFlankLine + 1] >= gateToCalculate.CalculatedGateStartY))
                            {
                                if (includeAbsoluteFlank == false)
                                {
                                    // Whole-sample trigger: the first sample at or above the
                                    // level, shifted by FlankOffset.
                                    gateToCalculate.TriggerPoint = new System.Windows.Point(iPointOnTheFlankLine + 1 + gateToCalculate.FlankOffset, gateToCalculate.CalculatedGateStartY);
                                }
                                else
                                {
                                    // calculate the floating point amount between the 2 pixels, and use that to ensure exact synchronization between this and the positive flank gates.                                                         
                                    double offsetForFloatPoint =
                                        (gateToCalculate.CalculatedGateStartY - signalBuffer[iPointOnTheFlankLine]) /
                                        (double)(signalBuffer[iPointOnTheFlankLine + 1] - signalBuffer[iPointOnTheFlankLine]);
                                    // Example: s[i] = 100, s[i+1] = 180, level 140 give a fraction
                                    // of 40 / 80 = 0.5, so X = i + FlankOffset + 0.5. When s[i+1]
                                    // equals the level the fraction is 1, matching the
                                    // whole-sample form i + 1.
                                    gateToCalculate.TriggerPoint = new System.Windows.Point(iPointOnTheFlankLine + (double)gateToCalculate.FlankOffset + offsetForFloatPoint, gateToCalculate.CalculatedGateStartY);
                                }

                                // convert the position to a time value
                                if (indexOfGateToCalculate <= 0)
                                {
                                    // Gate 0 reports its absolute trigger X.
                                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                                }
                                else if (gateToMeasureFrom.TriggerPoint != null)
                                {
                                    // Signed distance from the reference trigger: 312.5 against
                                    // 300 gives 12.5, and a trigger before the reference gives a
                                    // negative value.
                                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X - gateToMeasureFrom.TriggerPoint.Value.X;
                                }
                                else if (gateToCalculate.Type == AScanGateType.OmniFlank)
                                {
                                    // An OmniFlank gate whose reference has no trigger falls back
                                    // to its absolute X; in any remaining case GateValue stays
                                    // null and no measurement is made.
                                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                                }

                                // make sure triggers are updated in UI
                                CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                                // Once a crossing is found an OmniFlank gate ends Valid, even if
                                // it was marked Tracking above.
                                if (gateToCalculate.GateStatus == AScanGateStatus.Invalid || (gateToCalculate.GateStatus == AScanGateStatus.Tracking && gateToCalculate.Type == AScanGateType.OmniFlank))
                                {
                                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                                }

                                return;
                            }
                        }
                    }
                }
            }

            // Reached when no pair matched FlankToSelect or no crossing lay in the window; the
            // trigger stays as it was, normally null.
            gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;

        }

        /// <summary>
        /// Finds the highest peak inside the window from a fresh peak detection, places the trigger
        /// at it (the middle of a saturated run), and reports its X either absolutely or as a
        /// positive distance from a reference gate. A signal already above the level at the window
        /// start pins the trigger there instead.
        /// </summary>
        private void CalculateOmniPeakGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> gateSource, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            // Stays null when IndexOfGateToMeasureFrom is negative, which makes the result
            // absolute.
            AScanGateInfo gateToTrackFrom = null;

            // if not an interface gate we want to track the initial flank, so we need to modify the beginning of the gate 
            // to be relative to the measurement of the gate we are measuring from
            if (gateToCalculate.IndexOfGateToMeasureFrom >= 0)
            {
                gateToTrackFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];

                if (indexOfGateToCalculate > 0)
                {
                    // move the start X of this gate based on it's position relative to the previous gate
                    double deltaStartX = -gateToCalculate.OffsetForPeak;
                    double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                    // The window moves only when IsTracking is set and the type is not OmniPeak.
                    if (gateToCalculate.IsTracking && gateToCalculate.Type != AScanGateType.OmniPeak)
                    {
                        if (gateToTrackFrom.GateStatus == AScanGateStatus.Valid && gateToTrackFrom.TriggerPoint != null)
                        {
                            gateToCalculate.CalculatedGateStartX = gateToTrackFrom.TriggerPoint.Value.X + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }
                        else
                        {
                            gateToCalculate.CalculatedGateStartX = gateToTrackFrom.CalculatedGateStartX + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }

                        // Is the end in range or do we need to clamp it?
                        if (gateToCalculate.CalculatedGateEndX > gateSource.Length)
                        {
                            // Clamping keeps the moved end at most the buffer length.
                            gateToCalculate.CalculatedGateEndX = gateSource.Length;
                        }
                    }
                }
            }

            List<DataPoint1D<byte>> maxima2;
            List<DataPoint1D<byte>> minima2;

            // Peaks are detected again from the whole buffer here and then cut down to the window
            // below.
            gateSource.PeakDetect(1, true, out minima2, out maxima2);

            // The window bounds are inclusive at both ends.
            maxima2 = maxima2.Where(p => p.X >= gateToCalculate.CalculatedGateStartX && p.X <= gateToCalculate.CalculatedGateEndX).Select(pt => pt).ToList();

            if (maxima2.Count > 0)
            {
                // find the highest peak                
                var maxPeak = maxima2.OrderByDescending(p => p.Value).First();

                // A peak at 255 is saturated; its top is a run of 255s, and the trigger goes to
                // the run's middle rather than its first sample.
                if (maxPeak.Value == 255)
                {
                    for (int i = maxPeak.X; i <= gateToCalculate.CalculatedGateEndX; i++)
                    {
                        if (gateSource[i] < 255 || i + 1 > gateToCalculate.CalculatedGateEndX)
                        {
                            // Example: a peak at X 100 with 255 through X 103 and a lower sample
                            // at 104 stops at i = 104 and gives X (100 + 104) / 2 = 102; integer
                            // division rounds down, so 100 and 103 give 101.
                            gateToCalculate.TriggerPoint = new System.Windows.Point((maxPeak.X + i) / 2, maxPeak.Value);
                            break;
                        }
                    }
                }
                else
                    gateToCalculate.TriggerPoint = new System.Windows.Point(maxPeak.X, maxPeak.Value);

                var xPos = (int)gateToCalculate.CalculatedGateStartX;

                // If the signal is already above the level at the truncated window start, the
                // trigger is pinned to that start at the level height, replacing the peak found
                // above.
                if (gateSource[xPos] > gateToCalculate.CalculatedGateStartY)
                {
                    gateToCalculate.TriggerPoint = new System.Windows.Point(xPos, gateToCalculate.CalculatedGateStartY);
                }

                if (gateToTrackFrom == null)
                {
                    // No reference: the trigger X itself is the value and the gate is Valid.
                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                }
                else
                {
                    if ((gateToTrackFrom.GateStatus == AScanGateStatus.Valid) && gateToTrackFrom.TriggerPoint != null)
                    {
                        // With a Valid, triggered reference the value is the positive distance
                        // between the two triggers: 250 against 300 gives 50.
                        gateToCalculate.GateValue = Math.Abs(gateToCalculate.TriggerPoint.Value.X - gateToTrackFrom.TriggerPoint.Value.X);
                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                    else
                    {
                        if (gateToCalculate.Type == AScanGateType.OmniPeak)
                        {
                            // An OmniPeak gate without a usable reference falls back to its
                            // absolute X instead of Tracking.
                            gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                            gateToCalculate.GateStatus = AScanGateStatus.Valid;
                        }
                        else
                            gateToCalculate.GateStatus = AScanGateStatus.Tracking;
                    }
                }

                CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                // For OmniPeak this makes every gate that found a peak end Valid.
                if (gateToCalculate.GateStatus == AScanGateStatus.Invalid || (gateToCalculate.GateStatus == AScanGateStatus.Tracking && gateToCalculate.Type == AScanGateType.OmniPeak))
                {
                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                }
            }
            else
                gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;
        }

        /// <summary>
        /// Places the trigger at the entered start, with no signal search, and measures its
        /// distance from a reference gate. The trigger Y is the entered height, not the inverted
        /// level.
        /// </summary>
        private void CalculateFixedGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            // Read by index without a sentinel check, so IndexOfGateToMeasureFrom must be a valid
            // list index.
            var gateFixedTo = gates[gateToCalculate.IndexOfGateToMeasureFrom];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;

            gateToCalculate.TriggerPoint = new System.Windows.Point(gateToCalculate.GateStartX, gateToCalculate.GateStartY);

            if (gateFixedTo.GateStatus == AScanGateStatus.Valid)
            {
                // Positive distance from the reference trigger: a start of 500 against a reference
                // at 320 gives 180. The reference must have a trigger whenever it is Valid, as it
                // is read without a check.
                gateToCalculate.GateValue = Math.Abs(gateToCalculate.TriggerPoint.Value.X - gateFixedTo.TriggerPoint.Value.X);
                gateToCalculate.GateStatus = AScanGateStatus.Valid;

                CalculateMeasurementsForGate(gateToCalculate, sampleRate);
            }
            else
                gateToCalculate.GateStatus = AScanGateStatus.Tracking;
        }

        /// <summary>
        /// Finds the rising crossing of the gate level on the selected flank at whole-sample
        /// resolution. After gate 0 the window always follows the reference gate's trigger, or its
        /// window when there is no trigger. The value is an absolute X for gate 0 and a signed
        /// sample distance otherwise.
        /// </summary>
        private void CalculateFlankGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            // Read by index without a sentinel check, so IndexOfGateToMeasureFrom must be a valid
            // list index, even for gate 0.
            var gateToMeasureFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];

            // if not an interface gate we want to track the initial flank, so we need to modify the beginning of the gate 
            // to be relative to the measurement of the gate we are measuring from
            if (indexOfGateToCalculate > 0)
            {
                // move the start X of this gate based on it's position relative to the previous gate
                double deltaStartX = -gateToCalculate.OffsetForPeak;
                double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                // Start becomes the reference trigger X minus OffsetForPeak if a trigger exists,
                // otherwise the reference's calculated start minus OffsetForPeak. Every case
                // except a Valid reference with a trigger marks this gate Tracking and clears its
                // trigger.
                if (gateToMeasureFrom.GateStatus == AScanGateStatus.Valid)
                {
                    if (gateToMeasureFrom.TriggerPoint != null)
                    {
                        // Example: a reference trigger at 300 with OffsetForPeak 20 and width 100
                        // gives 280..380.
                        gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                        gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                    }
                    else
                    {
                        gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.CalculatedGateStartX + deltaStartX;
                        gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        gateToCalculate.GateStatus = AScanGateStatus.Tracking;     // a special status is used in the UI
                        gateToCalculate.TriggerPoint = null;
                    }
                }
                else if (gateToMeasureFrom.TriggerPoint != null)
                {
                    gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                    gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                    gateToCalculate.GateStatus = AScanGateStatus.Tracking;     // a special status is used in the UI
                    gateToCalculate.TriggerPoint = null;
                }
                else
                {
                    gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.CalculatedGateStartX + deltaStartX;
                    gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                    gateToCalculate.GateStatus = AScanGateStatus.Tracking;     // a special status is used in the UI
                    gateToCalculate.TriggerPoint = null;
                }

                // Is the end in range or do we need to clamp it?
                if (gateToCalculate.CalculatedGateEndX > signalBuffer.Length)
                {
                    // Only the end is clamped to the buffer length; the start is left as moved.
                    gateToCalculate.CalculatedGateEndX = signalBuffer.Length;
                }
            }

            int iFlankCountIndex = 0;
            // Highest maximum in the window regardless of level; it feeds only the floating height
            // below.
            var flankMaxDataPoint = GetGateMaxDataPoint(gateToCalculate, maxima, false);
            // a dynamic floating gate means the position of the gate is relative to the height of the highest flank in the measurement area            
            // this adjust the height of the gate based on window position if floating height is on
            if (gateToCalculate.FlankFloatingGateOn && flankMaxDataPoint != null)
            {
                // Same floating rule as the omni flank: (1 − init% / 100) × highest maximum, then
                // clamped between FlankFloatingLimit% of 255 and 255.
                gateToCalculate.CalculatedGateStartY = (1.0 - gateToCalculate.FlankFloatingInitPercentHeight / 100.0) * flankMaxDataPoint.Value.Value;
                gateToCalculate.CalculatedGateEndY = (1.0 - gateToCalculate.FlankFloatingInitPercentHeight / 100.0) * flankMaxDataPoint.Value.Value;
                gateToCalculate.CalculatedGateStartY = MathUtil.Clamp(gateToCalculate.CalculatedGateStartY, MAXY_DATA * (gateToCalculate.FlankFloatingLimit / 100.0), MAXY_DATA);
                gateToCalculate.CalculatedGateEndY = MathUtil.Clamp(gateToCalculate.CalculatedGateEndY, MAXY_DATA * (gateToCalculate.FlankFloatingLimit / 100.0), MAXY_DATA);
            }

            for (int iMin = 0; iMin < minima.Count; iMin++)
            {
                // minima[i] and maxima[i] are taken together as one flank.
                var flankMin = minima[iMin];

                if (iMin >= maxima.Count)   // if there is not a maxima for the last minima, we're done
                    break;

                var flankMax = maxima[iMin];

                if (FlankIntersectsGate(gateToCalculate, flankMin, flankMax))
                {
                    // Counts intersecting pairs in order; the search runs only for the pair whose
                    // 1-based count equals FlankToSelect.
                    iFlankCountIndex++;

                    // we found a flank that intersects the gate, but we need to know the number based on the flank we want
                    if (iFlankCountIndex == gateToCalculate.FlankToSelect)
                    {
                        // now find the exact point the flank line intersects the gate height level
                        for (int iPointOnTheFlankLine = (int)gateToCalculate.CalculatedGateStartX; iPointOnTheFlankLine < (int)gateToCalculate.CalculatedGateEndX - 1; iPointOnTheFlankLine++)
                        {
                            // The loop stops two before the truncated end so i + 1 stays inside
                            // the window; a window of 280..380 tests i from 280 to 378. A match
                            // means s[i] is at or below the level and s[i+1] at or above it.
                            if (signalBuffer[iPointOnTheFlankLine] <= gateToCalculate.CalculatedGateStartY && signalBuffer[iPointOnTheFlankLine + 1] >= gateToCalculate.CalculatedGateStartY)
                            {
                                // Whole-sample trigger: the first sample at or above the level
                                // plus FlankOffset, without interpolation.
                                gateToCalculate.TriggerPoint = new System.Windows.Point(iPointOnTheFlankLine + 1 + gateToCalculate.FlankOffset, gateToCalculate.CalculatedGateStartY);

                                // convert the position to a time value
                                if (indexOfGateToCalculate <= 0)
                                {
                                    // Gate 0 reports its absolute trigger X.
                                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                                }
                                else if (gateToMeasureFrom.TriggerPoint != null)
                                {
                                    // Signed sample distance from the reference trigger. A later
                                    // gate whose reference has no trigger keeps GateValue null, so
                                    // no measurement is taken.
                                    gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X - gateToMeasureFrom.TriggerPoint.Value.X;
                                }

                                // make sure triggers are updated in UI
                                CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                                // Only Invalid is promoted: a gate marked Tracking above stays
                                // Tracking even though its trigger and value are now set.
                                if (gateToCalculate.GateStatus == AScanGateStatus.Invalid)
                                {
                                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                                }

                                return;
                            }
                        }
                    }
                }
            }

            // No matching flank or no crossing in the window.
            gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;
        }

        /// <summary>
        /// Walks left from point.X while samples equal the one at point.X and returns the index of
        /// the first differing sample, keeping the point's Value. Example: 10 at X 48 and 200 at
        /// 49..52, starting at 52, returns X 48. point must have a value.
        /// </summary>
        private DataPoint1D<byte> TrackBackWhileEqual(DataPoint1D<byte>? point, SignalBuffer1D<byte> data)
        {
            int X = point.Value.X;
            byte equalValue = data[X];

            while (data[X] == equalValue)
            {
                X--;
            }

            return new DataPoint1D<byte>(X, point.Value.Value);
        }

        /// <summary>
        /// Takes the highest raw sample in the window as the trigger, or a near-peak chosen by
        /// DynamicPeakSelection, provided it is strictly above the level. The window is not moved
        /// toward the reference; the reference is used only for the distance.
        /// </summary>
        private void CalculateBScanPeakGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            AScanGateInfo gateToTrackFrom = null;

            if (gateToCalculate.IndexOfGateToMeasureFrom >= 0)
            {
                // With a reference set, the start moves one sample right; GetBScanGateMaxDataPoint
                // truncates it, so a start of 100.0 scans from 101.
                gateToCalculate.CalculatedGateStartX++; // move 1 position over to keep peak from "sticking'
                gateToTrackFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];
            }

            // Comes from raw samples and is never null; an empty or silent window yields (0, 0),
            // which the strict test below rejects.
            var maxDataPoint = GetBScanGateMaxDataPoint(gateToCalculate, signalBuffer);

            if (maxDataPoint != null && maxDataPoint.Value.Value > gateToCalculate.CalculatedGateStartY)
            {
                // Let's calculate the gate based on the first peak or based on the highest value point
                if (gateToCalculate.DynamicPeakSelection > 0)
                {
                    // The near-peak search runs over the passed maxima list, while the peak it is
                    // compared with came from raw samples.
                    var peak = GetFirstDataPointWithinThreshold(gateToCalculate, maxima, maxDataPoint, gateToCalculate.DynamicPeakSelection, signalBuffer);
                    gateToCalculate.TriggerPoint = new System.Windows.Point(peak.Value.X, peak.Value.Value);
                }
                else
                {
                    gateToCalculate.TriggerPoint = new System.Windows.Point(maxDataPoint.Value.X, maxDataPoint.Value.Value);
                }

                if (gateToTrackFrom == null)
                {
                    if (gateToCalculate.TriggerPoint != null)
                    {
                        // No reference: the absolute trigger X is the value.
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                }
                else
                {
                    if ((gateToTrackFrom.GateStatus == AScanGateStatus.Valid) && gateToTrackFrom.TriggerPoint != null)
                    {
                        // Signed distance from the reference trigger; with the reference not Valid
                        // or untriggered the gate is Tracking and GateValue stays null.
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X - gateToTrackFrom.TriggerPoint.Value.X;
                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                    else
                    {
                        gateToCalculate.GateStatus = AScanGateStatus.Tracking;
                    }
                }

                CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                // Only Invalid is promoted; a Tracking gate stays Tracking.
                if (gateToCalculate.GateStatus == AScanGateStatus.Invalid)
                {
                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                }
            }
            else
                gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;
        }

        /// <summary>
        /// Finds the highest maximum inside the window at or above the level, or a near-peak chosen
        /// by DynamicPeakSelection, and reports its X absolutely or as a signed sample distance
        /// from a reference gate. The window moves with the reference only for tracking gates after
        /// gate 0.
        /// </summary>
        private void CalculatePeakGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> signalBuffer, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;

            AScanGateInfo gateToTrackFrom = null;

            // if not an interface gate we want to track the initial flank, so we need to modify the beginning of the gate 
            // to be relative to the measurement of the gate we are measuring from
            if (gateToCalculate.IndexOfGateToMeasureFrom >= 0)
            {
                // A negative IndexOfGateToMeasureFrom leaves no reference, which makes the result
                // absolute.
                gateToTrackFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];

                if (indexOfGateToCalculate > 0)
                {
                    // move the start X of this gate based on it's position relative to the previous gate
                    double deltaStartX = -gateToCalculate.OffsetForPeak;
                    double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                    if (gateToCalculate.IsTracking && gateToCalculate.Type != AScanGateType.OmniPeak)
                    {
                        if (gateToTrackFrom.GateStatus == AScanGateStatus.Valid && gateToTrackFrom.TriggerPoint != null)
                        {
                            // Example: a reference trigger at 410 with OffsetForPeak 15 and width
                            // 60 gives 395..455.
                            gateToCalculate.CalculatedGateStartX = gateToTrackFrom.TriggerPoint.Value.X + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }
                        else
                        {
                            // Without a Valid, triggered reference the window follows the
                            // reference's calculated start instead, using the same offset.
                            gateToCalculate.CalculatedGateStartX = gateToTrackFrom.CalculatedGateStartX + deltaStartX;
                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }

                        // Is the end in range or do we need to clamp it?  We don't for OmniPeak
                        // because we need maximum signal buffer for data points when omni gates don't track.
                        if (gateToCalculate.CalculatedGateEndX > signalBuffer.Length)
                        {
                            gateToCalculate.CalculatedGateEndX = signalBuffer.Length;
                        }
                    }
                }
            }

            var isAPeak = true;

            // The amplitude test applies, so maxima below the level are ignored.
            var maxDataPoint = GetGateMaxDataPoint(gateToCalculate, maxima, isAPeak);

            if (maxDataPoint != null)
            {
                // Let's calculate the gate based on the first peak or based on the highest value point
                if (gateToCalculate.DynamicPeakSelection > 0)
                {
                    // A positive DynamicPeakSelection picks the first maximum within that
                    // percentage of the highest one instead of the highest itself.
                    var peak = GetFirstDataPointWithinThreshold(gateToCalculate, maxima, maxDataPoint, gateToCalculate.DynamicPeakSelection, signalBuffer);
                    gateToCalculate.TriggerPoint = new System.Windows.Point(peak.Value.X, peak.Value.Value);
                }
                else
                {
                    gateToCalculate.TriggerPoint = new System.Windows.Point(maxDataPoint.Value.X, maxDataPoint.Value.Value);
                }

                if (gateToTrackFrom == null)
                {
                    if (gateToCalculate.TriggerPoint != null)
                    {
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                }
                else
                {
                    if ((gateToTrackFrom.GateStatus == AScanGateStatus.Valid) && gateToTrackFrom.TriggerPoint != null)
                    {
                        // Signed, unlike the omni peak: a trigger at 395 against a reference at
                        // 410 gives −15.
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X - gateToTrackFrom.TriggerPoint.Value.X;
                        gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    }
                    else
                    {
                        if (gateToCalculate.Type == AScanGateType.OmniPeak)
                        {
                            gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                            gateToCalculate.GateStatus = AScanGateStatus.Valid;
                        }
                        else
                            gateToCalculate.GateStatus = AScanGateStatus.Tracking;
                    }
                }

                CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                // A Tracking Peak gate stays Tracking; only Invalid, or Tracking for OmniPeak,
                // becomes Valid.
                if (gateToCalculate.GateStatus == AScanGateStatus.Invalid || (gateToCalculate.GateStatus == AScanGateStatus.Tracking && gateToCalculate.Type == AScanGateType.OmniPeak))
                {
                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                }
            }
            else
                gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;
        }

        /// <summary>
        /// Reports amplitude rather than position: GateValue is the chosen maximum's byte value and
        /// CalculatedValue its height as a percentage of 255. Level gates after gate 0 may move
        /// with a reference; InterfaceLevel gates keep their entered window.
        /// </summary>
        private void CalculateAmplitudeGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> gateSource, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // Adjust the cursors and lines as per the gate position and width set in that gate as editable by UT Setting's Amplitude Gate
            // Now we have to track with the previous gates measurements, so we need to find the intersection of the flank min on the flank gate,
            // and then offset into the coming gate by that

            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.GateStatus = AScanGateStatus.Invalid;


            // Movement needs both a non-zero position in the list and a non-negative reference
            // index; gate 0 always keeps its entered window.
            if (indexOfGateToCalculate != 0 && gateToCalculate.IndexOfGateToMeasureFrom >= 0)
            {
                var gateToMeasureFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];
                // move the start X of this gate based on it's position relative to the previous gate
                double deltaStartX = -gateToCalculate.OffsetForPeak;
                double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                // InterfaceLevel keeps its entered start, so the end recomputed below equals the
                // entered end.
                if (gateToCalculate.Type != AScanGateType.InterfaceLevel)
                {
                    if (gateToMeasureFrom.GateStatus == AScanGateStatus.Valid && gateToMeasureFrom.TriggerPoint != null)
                    {
                        gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                        gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                    }
                    else
                    {
                        gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.CalculatedGateStartX + deltaStartX;
                        gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        // Out_of_Range is set when the reference has no Valid trigger, but a peak
                        // found below still overrides it with Valid.
                        gateToCalculate.GateStatus = AScanGateStatus.Out_of_Range;
                    }
                }

                // Recomputed for both types so the window keeps the entered width before the
                // clamp.
                gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;

                // Is the end in range or do we need to clamp it?
                if (gateToCalculate.CalculatedGateEndX > gateSource.Length)
                {
                    // The end is limited to the buffer length; the start is not adjusted.
                    gateToCalculate.CalculatedGateEndX = gateSource.Length;
                }
            }

            var isAPeak = true;

            // The amplitude test applies, so only maxima at or above the level count.
            var maxDataPoint = GetGateMaxDataPoint(gateToCalculate, maxima, isAPeak);

            if (maxDataPoint != null)
            {
                if (gateToCalculate.DynamicPeakSelection > 0)
                {
                    var peak = GetFirstDataPointWithinThreshold(gateToCalculate, maxima, maxDataPoint, gateToCalculate.DynamicPeakSelection, gateSource);
                    gateToCalculate.TriggerPoint = new System.Windows.Point(peak.Value.X, peak.Value.Value);
                    // GateValue holds the amplitude, e.g. 204; the measurement step turns the
                    // trigger Y into 204 / 255 × 100 = 80.
                    gateToCalculate.GateValue = peak.Value.Value;
                }
                else
                {
                    gateToCalculate.TriggerPoint = new System.Windows.Point(maxDataPoint.Value.X, maxDataPoint.Value.Value);
                    gateToCalculate.GateValue = maxDataPoint.Value.Value;
                }

                // When no maximum is found the gate stays Invalid or Out_of_Range, with no trigger
                // and a CalculatedValue of 0.
                gateToCalculate.GateStatus = AScanGateStatus.Valid;

                CalculateMeasurementsForGate(gateToCalculate, sampleRate);
            }
        }

        /// <summary>
        /// Reports where the signal first rises strictly above the level inside the window, as an
        /// absolute X or a signed sample distance from a reference gate. A later gate whose
        /// reference is not Valid with a trigger gives up at once as Tracking.
        /// </summary>
        private void CalculateIntersectGate(List<AScanGateInfo> gates, int indexOfGateToCalculate, SignalBuffer1D<byte> gateSource, List<DataPoint1D<byte>> minima, List<DataPoint1D<byte>> maxima, double sampleRate)
        {
            // copy the values to the calculated values
            var gateToCalculate = gates[indexOfGateToCalculate];
            gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
            gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            gateToCalculate.CalculatedGateStartY = MAXY_DATA - gateToCalculate.GateStartY;
            gateToCalculate.CalculatedGateEndY = MAXY_DATA - gateToCalculate.GateEndY;

            // Now we have to track with the previous gates measurements, so we need to find the intersection of the flank min on the flank gate,
            // and then offset into the coming gate by that

            AScanGateInfo gateToMeasureFrom = null;

            // −1 means no reference and an absolute result.
            if (gateToCalculate.IndexOfGateToMeasureFrom != -1)
            {
                gateToMeasureFrom = gates[gateToCalculate.IndexOfGateToMeasureFrom];

                // The reference gates both position and validity only after gate 0; gate 0 with a
                // reference keeps its entered window but still measures from the reference trigger
                // when there is one.
                if (indexOfGateToCalculate > 0)
                {
                    // move the start X of this gate based on it's position relative to the previous gate
                    double deltaStartX = -gateToCalculate.OffsetForPeak;
                    double gateWidth = gateToCalculate.GateEndX - gateToCalculate.GateStartX;

                    if (gateToMeasureFrom.GateStatus == AScanGateStatus.Valid)
                    {
                        if (gateToMeasureFrom.TriggerPoint != null)
                        {
                            // With IsTracking, start is the reference trigger minus OffsetForPeak;
                            // otherwise the entered start stays. Either way the entered width is
                            // kept.
                            if (gateToCalculate.IsTracking)
                            {
                                gateToCalculate.CalculatedGateStartX = gateToMeasureFrom.TriggerPoint.Value.X + deltaStartX;
                            }
                            else
                            {
                                gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
                            }

                            gateToCalculate.CalculatedGateEndX = gateToCalculate.CalculatedGateStartX + gateWidth;
                        }
                        else
                        {
                            // Returns before any search, so CalculatedValue keeps the 0 set by
                            // CalculateGate.
                            gateToCalculate.TriggerPoint = null;
                            gateToCalculate.GateStatus = AScanGateStatus.Tracking; // a special status we use to indicate something to the UI

                            return;
                        }
                    }
                    else
                    {
                        gateToCalculate.TriggerPoint = null;
                        gateToCalculate.GateStatus = AScanGateStatus.Tracking; // a special status we use to indicate something to the UI

                        return;
                    }
                }
            }
            else
            {
                // reset the values just in case they were changed
                gateToCalculate.CalculatedGateStartX = gateToCalculate.GateStartX;
                // Without a reference the window is always the entered one.
                gateToCalculate.CalculatedGateEndX = gateToCalculate.GateEndX;
            }

            // Is the end in range or do we need to clamp it?
            if (gateToCalculate.CalculatedGateEndX > gateSource.Length)
            {
                // Clamp the end to the buffer length; the start is already clamped in
                // CalculateGate unless moved.
                gateToCalculate.CalculatedGateEndX = gateSource.Length;
            }

            // Example: level 100 with samples 90, 100, 101 triggers at the 101; a sample equal to
            // the level does not count.
            for (int i = (int)gateToCalculate.CalculatedGateStartX; i < (int)gateToCalculate.CalculatedGateEndX; i++)
            {
                if (gateSource[i] > gateToCalculate.CalculatedGateStartY)
                {
                    // The trigger Y is the level, not the sample's own value.
                    gateToCalculate.TriggerPoint = new System.Windows.Point(i, gateToCalculate.CalculatedGateStartY);

                    if (indexOfGateToCalculate <= 0 || gateToCalculate.IndexOfGateToMeasureFrom == -1)
                    {
                        // Absolute X for gate 0 or when there is no reference.
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X;
                    }
                    else if (gateToMeasureFrom.TriggerPoint != null)
                    {
                        // Signed distance from the reference trigger: 130 against 100 gives 30.
                        gateToCalculate.GateValue = gateToCalculate.TriggerPoint.Value.X - gateToMeasureFrom.TriggerPoint.Value.X;
                    }

                    CalculateMeasurementsForGate(gateToCalculate, sampleRate);

                    gateToCalculate.GateStatus = AScanGateStatus.Valid;
                    return;
                }
            }

            // Reached only when no sample exceeds the level. GateValue is still null here, since
            // CalculateGate cleared it, so CalculatedValue becomes null rather than 0 and the
            // status stays Invalid.
            gateToCalculate.CalculatedValue = gateToCalculate.GateValue;
        }

        /// <summary>
        /// Turns GateValue or the trigger height into CalculatedValue, and for position gates also
        /// fills GateDistance and GateTime; every type routine calls this after placing its
        /// trigger.
        /// </summary>
        private void CalculateMeasurementsForGate(AScanGateInfo gateToCalculate, double sampleRate)
        {
            // after done calculating and finding the intersection, check the calc type for what to do with it
            switch (gateToCalculate.Type)
            {
                case AScanGateType.Level:
                case AScanGateType.InterfaceLevel:
                    // Percentage of full scale: a trigger at Y 204 gives 80; a gate with no
                    // trigger gives 0.
                    gateToCalculate.CalculatedValue = gateToCalculate.TriggerPoint == null ? 0 : (gateToCalculate.TriggerPoint.Value.Y / MAXY_DATA) * 100.0;
                    break;

                default:

                    // With a null GateValue nothing is computed, so CalculatedValue, GateDistance
                    // and GateTime keep their earlier values.
                    if (gateToCalculate.GateValue != null)
                    {
                        // GateValue is truncated to int before converting, so an interpolated
                        // 123.7 samples counts as 123.
                        gateToCalculate.CalculatedValue = ConvertBufferSamplesToDistance((int)gateToCalculate.GateValue, gateToCalculate.Velocity, sampleRate);

                        // GateDistance holds the trigger X in samples, not the converted distance
                        // in CalculatedValue.
                        gateToCalculate.GateDistance = gateToCalculate.TriggerPoint == null ? 0 : gateToCalculate.TriggerPoint.Value.X;
                        // GateTime is the halved sample time; a negative GateValue gives a
                        // negative time.
                        gateToCalculate.GateTime = ConvertBufferSamplesToTime((int)gateToCalculate.GateValue, gateToCalculate.Velocity, sampleRate);

                        if (gateToCalculate.Type == AScanGateType.OmniFlank || gateToCalculate.Type == AScanGateType.OmniPeak)
                        {
                            // Omni gates always report a non-negative distance even when the
                            // trigger lies before the reference.
                            gateToCalculate.CalculatedValue = Math.Abs((double)gateToCalculate.CalculatedValue);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Decides whether a minimum/maximum pair counts as a flank crossing the gate: the maximum
        /// must reach the level, and the pair is rejected when both ends lie before the window
        /// start or when the minimum lies after the window end while the maximum lies before it.
        /// </summary>
        private bool FlankIntersectsGate(AScanGateInfo gate, DataPoint1D<byte> flankMin, DataPoint1D<byte> flankMax)
        {
            // Example: level 140 rejects a pair whose maximum is 139 whatever its position.
            if (flankMax.Value < gate.CalculatedGateStartY)
            {
                return false;
            }

            if (flankMin.X < gate.CalculatedGateStartX && flankMax.X < gate.CalculatedGateStartX)
            {
                return false;
            }

            if (flankMin.X > gate.CalculatedGateEndX && flankMax.X < gate.CalculatedGateEndX)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Distance is velocity times the halved time: 200 samples at 100e6 samples per second and
        /// velocity 5900 give 5900 × 1e−6 = 0.0059, in metres when velocity is in metres per
        /// second.
        /// </summary>
        public static double ConvertBufferSamplesToDistance(int samples, double velocity, double sampleRate)
        {
            return velocity * ConvertBufferSamplesToTime(samples, velocity, sampleRate);
        }

        public static double ConvertBufferSamplesToTime(int samples, double velocity, double sampleRate)
        {
            // Time is (samples / sampleRate + delay) / 2: 200 samples at 100e6 samples per second
            // give 1e−6 seconds.
            return (samples / sampleRate + CalculateDelayTimePeriod()) / 2.0;
        }

        private static double CalculateDelayTimePeriod()
        {
            // Returns 0, so the delay adds nothing to the time.
            return 0;
        }

        public static bool AllowMath(AScanGateInfo gateInfo)
        {
            // Only Level is excluded; InterfaceLevel and every other type return true.
            if (gateInfo.Type == AScanGateType.Level) return false;
            return true;
        }
    }
}
