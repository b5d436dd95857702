using System;
using System.Collections.Generic;
using System.Linq;

namespace Milabex.DSP
{
    public class SignalBuffer1D<T> where T : struct
    {
        protected T[] internalData;

        public T this[int i]
        {
            get
            {
                return internalData[i];
            }
            set
            {
                internalData[i] = value;
            }
        }

        public SignalBuffer1D(T[] sourceData)
        {
            internalData = sourceData;
        }

        public SignalBuffer1D(int size)
        {
            internalData = new T[size];
        }

        public int Length
        {
            get
            {
                return internalData.Length;
            }
        }

        public int GetLength(int dimension)
        {
            return internalData.GetLength(dimension);
        }

        public T[] GetBuffer()
        {
            return (T[]) internalData.Clone();
        }

        /// <summary>
        /// Returns a clone of this buffer
        /// </summary>
        public SignalBuffer1D<T> Clone()
        {
            return new SignalBuffer1D<T>((T[])internalData.Clone());
        }

        /// <summary>
        /// Copies a contiguous range of this buffer into a new buffer starting at position 0
        /// </summary>
        public SignalBuffer1D<T> Copy(int sourceIndex, int length)
        {
            T[] result = new T[length];
            Array.Copy(internalData, sourceIndex, result, 0, length);

            return new SignalBuffer1D<T>(result);
        }

        /// <summary>
        /// Clears this buffer setting all values to default
        /// </summary>
        public void Clear()
        {
            Array.Clear(internalData, 0, internalData.Length);
        }

        /// <summary>
        /// Returns the minimum value in this buffer
        /// </summary>
        public T GetMinValue()
        {
            return GetMinValue(0, internalData.Length);
        }

        /// <summary>
        /// Returns the minimum value in this buffer between two positions
        /// </summary>
        public T GetMinValue(int startIndex, int length)
        {
            return internalData.Skip(startIndex).Take(length).Min();
        }

        /// <summary>
        /// Returns the maximum value in this buffer
        /// </summary>
        public T GetMaxValue()
        {
            return GetMaxValue(0, internalData.Length);
        }

        /// <summary>
        /// Returns the maximum value in this buffer between two positions
        /// </summary>
        public T GetMaxValue(int startIndex, int length)
        {
            return internalData.Skip(startIndex).Take(length).Max();
        }

        /// <summary>
        /// Performs a peak detection with a threshold given as a percentage of the signal's height:
        /// of its peak-to-peak range when <paramref name="relativeToRange"/>, else of its maximum value.
        /// </summary>
        public void PeakDetect(ThreshHoldPercent thresholdPercent, bool detectMaxFirst, bool relativeToRange, out List<DataPoint1D<T>> minima, out List<DataPoint1D<T>> maxima)
        {
            double max = internalData.Length == 0 ? 0 : Convert.ToDouble(GetMaxValue());
            double height = relativeToRange && internalData.Length > 0 ? max - Convert.ToDouble(GetMinValue()) : max;
            T threshold = (T)Convert.ChangeType(height * (int)thresholdPercent / 100.0, typeof(T));

            PeakDetect(threshold, detectMaxFirst, out minima, out maxima);
        }

        /// <summary>
        /// Performs a peak detection on the internal buffer
        /// </summary>
        public void PeakDetect(T threshold, bool detectMaxFirst, out List<DataPoint1D<T>> minima, out List<DataPoint1D<T>> maxima)
        {
            // Initialize variables
            minima = new List<DataPoint1D<T>>();
            maxima = new List<DataPoint1D<T>>();

            double minimaVal = double.MaxValue; double maximaVal = double.MinValue;
            int minimaPos = -1;
            int maximaPos = -1;
            bool isMax = detectMaxFirst;
            double thresholdVal = Convert.ToDouble(threshold);

            // Find peaks
            for (int pos = 0; pos < internalData.Length; pos++)
            {
                double value = Convert.ToDouble(internalData[pos]);

                if (value > maximaVal) // Set a new maxima
                {
                    maximaVal = value;
                    maximaPos = pos;
                }

                if (value < minimaVal) // Set a new minima
                {
                    minimaVal = value;
                    minimaPos = pos;
                }


                if (isMax)
                {
                    // If the current value is smaller than the maxima value beyond the threshold
                    // we have found a peak
                    if (value < maximaVal - thresholdVal)
                    {
                        maxima.Add(new DataPoint1D<T>(maximaPos, (T)Convert.ChangeType(maximaVal, typeof(T))));

                        // Reset detection for minima
                        minimaVal = value;
                        minimaPos = pos;

                        isMax = false;
                    }
                }
                else // Check for minima
                {
                    // Check the minima against our threshold
                    if (value > minimaVal + thresholdVal)
                    {
                        minima.Add(new DataPoint1D<T>(minimaPos, (T)Convert.ChangeType(minimaVal, typeof(T))));

                        // Reset detection for maxima
                        maximaVal = value;
                        maximaPos = pos;

                        isMax = true;
                    }
                }

            }
        }

    }
}
