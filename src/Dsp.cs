using System;

namespace Agilent.SA.RathCore
{
    /// <summary>
    /// Routines on raw arrays. Each touches only the range it is given, so callers may run them
    /// in parallel on disjoint chunks.
    /// </summary>
    public static class Dsp
    {
        public static void Inplace_Decibels(float[] data, int start, int count, float offset_dB)
        {
            for (int i = start; i < start + count; i++)
                data[i] = (float)(10 * Math.Log10(data[i])) + offset_dB;
        }

        /// <summary>
        /// The count floats of interleaved complex data become count / 2 powers, packed from start.
        /// </summary>
        public static void Inplace_MagnitudeSquared(float[] data, int start, int count)
        {
            for (int k = 0; k < count / 2; k++)
            {
                float re = data[start + 2 * k];
                float im = data[start + 2 * k + 1];
                data[start + k] = re * re + im * im;
            }
        }

        /// <summary>
        /// As Inplace_MagnitudeSquared, then the two halves of the powers are swapped; count / 2
        /// must be even.
        /// </summary>
        public static void Inplace_MagnitudeSquared_SwapHalves(float[] data, int start, int count)
        {
            Inplace_MagnitudeSquared(data, start, count);
            int half = count / 4;
            for (int i = start; i < start + half; i++)
            {
                float temp = data[i];
                data[i] = data[i + half];
                data[i + half] = temp;
            }
        }

        /// <summary>
        /// Multiplies both floats of complex points rowStart to rowStop (inclusive) by the window
        /// interpolated from the table: phase = row * inc is a 32-bit fixed-point position, its top
        /// 10 bits index the table and the low 22 bits scale the delta of that entry.
        /// </summary>
        public static void Inplace_LinearlyInterpolatedWindow(float[] table, float[] delta, uint tableOffset, uint deltaOffset,
                                                              uint rowStart, uint rowStop, float[] data, int start, uint inc)
        {
            for (uint r = rowStart; r <= rowStop; r++)
            {
                uint phase = r * inc;
                uint idx = phase >> 22;
                float w = table[tableOffset + idx] + delta[deltaOffset + idx] * (phase & 0x3FFFFF);
                data[start + 2 * r] *= w;
                data[start + 2 * r + 1] *= w;
            }
        }
    }
}
