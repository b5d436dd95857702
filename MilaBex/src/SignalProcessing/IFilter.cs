using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MilaBex.FileFormats.FMTank;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// A step of the filter chain: reads named arrays of the shared store and adds its own result.
    /// </summary>
    public interface IFilter
    {
        void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches);
        void GenerateStructure();
        void GenerateStructure(int sourceLength, int sourceWidth);
    }

    /// <summary>
    /// The graphics card path of a filter: works on textures keyed by name.
    /// </summary>
    public interface IGpuFilter
    {
        void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu);
    }

    public interface INeedsCalibrationFilter
    {
        void SetCalibrationPeaks(ConfigDetails peaks, TopBottomSetting settings);
    }

    public interface INeedsThickness
    {
        void SetThickness(decimal thickness);
    }

    public interface IMinimumDataLength
    {
        int GetMinimumDataLength();
    }

    public interface INeedsChannelsToDisable
    {
        void SetChannelsToDisable(int channels);
    }

    /// <summary>
    /// An outside FIR engine that a FIRFilter can hand its work to.
    /// </summary>
    public interface IComputeFIR
    {
    }

    public delegate void DataIssue();
}
