using System;
using System.Threading.Tasks;
using Agilent.Common.MemoryManager;
using Agilent.SA.RathCore;
using Agilent.SA.BackusDsp;

namespace Agilent.SA.RathMath
{
    public class RathDspVector : DspVector
    {
        const int InterpSize = 1024;
        const int SubChunk = 8192;

        public RathDspVector():
            base()
        {
            CommonInit();
        }
        public RathDspVector(float[] data, bool isComplex = false) :
            base(data, isComplex)
        {
            CommonInit();
        }
        public RathDspVector(float[] data, bool isComplex, int points, double delta = 1.0) :
            base(data, isComplex, points, delta)
        {
            CommonInit();
        }

        public RathDspVector(ArraySegmentEx<float> data, bool isComplex = false) :
            base(data, isComplex)
        {
            CommonInit();
        }
        public RathDspVector(ArraySegmentEx<float> data, bool isComplex, int points, double delta = 1.0) :
            base(data, isComplex, points, delta)
        {
            CommonInit();
        }

        
        public void CommonInit()
        {
            m_kaiserVec = new DspVector { IsComplex = false };
        }

        // Array buffers are re-used each time the Kaiser shape changes (within Inplace_WindowKaiser)
        ArraySegmentEx<float> m_kaiser;
        ArraySegmentEx<float> m_deltaArray;
        DspVector m_kaiserVec;
        double m_lastAlpha = 999.999;
        WindowCorrType m_lastScaleType;
        /// <summary>
        /// The buffers must hold at least InterpSize floats each. Replacing them invalidates the
        /// cached table, so the shape is reset.
        /// </summary>
        public void SetArraySegments(ArraySegmentEx<float> buf1, ArraySegmentEx<float> buf2)
        {
            m_kaiser     = buf1;
            m_deltaArray = buf2;
            m_lastAlpha  = 999.999;
        }

        public void Inplace_Decibels(double scale)
        {
            Inplace_Decibels(scale, 1.0, 0.0);
        }
        /// <summary>
        /// Specialized version of Inplace_Decibels.  Allows computing of Log10 and scale_factor at the same time.
        /// </summary>
        /// <param name="logScale">Typically 10 or 20</param>
        /// <param name="linearScale">Multiplier before taking Log10</param>
        /// <param name="logOffset">Offset added after multiplying with logScale</param>
        public void Inplace_Decibels(double logScale, double linearScale=1.0, double logOffset=0.0)
        {
            // Only a log scale of 10 takes the fused parallel path; any other scale falls back to
            // separate scale, dB and offset steps.
            if (logScale != 10.0)
            {
                if (linearScale != 1.0)
                    Inplace_Scale(linearScale);
                base.Inplace_Decibels(logScale);
                if (logOffset != 0.0)
                    Inplace_Offset(logOffset);
                return;
            }
            // With a log scale of 10, the linear scale becomes an additive dB term, so scaling and
            // offset fold into one value applied during the log.
            float offset_dB = (float)(10 * Math.Log10(linearScale) + logOffset + 0.0002575000107754022);

            // Break into chunks processed in parallel:
            int N = this.Points;
            float[] data = this.Data;
            // Full SubChunk blocks run in parallel and touch disjoint ranges; the tail after
            // integer division is handled below.
            int numSubChunks = N / SubChunk;
            Parallel.For(0, numSubChunks, i =>
            {
                RathCore.Dsp.Inplace_Decibels(data, i * SubChunk + Offset, SubChunk, offset_dB);
            });
            // due to integer division, extra chunk may remain:
            int remainder = N - numSubChunks * SubChunk;
            if (remainder > 0)
            {
                RathCore.Dsp.Inplace_Decibels(data, numSubChunks * SubChunk + Offset, remainder, offset_dB);
            }
        }

        public void Inplace_MagnitudeSquared()
        {
            if (!IsComplex)
            {
                base.Inplace_MagnitudeSquared();
            }
            else
            {
                // Complex data holds two floats per point, so the routine walks 2 * Points values.
                RathCore.Dsp.Inplace_MagnitudeSquared(Data, Offset, Points * 2);
                // Each interleaved pair is now one real power value, so the vector is marked
                // real.
                IsComplex = false;
            }
        }

