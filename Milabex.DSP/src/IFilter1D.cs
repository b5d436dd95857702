namespace Milabex.DSP
{
    /// <summary>
    /// Interface 1D filter base
    /// </summary>
    public interface IFilter1D<T> where T : struct
    {
        /// <summary>
        /// Apply filter to source buffer, retuning a new buffer
        /// </summary>
        /// <param name="sourceBuffer"></param>
        /// <returns></returns>
        SignalBuffer1D<T> Apply(SignalBuffer1D<T> sourceBuffer);

        /// <summary>
        /// Apply filter to source buffers, updating the buffer directly
        /// </summary>
        /// <param name="sourceBuffer"></param>
        void ApplyInPlace(SignalBuffer1D<T> sourceBuffer);
    }

    /// <summary>
    /// Interface 2D filter
    /// </summary>
    public interface IFilter2D<T> where T : struct
    {
        /// <summary>
        /// apply filter to source
        /// </summary>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        SignalBuffer2D<T> Apply(SignalBuffer2D<T> sourceData);

        /// <summary>
        /// Apply filter to source and save result in sourceData (in place) 
        /// </summary>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        void ApplyInPlace(SignalBuffer2D<T> sourceData);
    }
}
