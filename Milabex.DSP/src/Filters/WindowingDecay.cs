/*
 * A byte-signal filter with decay settings whose public Apply and ApplyInPlace throw
 * NotSupportedException; the private overload holds the decay step that uses those settings.
 */
using System;

namespace Milabex.DSP.Filters
{
    public class WindowingDecay : IFilter1D<byte>
    {
        public float DecayRate { get; set; }

        public int JumpWindowSize { get; set; }

        public int StartOfBuffer { get; set; }

        public int ThresholdForDecay { get; set; }

        public int SetRectifier { get; set; }

        public int ResolutionDisplay { get; set; }

        public SignalBuffer1D<byte> Apply(SignalBuffer1D<byte> sourceBuffer)
        {
            throw new NotSupportedException();
        }

        public void ApplyInPlace(SignalBuffer1D<byte> sourceBuffer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only indices above StartOfBuffer, below ResolutionDisplay and below targetBuffer.Length
        /// - JumpWindowSize are visited. Target samples are only ever raised, so the caller's
        /// target contents pass through wherever no decay applies.
        /// </summary>
        void Apply(SignalBuffer1D<byte> sourceBuffer, SignalBuffer1D<byte> targetBuffer)
        {
            byte jumpValue = 0;
            SignalBuffer1D<byte> tempBuffer = sourceBuffer.Clone();


            for (int i = 0; i < ResolutionDisplay; i++)
            {
                if (i > StartOfBuffer && i < targetBuffer.Length - JumpWindowSize)
                {
                    int tempResult = sourceBuffer[i];
                    int tempResultJump = sourceBuffer[i + JumpWindowSize];
                    // A decay applies when the sample JumpWindowSize ahead has fallen by at least
                    // ThresholdForDecay.
                    if (tempResult - tempResultJump >= ThresholdForDecay)
                    {
                        // The value is tempResult * (1 - e^(-DecayRate/100)), truncated to a byte:
                        // DecayRate 50 and sample 200 give 200 - 121.3 = 78.7, stored as 78.
                        jumpValue = (byte)((float)tempResult - (float)tempResult * Math.Exp(-(DecayRate / 100)));
                        if (jumpValue != 0)
                        {
                            // The later sample is replaced only if the decayed value is above it,
                            // so a drop is filled up to the decay curve.
                            if (jumpValue > sourceBuffer[i + JumpWindowSize])
                            {
                                targetBuffer[i + JumpWindowSize] = jumpValue;
                            }
                        }
                    }
                    else
                    {
                        jumpValue = (byte)tempResultJump;
                    }
                }
            }
        }
    }
}