        public void Inplace_MagnitudeSquared(bool swapHalves)
        {
            if (!swapHalves || !IsComplex)
            {
                Inplace_MagnitudeSquared();
                return;
            }
            // Odd point counts cannot use the combined swap-and-square routine, so they swap first
            // and then square separately.
            if ((Points % 2) != 0)
            {
                Inplace_SwapHalves();
                base.Inplace_MagnitudeSquared();
                return;
            }

            RathCore.Dsp.Inplace_MagnitudeSquared_SwapHalves(Data, Offset, Points * 2);
            IsComplex = false;
        }

        /// <summary>
        /// In-place scales the DSP vector with the default density correction factors and Kaiser window shape.
        /// <param name="a">Shape factor of the kaiser window.</param>
        /// <param name="scale_type">Scaling of window.</param>
        /// </summary>
        public void Inplace_WindowKaiser(double a, WindowCorrType scale_type)
        {
            // Short, real or unbuffered vectors use the exact base window; the interpolated table
            // only runs on complex vectors of at least 4096 points with buffers supplied.
            if (Points < 4096 || !IsComplex || m_kaiser == null)
            {
                base.Inplace_WindowKaiser(a, scale_type);
                return;
            }

            int kaiserOffset = m_kaiser.InnerLowerBound;
            int deltaOffset = m_deltaArray.InnerLowerBound;

            // The table is rebuilt only when the shape factor or the correction type changes; the 999.999
            // sentinel set elsewhere forces a rebuild after construction or after new buffers are supplied.
            if (m_lastAlpha != a || m_lastScaleType != scale_type)
            {
                // Compute Kaiser array
                float[] kaiserArr = m_kaiser.InnerArray();
                // The table is filled with ones so that windowing it leaves the Kaiser shape
                // itself, sampled at InterpSize points.
                for (int i = kaiserOffset; i < kaiserOffset + InterpSize; i++)
                    kaiserArr[i] = 1f;
                m_kaiserVec.SetData(new ArraySegmentEx<float>(kaiserArr, kaiserOffset, InterpSize));
                m_kaiserVec.Inplace_WindowKaiser(a, scale_type);

                // Compute m_deltaArray
                for (int i = 0; i < InterpSize; i++)
                {
                    float start = m_kaiser[i];
                    // The modulo makes the last entry interpolate back toward the first, so the
                    // table wraps around as one full period.
                    float stop = m_kaiser[(i + 1) % InterpSize];
                    // Each table step spans 2^32 / InterpSize = 2^22 phase units, so this gives
                    // the change per phase unit used when interpolating between entries.
                    m_deltaArray[i] = (stop - start) / 4194304.0f; // 2^32 divided by InterpSize
                }
                m_lastAlpha = a;
                m_lastScaleType = scale_type;
            }

            uint N = (uint)Points;
            float[] data = Data;
            // Phase is fixed-point over 2^32 for the whole vector, so inc is the step per point;
            // for N = 8192, inc = 524288.
            uint inc = (uint)(4294967296.0 / N);


            // Break into chunks processed in parallel:
            uint numChunks = N / SubChunk;
            Parallel.For(0, numChunks, i =>
            {
                uint rowStart = (uint)i * SubChunk;
                // rowStop is inclusive, so each chunk covers exactly SubChunk rows.
                uint rowStop = rowStart + SubChunk - 1;
                RathCore.Dsp.Inplace_LinearlyInterpolatedWindow(m_kaiser.InnerArray(), m_deltaArray.InnerArray(), (uint)kaiserOffset, (uint)deltaOffset,
                                                       rowStart, rowStop, data, Offset, inc);
            });

            // due to integer division, extra chunk may remain:
            uint remainingRows = N - (numChunks * SubChunk);
            if (remainingRows > 0)
            {
                uint rowStart = numChunks * SubChunk;
                uint rowStop = N - 1;
                RathCore.Dsp.Inplace_LinearlyInterpolatedWindow(m_kaiser.InnerArray(), m_deltaArray.InnerArray(), (uint)kaiserOffset, (uint)deltaOffset,
                                                       rowStart, rowStop, data, Offset, inc);
            }
        }
    }
}
