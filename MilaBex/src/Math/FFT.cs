/*
 * Radix-2 recursive Fourier transform that works in place on an array of System.Numerics.Complex.
 * The inverse is built from the forward transform by conjugation and scaling.
 */
using System;
using System.Threading.Tasks;

namespace MilaBex.Maths
{
    /// <summary>
    /// Alterd class that allows for the implimentation of different
    /// FFT algorithms in order to improve performance.
    /// </summary>
    public class FFT
    {
        #region FFT1

        public void FFT1(ref System.Numerics.Complex[] data)
        {
            int n = data.Length;

            // A length of 0 or 1 is its own transform. The halving assumes a power-of-two length;
            // for odd n the last element is neither read nor overwritten.
            if (n <= 1)
            {
                return;
            }

            int m = n >> 1;

            var even = new System.Numerics.Complex[m];
            var odd = new System.Numerics.Complex[m];

            int a = 0;
            for (int i = 0; i < even.Length; i++)
            {
                even[i] = data[a++]; // fill all even terms of N size 
                odd[i] = data[a++]; // fill odd terms of N size
            }

            if (m > 1)
            {
                // Halves of 64 or more are transformed on two tasks. Each task works on its own
                // array, and both are awaited before the combine step reads them.
                if (m < 64)
                {
                    FFT1(ref even);
                    FFT1(ref odd);
                }
                else
                {
                    var parallelFFT = new Task(() => { FFT1(ref odd); });
                    var parallelFFT1 = new Task(() => { FFT1(ref even); });

                    parallelFFT.Start();
                    parallelFFT1.Start();
                    parallelFFT.Wait();
                    parallelFFT1.Wait();
                }
            }
            //Combine
            var misq = (-System.Numerics.Complex.ImaginaryOne*System.Math.PI/m);
            // misq is -iπ/m, so Exp(i*misq) is the twiddle e^(-2πi·i/n). Example: for n=4 and m=2
            // the twiddles are 1 and -i, data[0] is even[0]+odd[0] and data[2] is even[0]-odd[0].
            for (int i = 0; i < even.Length; i++)
            {
                System.Numerics.Complex o = odd[i]*System.Numerics.Complex.Exp(i*misq);
                data[i] = (even[i] + o);
                data[(i + m)] = (even[i] - o);
            }
        }

        #endregion

        #region Inverse FFT1

        public void IFFT1(ref System.Numerics.Complex[] data)
        {
            // Conjugating before and after a forward transform and dividing by n gives the
            // inverse, so FFT1 followed by IFFT1 returns the original values.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = System.Numerics.Complex.Conjugate(data[i]);
            }

            FFT1(ref data);

            System.Numerics.Complex scalingFactor = 1.0/data.Length;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = scalingFactor*System.Numerics.Complex.Conjugate(data[i]);
            }
        }

        #endregion
    }
}
