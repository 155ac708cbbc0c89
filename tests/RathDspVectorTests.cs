/*
 * Runs xUnit checks of RathDspVector's in-place operations, comparing their results with
 * closed-form values and with exact windows, on plain arrays and on offset ArraySegmentEx views.
 */
using System;
using System.Linq;
using Agilent.Common.MemoryManager;
using Agilent.SA.BackusDsp;
using Agilent.SA.RathMath;
using Xunit;

public class RathDspVectorTests
{
    static float[] Ones(int n)
    {
        return Enumerable.Repeat(1f, n).ToArray();
    }

    [Fact]
    public void Decibels()
    {
        // 8300 points after a guard value: a parallel chunk, a tail and a segment offset.
        float[] data = Enumerable.Range(0, 8302).Select(i => 1f + i % 7).ToArray();
        var vec = new RathDspVector(new ArraySegmentEx<float>(data, 1, 8300));
        // The expected result is 10 * log10(2 * x) - 3, so data[1] = 2 becomes 10 * log10(4) - 3,
        // about 3.02.
        vec.Inplace_Decibels(10.0, 2.0, -3.0);
        Assert.Equal(1f, data[0]);
        Assert.Equal(1f + 8301 % 7, data[8301]);
        for (int i = 1; i <= 8300; i++)
            Assert.InRange(data[i] - (10 * Math.Log10(2.0 * (1 + i % 7)) - 3.0), -1e-3, 1e-3);

        var other = new RathDspVector(new float[] { 5f, 50f });
        // 5 becomes 20 * log10(10) + 1 = 21, and 50 becomes 20 * log10(100) + 1 = 41.
        other.Inplace_Decibels(20.0, 2.0, 1.0);
        Assert.Equal(21f, other.Data[0], 4);
        Assert.Equal(41f, other.Data[1], 4);
    }

    [Fact]
    public void MagnitudeSquared()
    {
        var complex = new RathDspVector(new float[] { 3f, 4f, 1f, 2f }, true);
        complex.Inplace_MagnitudeSquared();
        Assert.False(complex.IsComplex);
        Assert.Equal(2, complex.Points);
        // (3, 4) gives 25 and (1, 2) gives 5; only the first two floats are checked, since the
        // floats after them are not asserted.
        Assert.Equal(new[] { 25f, 5f }, complex.Data.Take(2));

        var real = new RathDspVector(new float[] { -2f, 3f });
        real.Inplace_MagnitudeSquared();
        Assert.Equal(new[] { 4f, 9f }, real.Data);
    }

    [Theory]
    [InlineData(4, new[] { 5f, 10f, 1f, 2f })]
    [InlineData(5, new[] { 10f, 17f, 1f, 2f, 5f })]
    public void MagnitudeSquaredSwapHalves(int points, float[] expected)
    {
        // Point k is (k, 1), so its power is k * k + 1.
        float[] data = Enumerable.Range(0, 2 * points).Select(i => i % 2 == 0 ? i / 2f : 1f).ToArray();
        var vec = new RathDspVector(data, true);
        // Four points give powers 1, 2, 5, 10, which swap to 5, 10, 1, 2; five points give 1, 2,
        // 5, 10, 17, which rotate by three to 10, 17, 1, 2, 5.
        vec.Inplace_MagnitudeSquared(true);
        Assert.False(vec.IsComplex);
        Assert.Equal(expected, data.Take(points));
    }

    static float[] Interpolated(int bufferSize, params WindowCorrType[] types)
    {
        float[] data = Ones(2 * 8192);
        var vec = new RathDspVector(data, true);
        // The first buffer starts at index 3 of a larger array, so the windowing path is exercised
        // on a segment with a nonzero offset.
        vec.SetArraySegments(new ArraySegmentEx<float>(new float[bufferSize + 3], 3, bufferSize),
                             new ArraySegmentEx<float>(new float[bufferSize], 0, bufferSize));
        foreach (var type in types)
        {
            // Windowing works in place, so the data is refilled before each call and the result
            // reflects only the last type.
            Array.Fill(data, 1f);
            vec.Inplace_WindowKaiser(2.5, type);
        }
        return data;
    }

    [Fact]
    public void WindowKaiser()
    {
        var exact = new RathDspVector(Ones(2 * 8192), true);
        exact.Inplace_WindowKaiser(2.5, WindowCorrType.Density);
        foreach (float[] table in new[]
        {
            Interpolated(1024, WindowCorrType.Density),
            Interpolated(1024, WindowCorrType.Amplitude, WindowCorrType.Density),
            Interpolated(2048, WindowCorrType.Density),
        })
        {
            // Table-based results must agree with the exact Density window within 1e-4 for both
            // buffer sizes and after an earlier Amplitude call.
            for (int i = 0; i < table.Length; i++)
                Assert.InRange(table[i] - exact.Data[i], -1e-4, 1e-4);
        }

        var none = new RathDspVector(Ones(1000));
        none.Inplace_WindowKaiser(2.5, WindowCorrType.None);
        // Point 0 sits at x = -1, where the numerator is I0(0) = 1; point 500 sits at x = 0, where
        // the weight is 1.
        Assert.Equal(1 / 3.2898391440501231, none.Data[0], 6);
        Assert.Equal(1f, none.Data[500], 6);
        var amplitude = new RathDspVector(Ones(1000));
        amplitude.Inplace_WindowKaiser(2.5, WindowCorrType.Amplitude);
        // Amplitude correction makes the mean 1; Density correction below makes the mean square 1.
        Assert.Equal(1.0, amplitude.Data.Average(), 5);
        var density = new RathDspVector(Ones(1000));
        density.Inplace_WindowKaiser(2.5, WindowCorrType.Density);
        Assert.Equal(1.0, density.Data.Average(x => x * x), 5);
    }
}
