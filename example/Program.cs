/*
 * Builds a complex tone of exactly 5 cycles, stored as interleaved real and imaginary floats, then
 * applies the Kaiser window, magnitude squared with halves swapped, and decibel steps to it
 * through a RathDspVector over that array. It then prints statistics of the first points floats of
 * the array.
 */
using System;
using System.Linq;
using Agilent.Common.MemoryManager;
using Agilent.SA.BackusDsp;

namespace Agilent.SA.RathMath.Example
{
    /// <summary>
    /// Runs a complex tone through the calls a spectrum display makes: window, power with halves
    /// swapped, then dB. Arguments: point count (default 8192) and Kaiser shape factor (default 2.5).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            int points = args.Length > 0 ? int.Parse(args[0]) : 8192;
            double shape = args.Length > 1 ? double.Parse(args[1]) : 2.5;

            // Two floats per complex point, real first, so 8192 points need 16384 floats.
            float[] data = new float[2 * points];
            for (int k = 0; k < points; k++)
            {
                // The phase rises by 2π·5/points per point, so the tone ends exactly on its fifth
                // cycle and wraps without a jump.
                double phase = 2 * Math.PI * 5 * k / points;
                data[2 * k] = (float)Math.Cos(phase);
                data[2 * k + 1] = (float)Math.Sin(phase);
            }

            var vec = new RathDspVector(data, true);
            vec.SetArraySegments(new ArraySegmentEx<float>(new float[1024], 0, 1024),
                                 new ArraySegmentEx<float>(new float[1024], 0, 1024));
            vec.Inplace_WindowKaiser(shape, WindowCorrType.Density);
            vec.Inplace_MagnitudeSquared(true);
            vec.Inplace_Decibels(10.0);

            // Only the first points floats are read.
            var dB = data.Take(points).ToArray();
            Console.WriteLine($"points: {vec.Points}, complex: {vec.IsComplex}");
            Console.WriteLine($"first: {dB[0]:F3} dB, middle: {dB[points / 2]:F3} dB, last: {dB[points - 1]:F3} dB");
            Console.WriteLine($"min: {dB.Min():F3} dB, max: {dB.Max():F3} dB");
        }
    }
}
