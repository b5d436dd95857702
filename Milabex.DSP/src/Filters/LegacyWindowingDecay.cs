/*
 * A byte-signal filter whose Apply and ApplyInPlace both throw NotSupportedException, so every
 * call through IFilter1D fails.
 */
using System;

namespace Milabex.DSP.Filters
{
    public class LegacyWindowingDecay : IFilter1D<byte>
    {
        public SignalBuffer1D<byte> Apply(SignalBuffer1D<byte> sourceBuffer)
        {
            throw new NotSupportedException();
        }

        public void ApplyInPlace(SignalBuffer1D<byte> sourceBuffer)
        {
            throw new NotSupportedException();
        }
    }
}
