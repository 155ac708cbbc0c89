/*
 * Holds a range of a float array, from Offset onward, as real points or as interleaved complex
 * pairs, and changes it in place. Every operation touches only the first Floats floats after
 * Offset, so data outside the view is left alone. Inplace_MagnitudeSquared turns complex data into
 * real powers and clears IsComplex, which changes how the later operations read the same floats.
 * Inplace_WindowKaiser first works out the window weights and their sums, then scales the data.
 */
using System;
using Agilent.Common.MemoryManager;
using Agilent.SA.RathCore;

namespace Agilent.SA.BackusDsp
{
    /// <summary>
    /// Points points held in Data from index Offset: one float a point when real, interleaved
    /// re, im when complex.
    /// </summary>
    public class DspVector
    {
        public DspVector()
        {
        }
        /// <summary>
        /// When complex, each point takes two floats, so a 6-float array gives 3 points; Offset
        /// stays 0.
        /// </summary>
        public DspVector(float[] data, bool isComplex = false) :
            this(data, isComplex, isComplex ? data.Length / 2 : data.Length)
        {
        }
        public DspVector(float[] data, bool isComplex, int points, double delta = 1.0)
        {
            Data = data;
            IsComplex = isComplex;
            Points = points;
            Delta = delta;
        }

        public DspVector(ArraySegmentEx<float> data, bool isComplex = false) :
            this(data, isComplex, isComplex ? data.Count / 2 : data.Count)
        {
        }
        /// <summary>
        /// The chained constructor leaves Offset at 0, so it is set here to the segment's start
        /// within the shared array.
        /// </summary>
        public DspVector(ArraySegmentEx<float> data, bool isComplex, int points, double delta = 1.0) :
            this(data.InnerArray(), isComplex, points, delta)
        {
            Offset = data.InnerLowerBound;
        }

        public float[] Data { get; private set; }
        public int Offset { get; private set; }
        public int Points { get; private set; }
        public bool IsComplex { get; set; }
        /// <summary>
        /// Spacing between points.
        /// </summary>
        public double Delta { get; private set; }

        int Floats
        {
            get { return IsComplex ? 2 * Points : Points; }
        }

        /// <summary>
        /// Points comes from the current IsComplex, so set IsComplex before calling this; Delta is
        /// kept.
        /// </summary>
        public void SetData(ArraySegmentEx<float> data)
        {
            Data = data.InnerArray();
            Offset = data.InnerLowerBound;
            Points = IsComplex ? data.Count / 2 : data.Count;
        }

        public void Inplace_Scale(double scale)
        {
            for (int i = Offset; i < Offset + Floats; i++)
                Data[i] = (float)(Data[i] * scale);
        }

        public void Inplace_Offset(double offset)
        {
            for (int i = Offset; i < Offset + Floats; i++)
                Data[i] = (float)(Data[i] + offset);
        }

        /// <summary>
        /// A zero value gives negative infinity and a negative value gives NaN.
        /// </summary>
        public void Inplace_Decibels(double scale)
        {
            for (int i = Offset; i < Offset + Floats; i++)
                Data[i] = (float)(scale * Math.Log10(Data[i]));
        }

        public void Inplace_MagnitudeSquared()
        {
            if (IsComplex)
            {
                // The powers are packed into the first Points floats after Offset, and the floats
                // after them are not cleared; Points now counts real values.
                Dsp.Inplace_MagnitudeSquared(Data, Offset, 2 * Points);
                IsComplex = false;
                return;
            }
            for (int i = Offset; i < Offset + Points; i++)
                Data[i] *= Data[i];
        }

        /// <summary>
        /// The FFT shift: new[k] = old[(k + ceil(Points / 2)) % Points]; complex points move as pairs.
        /// </summary>
        public void Inplace_SwapHalves()
        {
            int n = Floats;
            // Complex data with 5 points shifts by 3 points, which is 6 floats; real data with 4
            // points shifts by 2.
            int shift = (Points + 1) / 2 * (IsComplex ? 2 : 1);
            // The shift reads from a copy, because writing in place would overwrite values that
            // later indices still need.
            float[] old = new float[n];
            Array.Copy(Data, Offset, old, 0, n);
            for (int i = 0; i < n; i++)
                Data[Offset + i] = old[(i + shift) % n];
        }

        /// <summary>
        /// Multiplies each point by the periodic Kaiser window I0(a * sqrt(1 - (2n / Points - 1)^2)) / I0(a),
        /// times the factor that scale_type picks.
        /// </summary>
        public void Inplace_WindowKaiser(double a, WindowCorrType scale_type)
        {
            int P = Points;
            double[] w = new double[P];
            double sum = 0, sumSquares = 0;
            for (int n = 0; n < P; n++)
            {
                // x runs from -1 at n = 0 up to 1 - 2 / P and never reaches +1, which keeps the
                // window periodic; with P = 1000, n = 500 gives x = 0 and a weight of 1.
                double x = 2.0 * n / P - 1;
                w[n] = BesselI0(a * Math.Sqrt(1 - x * x)) / BesselI0(a);
                sum += w[n];
                sumSquares += w[n] * w[n];
            }
            // Amplitude uses P / sum, so the mean weight becomes 1; Density uses sqrt(P /
            // sumSquares), so the mean square becomes 1; None leaves the weights as they are.
            double factor = 1.0;
            if (scale_type == WindowCorrType.Amplitude)
                factor = P / sum;
            else if (scale_type == WindowCorrType.Density)
                factor = Math.Sqrt(P / sumSquares);

            int step = IsComplex ? 2 : 1;
            // For complex data, i / 2 gives both floats of a point the same weight.
            for (int i = 0; i < Floats; i++)
                Data[Offset + i] = (float)(Data[Offset + i] * w[i / step] * factor);
        }

        /// <summary>
        /// Zeroth-order modified Bessel function of the first kind: the sum of ((x/2)^k / k!)^2.
        /// </summary>
        static double BesselI0(double x)
        {
            // Each term is the previous one times (x / 2k)^2; the loop stops once a term is below
            // 1e-16 of the sum, so x = 0 returns 1 after one step.
            double term = 1, sum = 1;
            for (int k = 1; term > 1e-16 * sum; k++)
            {
                term *= (x / (2 * k)) * (x / (2 * k));
                sum += term;
            }
            return sum;
        }
    }
}
