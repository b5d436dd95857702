/*
 * Adds a fixed Offset to every byte sample and saturates at 255; Apply writes into a new buffer of
 * equal length, while ApplyInPlace overwrites the source.
 */
namespace Milabex.DSP.Filters
{
    public class SimpleFilter : IFilter1D<byte>
    {
        public byte Offset { get; set; }

        public SignalBuffer1D<byte> Apply(SignalBuffer1D<byte> sourceBuffer)
        {
            SignalBuffer1D<byte> target = new SignalBuffer1D<byte>(sourceBuffer.Length);
            ApplyInternal(sourceBuffer, target);
            return target;
        }

        public void ApplyInPlace(SignalBuffer1D<byte> sourceBuffer)
        {
            ApplyInternal(sourceBuffer, sourceBuffer);
        }

        /// <summary>
        /// Each index is read before it is written, so passing one buffer as both source and target
        /// matches Apply. The sum is computed as an int, so 250 + 10 = 260 is capped to 255 and
        /// does not wrap to 4.
        /// </summary>
        void ApplyInternal(SignalBuffer1D<byte> sourceBuffer, SignalBuffer1D<byte> targetBuffer)
        {
            for (int i = 0; i < targetBuffer.Length; i++)
            {
                byte value = sourceBuffer[i];
                targetBuffer[i] = (byte)System.Math.Min(value + Offset, byte.MaxValue);
            }
        }
    }
}
