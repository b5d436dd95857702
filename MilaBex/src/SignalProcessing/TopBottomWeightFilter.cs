/*
 * Takes calibration peaks through SetCalibrationPeaks and publishes, under the keys TOP, TOPBOTTOM
 * and BOTTOM, a grid of 256 columns in batches of 64 built from a named input grid. In it, a cell
 * of the input is kept only where it reaches the first peak value of its batch.
 */
using System.Collections.Generic;
using MilaBex.FileFormats.FMTank;

namespace MilaBex.SignalProcessing
{
    public class TopBottomWeightFilter : IFilter, INeedsCalibrationFilter
    {
        private MilaBex.FileFormats.FMTank.ConfigDetails _calibrationPeaks;
        private TopBottomSetting TBSettings;
        private string _inputName;

        public TopBottomWeightFilter(string filteredDataSet)
        {
            _inputName = filteredDataSet;
        }

        /// <summary>
        /// SetCalibrationPeaks must run first, because _calibrationPeaks is read for every batch.
        /// More than four batches would index beyond column 255 of dataArray.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[,] dataArray = new double[previousData[_inputName].GetLength(0), 256];
            for (int x = 0; x < dataArray.GetLength(0); x++)
            {
                for (int i = 0; i < 64; i++)
                {
                    for (int z = 0; z < batches; z++)
                    {
                        if(_calibrationPeaks.PeaksList[z][0] <= previousData[_inputName][x, i +z * 64])
                        {
                            dataArray[x, z * 64 + i] = previousData[_inputName][x, i + z * 64];
                        }
                    }
                }
            }
            // All three keys refer to the same filtered array, and Add throws if any of them already
            // exists.
            previousData.Add("TOP", dataArray);
            previousData.Add("TOPBOTTOM", dataArray);
            previousData.Add("BOTTOM", dataArray);
        }

        public void GenerateStructure()
        {

        }

        #region IFilter Members


        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        #endregion

        #region INeedsCalibrationFilter Members

        public void SetCalibrationPeaks(FileFormats.FMTank.ConfigDetails peaks, TopBottomSetting TB)
        {
            _calibrationPeaks = peaks;
            TBSettings = TB;
        }

        #endregion
    }
}
