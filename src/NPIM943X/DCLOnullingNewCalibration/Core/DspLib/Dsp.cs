/*
 * Static numeric routines for signal work: FIR and IIR responses sampled on the unit circle,
 * standard roll-off shapes, cosine-sum windows, real and complex radix-2 FFTs, a weighted
 * extremal-exchange fit for FIR coefficients, least-squares polynomial fitting, LU solving and
 * polynomial root finding. The routines share no state; each works on arrays the caller supplies,
 * often overwriting them in place. The real FFT's packed layout (DC value in slot 0, Nyquist value
 * in slot 1, then real/imaginary pairs) is produced or consumed by Spectrum, both FftReal wrappers
 * and the last step of Remez. Some chains need a fixed order: Remez2 seeds extremal indices before
 * Remez, Ludcmp must factor before Lubksb solves with its pivot list, and ZrootsHqr runs balanc
 * before hqr on a 1-based companion matrix. Singular pivots and exhausted iteration limits raise
 * DspLibraryException.
 */
using System;
using System.Diagnostics;

namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib
{
    /// <summary>
    /// Every routine here is static and there are no fields; the matrices of balanc and hqr, the
    /// roots arrays filled by ZrootsHqr and Zroots, and Remez's peak list index from 1 and leave
    /// slot 0 alone, while the FFTs, LU routines and PolyFit index from 0.
    /// </summary>
    public class Dsp
    {
        /// <summary>
        /// Greatest common divisor by repeated remainders. Example a = 12, b = 18: the pair is
        /// ordered to (18, 12), remainders run 6 then 0, and 6 is returned. The smaller argument
        /// must be nonzero, otherwise the first Math.DivRem divides by zero and throws
        /// DivideByZeroException.
        /// </summary>
        public static long Gcd(long a, long b)
        {
            // Putting the larger value first lets the first division already reduce the pair; with
            // the smaller value first the loop would only spend one pass swapping them.
            long longa = (a > b) ? a : b;
            long shortb = (a > b) ? b : a;
            long rem;

            /* Euclidean algorithm until the remainder is 0. This is guaranteed */
            /* to eventually happen since the remainder is smaller every time */
            /* we go through the loop. */
            do
            {
                // Only the remainder is kept; the quotient DivRem returns is discarded.
                Math.DivRem(longa, shortb, out rem);
                longa = shortb;
                shortb = rem;
            } while (rem != 0);

            // When the remainder reaches 0 the pair has shifted once more, so longa holds the last
            // nonzero remainder, which is the divisor.
            return longa;
        }

        /// <summary>
        /// Frequency response evaluation of FIR filter.
        /// </summary>
        /// <param name="n">Number of points.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency.</param>
        /// <param name="h">Polynomial representing the FIR filter.</param>
        /// <returns></returns>
        public static Complex[] FirResp(int n, double fmin, double fmax, Poly h)
        {
            // Samples h at n points e^(j2πf) on the unit circle, f stepping evenly from fmin to
            // fmax, so frequencies are in cycles per sample with 0.5 at half the sampling rate.
            // Each slot receives whatever h.Eval returns at its point.
            Complex[] resp = new Complex[n];

            // qq starts at the unit-circle point for fmin.
            double fstep = 2.0 * Math.PI * fmin;
            Complex qq = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            // q rotates by one frequency step. Example n = 3, fmin = 0, fmax = 0.5: the step angle
            // is π/2, so the points are 1, j and -1, i.e. f = 0, 0.25 and 0.5. With n = 1 the step
            // is not finite, but it is applied only after the single sample, so that sample is
            // still taken at fmin.
            fstep = 2.0 * Math.PI * (fmax - fmin) / (n - 1);
            Complex q = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            for (int k = 0; k < n; k++)
            {
                resp[k] = h.Eval(qq);
                // Rotating by complex multiplication avoids a Cos/Sin call per point; rounding in
                // qq accumulates over the n steps.
                qq *= q;
            }
            return resp;
        }

        /// <summary>
        /// Frequency response evaluation of FIR filter.
        /// </summary>
        /// <param name="n">Number of points.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency</param>
        /// <param name="taps">FIR coefficients.</param>
        /// <returns></returns>
        public static double[] FirRespMag(int n, double fmin, double fmax, double[] taps)
        {
            // The taps array becomes h's Coef, so taps[i] is the coefficient in position i when
            // h.Eval is called; the Poly overload does the sampling.
            Poly h = new Poly(0);

            h.Coef = taps;
            return FirRespMag(n, fmin, fmax, h);
        }

        /// <summary>
        /// Frequency response evaluation of FIR filter.
        /// </summary>
        /// <param name="n">Number of points.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency.</param>
        /// <param name="h">Polynomial representing the FIR filter.</param>
        /// <returns></returns>
        public static double[] FirRespMag(int n, double fmin, double fmax, Poly h)
        {
            // Same unit-circle sweep as FirResp, but each complex value is reduced by Mag(), so
            // phase is dropped.
            double[] resp = new double[n];

            double fstep = 2.0 * Math.PI * fmin;
            Complex qq = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            fstep = 2.0 * Math.PI * (fmax - fmin) / (n - 1);
            Complex q = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            for (int k = 0; k < n; k++)
            {
                resp[k] = h.Eval(qq).Mag();

                qq *= q;
            }
            return resp;
        }

        /// <summary>
        /// Generate standard filter responses for given bandwidth and alpha.
        /// </summary>
        /// <param name="filt"></param>
        /// <param name="bw"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static double[] FilterStdResponse(FilterTypes filt, double bw, double alpha, int nfreq)
        {
            // The same five numbers appear as avec for Window style 2; only the Nyquist branch
            // reads this table, entries 1 to 4.
            double[] root = new double[] { 1.0, 1.45875529058, 0.543087184, 0.08816718498, 0.00390252806 };

            // Bins are integer indices k; the array starts at zeros, so a filt value outside the
            // three handled cases returns all zeros.
            double[] filtresp = new double[nfreq];

            switch (filt)
            {
                case FilterTypes.RaisedCosine:
                    for (int k = 0; k < nfreq; k++)
                    {
                        // temp places bin k in the roll-off: -1 at k = bw(1 - alpha), 0 at k = bw,
                        // +1 at k = bw(1 + alpha). Example bw = 10, alpha = 0.5: bins up to 5 get
                        // 1, bins from 15 up get 0, and bin 10 gets 0.5 in the transition.
                        double temp = (k / bw - 1.0) / alpha;
                        filtresp[k] = (temp < -1.0) ? 1.0 : (temp > 1.0) ? 0.0 : 0.5 * (1.0 - Math.Sin(Math.PI / 2 * temp));
                    }
                    break;
                case FilterTypes.RootCosine:
                    for (int k = 0; k < nfreq; k++)
                    {
                        double temp = (k / bw - 1.0) / alpha;
                        // The square root of the raised-cosine value, so two of these in cascade
                        // multiply back to it; at k = bw this gives about 0.7071.
                        filtresp[k] = (temp < -1.0) ? 1.0 : (temp > 1.0) ? 0.0 : Math.Sqrt(0.5 * (1.0 - Math.Sin(Math.PI / 2 * temp)));
                    }
                    break;
                case FilterTypes.Nyquist:
                    for (int k = 0; k < nfreq; k++)
                    {
                        double temp = (k / bw - 1.0) / alpha;
                        // Outside the transition the shape is flat, as in the other two branches.
                        if (temp < -1)
                        {
                            filtresp[k] = 1;
                        }
                        else if (temp > 1)
                        {
                            filtresp[k] = 0;
                        }
                        else
                        {
                            // Inside, the value is (1 - temp) minus a four-term sine series,
                            // halved. Every sine term is zero at temp = -1, 0 and 1, so the result
                            // meets 1, 0.5 and 0 there and joins the flat parts without a jump.
                            double term = 1.0 - temp;
                            for (int i = 1; i < 5; i++)
                                term -= root[i] * Math.Sin(i * Math.PI * temp) / (i * Math.PI);
                            filtresp[k] = term / 2;
                        }
                    }
                    break;
            }

            return filtresp;
        }

        /// <summary>
        /// Frequency response evaluation of FIR filter with results
        /// returned in a pre-allocated array.
        /// </summary>
        /// <param name="resp">Array into which the evaluated response is placed.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency</param>
        /// <param name="taps">FIR coefficients.</param>
        public static void FirRespMag(double[] resp, double fmin, double fmax, double[] taps)
        {
            // Wraps taps as h's Coef, as the array-returning overload does, and fills the caller's
            // array.
            Poly h = new Poly(0);

            h.Coef = taps;
            FirRespMag(resp, fmin, fmax, h);
        }

        /// <summary>
        /// Frequency response evaluation of FIR filter with results
        /// returned in a pre-allocated array.
        /// </summary>
        /// <param name="resp">Array into which the evaluated response is placed.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency</param>
        /// <param name="h">Polynomial representing the FIR filter.</param>
        public static void FirRespMag(double[] resp, double fmin, double fmax, Poly h)
        {
            double fstep;
            Complex q;
            Complex qq;
            // The point count comes from resp.Length, so the caller sets the resolution by the
            // size of the array it passes.
            long n = resp.Length;

            fstep = 2.0 * Math.PI * fmin;
            qq = new Complex(Math.Cos(fstep), Math.Sin(fstep));
            // (fmax - fmin) is spread over resp.Length - 1 intervals, so the last slot lands on
            // fmax.
            fstep = 2.0 * Math.PI * (fmax - fmin) / (n - 1);
            q = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            for (int k = 0; k < n; k++)
            {
                resp[k] = h.Eval(qq).Mag();

                qq *= q;
            }
        }

        /// <summary>
        /// Frequency response evaluation of IIR filter with results
        /// returned in a pre-allocated array.
        /// </summary>
        /// <param name="resp">Array into which the evaluated response is placed.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency</param>
        /// <param name="num">Polynomial representing the numerator of the IIR filter.</param>
        /// <param name="den">Polynomial representing the denominator of the IIR filter.</param>
        public static void IirRespMag(double[] resp, double fmin, double fmax, Poly num, Poly den)
        {
            double fstep;
            Complex q;
            Complex qq;
            // Numerator and denominator are sampled at the same unit-circle point, which the
            // shared rotation recurrence keeps in step.
            long n = resp.Length;

            fstep = 2.0 * Math.PI * fmin;
            qq = new Complex(Math.Cos(fstep), Math.Sin(fstep));
            fstep = 2.0 * Math.PI * (fmax - fmin) / (n - 1);
            q = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            for (int k = 0; k < n; k++)
            {
                // The magnitude of a quotient equals the quotient of magnitudes, so phase is never
                // formed. A denominator value of zero gives infinity, or NaN if the numerator is
                // zero too.
                resp[k] = num.Eval(qq).Mag() / den.Eval(qq).Mag();

                qq *= q;
            }
        }


        /// <summary>
        /// Frequency response evaluation of FIR filter with results
        /// returned in a pre-allocated array.
        /// </summary>
        /// <param name="resp">Array into which the evaluated response is placed.</param>
        /// <param name="fmin">Minimum frequency.</param>
        /// <param name="fmax">Maximum frequency.</param>
        /// <param name="h">Polynomial representing the FIR filter.</param>
        public static void FirResp(Complex[] resp, double fmin, double fmax, Poly h)
        {
            // Fills the caller's Complex array with the same sweep as the array-returning FirResp;
            // its length sets the number of points.
            long n = resp.Length;

            double fstep = 2.0 * Math.PI * fmin;
            Complex qq = new Complex(Math.Cos(fstep), Math.Sin(fstep));
            fstep = 2.0 * Math.PI * (fmax - fmin) / (n - 1);
            Complex q = new Complex(Math.Cos(fstep), Math.Sin(fstep));

            for (int k = 0; k < n; k++)
            {
                resp[k] = h.Eval(qq);
                qq *= q;
            }
        }

        /// <summary>
        /// Spectrum of real data with the given window applied.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] Spectrum(double[] data, double[] window)
        {
            // N must be a power of two of at least 4 for FftReal, and window needs at least N
            // entries. The windowed copy d is transformed in place, leaving data untouched.
            int N = data.Length;

            double[] d = new double[N];
            for (int k = 0; k < N; k++)
                d[k] = data[k] * window[k];
            // After the forward transform d is in packed form. For N = 8: d = [X0.re, X4.re,
            // X1.re, X1.im, X2.re, X2.im, X3.re, X3.im], where X4 is the Nyquist bin.
            FftReal(d, N, 1);

            double[] sp = new double[N / 2 + 1];
            // Power in decibels, 10·log10(|X|²); an exactly zero bin gives negative infinity.
            sp[0] = 10 * Math.Log10(d[0] * d[0]);
            // The Nyquist bin's real value sits in d[1], not at the end.
            sp[N / 2] = 10 * Math.Log10(d[1] * d[1]);
            // k walks output bins 1..N/2-1 while i walks the packed pairs from d[2].
            for (int k = 1, i = 2; k < N / 2; k++)
            {
                double re = d[i++];
                double im = d[i++];
                sp[k] = 10 * Math.Log10(re * re + im * im);
            }
            return sp;
        }

        /// <summary>
        /// Spectrum of real data with the given window applied that includes running average.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="window"></param>
        /// <param name="accum"></param>
        /// <param name="wgt"></param>
        /// <returns></returns>
        public static double[] Spectrum(double[] data, double[] window, ref double[] accum, double wgt)
        {
            int N = data.Length;

            double[] d = new double[N];
            for (int k = 0; k < N; k++)
                d[k] = data[k] * window[k];
            FftReal(d, N, 1);

            double[] sp = new double[N / 2 + 1];

            // A weight of exactly 1 starts a fresh average: accum is replaced by a new zeroed
            // array, so the first call must pass 1. Any other weight updates the caller's accum,
            // which must already hold N/2 + 1 values.
            if (wgt == 1.0)
                accum = new double[N / 2 + 1];

            // Exponential averaging on linear power: accum moves the fraction wgt toward the new
            // value. Example accum 4, new power 8, wgt 0.25: 4 + (8 - 4)·0.25 = 5. With wgt = 1
            // this reduces to the new power.
            accum[0] += (d[0] * d[0] - accum[0]) * wgt;
            // The decibel value is taken after averaging, so the average is of power, not of
            // decibels.
            sp[0] = 10 * Math.Log10(accum[0]);
            accum[N / 2] += (d[1] * d[1] - accum[N / 2]) * wgt;
            sp[N / 2] = 10 * Math.Log10(accum[N / 2]);
            for (int k = 1, i = 2; k < N / 2; k++)
            {
                double re = d[i++];
                double im = d[i++];
                accum[k] += (re * re + im * im - accum[k]) * wgt;
                sp[k] = 10 * Math.Log10(accum[k]);
            }
            return sp;
        }

        /// <summary>
        /// FFT of real data.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Complex[] FftReal(double[] data)
        {
            int N = data.Length;

            double[] d = new double[N];

            // The copy keeps the caller's data intact because FftReal transforms in place.
            Array.Copy(data, d, N);

            // Forward and unscaled: X0 comes out as the plain sum of the samples.
            FftReal(d, N, 1);

            Complex[] X = new Complex[N / 2 + 1];

            // The imaginary parts of bins 0 and N/2 stay at their default zero, which is what a
            // real input gives there.
            X[0].re = d[0];     /* S(0) */
            X[N / 2].re = d[1]; /* S(Nyquist) */

            for (int k = 1, i = 2; k < N / 2; k++)
            {
                X[k].re = d[i++]; /* S(k) = Re + jIm */
                X[k].im = d[i++];
            }

            return X;
        }

        /// <summary>
        /// IFFT of real data.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] FftReal(Complex[] data)
        {
            // Inverse of the packed layout: N = 2·(bins - 1), e.g. 5 bins make N = 8. Only the
            // real parts of the first and last bins are read. The result is not normalised:
            // passing the forward output back yields the samples times N/2.
            int N = 2 * (data.Length - 1);

            double[] d = new double[N];

            d[0] = data[0].re;
            d[1] = data[N / 2].re;
            for (int k = 1, i = 2; k < N / 2; k++)
            {
                d[i++] = data[k].re;     /* S(k) = Re + jIm */
                d[i++] = data[k].im;
            }

            FftReal(d, N, -1);

            return d;
        }

        /// <summary>
        /// Direct NR code for FFT.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="n"></param>
        /// <param name="isign"></param>
        public static void FftReal(double[] data, int n, int isign)
        {
            int i, i1, i2, i3, i4, np1;
            double c1 = 0.5;    /* Shifted to account for C's 0 offset. */
            double c2, h1r, h1i, h2r, h2i;
            double wr, wi, wpr, wpi, wtemp;
            // theta is -2π/n, the angle step between bins of the n-point real transform; the
            // inverse flips its sign.
            double theta = -Math.PI / (n >> 1);

            // Forward: the n reals are transformed as n/2 complex values (even samples as real
            // parts, odd as imaginary), then the loop below separates and recombines them. The
            // inverse runs the same steps in reverse order, recombining first and calling fft
            // last.
            if (isign == 1)
            {
                c2 = -0.5;
                fft(data, n >> 1, +1);   /* n>>1 == n/2 */
            }
            else
            {
                c2 = +0.5;           /* Otherwise set up for an inverse transform. */
                theta = -theta;
            }
            wtemp = Math.Sin(0.5 * theta);
            wpr = -2.0 * wtemp * wtemp;
            wpi = Math.Sin(theta);
            wr = 1.0 + wpr;
            wi = wpi;
            np1 = n + 1;
            // Each pass handles bin i-1 together with its mirror n/2-(i-1); bin 0 and the
            // self-mirrored bin n/4 are finished after the loop.
            for (i = 2; i <= (n >> 2); i++)
            {  /* Case i == 0 done separately below. */
                // Index pairing for n = 16, i = 2: i1 = 2 and i2 = 3 hold bin 1, while i3 = 14 and
                // i4 = 15 hold bin 7.
                i4 = 1 + (i3 = np1 - (i2 = 1 + (i1 = i + i - 2)));
                h1r = c1 * (data[i1] + data[i3]);      /* The two separate transforms are */
                h1i = c1 * (data[i2] - data[i4]);      /* separated out of data. */
                h2r = -c2 * (data[i2] + data[i4]);
                h2i = c2 * (data[i1] - data[i3]);
                data[i1] = h1r + wr * h2r - wi * h2i;  /* Recombine to form the true transform */
                data[i2] = h1i + wr * h2i + wi * h2r;                                       /* of the original real data. */
                data[i3] = h1r - wr * h2r + wi * h2i;
                data[i4] = -h1i + wr * h2i + wi * h2r;
                // w is rotated by theta through the same increment recurrence as in fft, with wpr
                // = cos θ - 1 and wpi = sin θ.
                wr = (wtemp = wr) * wpr - wi * wpi + wr;    /* The recurrence. */
                wi = wi * wpr + wtemp * wpi + wi;
            }

            // Bins 0 and n/2 are both purely real, so their sum and difference share slots 0 and 1
            // of the packed form.
            data[0] = (h1r = data[0]) + data[1];    /* Squeeze the first and last data */
            data[1] = h1r - data[1];                    /* together to get them all within */
            // Bin n/4 is its own mirror, so the loop never reaches it; negating its imaginary part
            // completes its recombination.
            data[(n >> 1) + 1] *= -1; // Negative of the imaginary part of the last        
            // For the inverse, halving slots 0 and 1 undoes the sum and difference above before
            // the complex inverse transform.
            if (isign != 1)
            {                                             /* element.  In inverse transform, */
                data[0] *= c1;                                    /* gotta undo the starting trick. */
                data[1] *= c1;                                    /* This is the last element. */
                fft(data, n >> 1, -1);                          /* Otherwise, operation proceeds differently. */
            }
        }

        /// <summary>
        /// Fast Fourier Transform (NR code). 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="nn"></param>
        /// <param name="isign"></param>
        public static void fft(double[] data, int nn, int isign)
        {
            // In-place radix-2 transform of nn complex values stored as interleaved real/imaginary
            // doubles; nn must be a power of two. Loop indices are 1-based and shifted by -1 on
            // access. isign = +1 uses the kernel e^(-j...), -1 the inverse kernel, and neither
            // scales by 1/nn.
            int mmax, m, j, istep, i;
            double wtemp, wr, wpr, wpi, wi, theta;
            double tempr, tempi;

            int N = nn << 1;

            j = 1;
            // j is the 1-based position of the bit-reversed partner of element i; each pair swaps
            // once, when j > i.
            for (i = 1; i < N; i += 2)
            {    /* This is the bit-reversal section of the routine. */
                if (j > i)
                {
                    double temp = data[j - 1]; // Exchange the two complex numbers.
                    data[j - 1] = data[i - 1];
                    data[i - 1] = temp;
                    temp = data[j];
                    data[j] = data[i];
                    data[i] = temp;
                }
                // Adds one in bit-reversed order: clears the set top bits of j from the top down,
                // then sets the next one.
                m = N >> 1;
                while (m >= 2 && j > m)
                {
                    j -= m;
                    m >>= 1;
                }
                j += m;
            }
            /* Here begins the Danielson-Lanczos section of the routine. */
            /* Outer loop executed log nn times. */
            for (mmax = 2; N > mmax; mmax = istep)
            {
                /* Initialize for the trig. recurrence. */
                istep = mmax << 1;
                // mmax is the size in doubles of the groups being merged; the first stage, mmax =
                // 2, uses θ = -π·isign.
                theta = -(isign * (2 * Math.PI / mmax));
                // wpr = -2·sin²(θ/2) equals cos θ - 1 but keeps precision for small θ, where cos θ
                // - 1 would cancel.
                wtemp = Math.Sin(0.5 * theta);
                wpr = -2.0 * wtemp * wtemp;
                wpi = Math.Sin(theta);
                wr = 1.0;
                wi = 0.0;

                /* Here are the two nested inner loops. */
                for (m = 1; m < mmax; m += 2)
                {
                    /* This is the Danielson-Lanczos formula. */
                    for (i = m; i <= N; i += istep)
                    {
                        // Butterfly: the twiddled second value is subtracted into slot j and added
                        // into slot i; slot i is updated last because both results need its old
                        // value.
                        j = i + mmax;
                        tempr = wr * data[j - 1] - wi * data[j];
                        tempi = wr * data[j] + wi * data[j - 1];
                        data[j - 1] = data[i - 1] - tempr;
                        data[j] = data[i] - tempi;
                        data[i - 1] += tempr;
                        data[i] += tempi;
                    }
                    /* Trigonometric recurrence. */
                    wr = (wtemp = wr) * wpr - wi * wpi + wr;
                    wi = wi * wpr + wtemp * wpi + wi;
                }
            }
        }

        /// <summary>
        /// FFT code using complex arithmetic.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="isign"></param>
        /// <returns></returns>
        public static Complex[] fft(Complex[] x, int isign)
        {
            // Returns a transformed copy; x itself is not changed. Its length must be a power of
            // two.
            int n = x.Length;

            Complex[] y = new Complex[n];

            Array.Copy(x, y, n);

            fft(y, n, isign);

            return y;
        }

        /// <summary>
        /// FFT code using complex arithmetic.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <param name="isign"></param>
        public static void fft(Complex[] x, int n, int isign)
        {
            int i, j;
            Complex temp, w, wp;
            int m, istep;
            // Complex version with 0-based indices; j tracks the bit-reversed partner of j1. For n
            // = 8, j runs 0, 4, 2, 6, 1, 5, 3, 7, so only the pairs (1, 4) and (3, 6) swap.
            int j1 = j = 0;

            // This is the bit-reversal section of the routine.
            for (j1 = 0; j1 < n; j1++)
            {
                if (j > j1)
                {
                    // Exchange the two complex numbers
                    temp = x[j];
                    x[j] = x[j1];
                    x[j1] = temp;
                }
                // Carry from the top: while j has bit m set, clear it and move to the next lower
                // bit.
                m = n >> 1;
                while (j >= m && (m >= 1))
                {
                    j -= m;
                    m >>= 1;
                }
                j += m;
            }

            // Here begins the Danielson-Lanczos section of the routine.
            // Outer loop executed log(n) times.
            for (i = 1; n > i; i = istep)
            {
                // Initialize for the trig. recurrence.
                istep = i << 1;
                double theta;
                // i is the half-size of the blocks being merged, so the angle step per stage is
                // π/i.
                theta = -isign * (Math.PI / i);
                double wtemp = Math.Sin(0.5 * theta);
                wp.re = -2.0 * wtemp * wtemp;
                wp.im = Math.Sin(theta);
                // w restarts at 1 each stage, built from the double through the implicit
                // conversion.
                w = 1.0;
                // Here are the two nested inner loops.
                for (m = 0; m < i; m++)
                {
                    // This is the Danielson-Lanczos formula.
                    for (j1 = m; j1 < n; j1 += istep)
                    {
                        j = j1 + i;
                        // temp must be formed before either slot changes, since both outputs use
                        // the old x[j1].
                        temp = w * x[j];
                        x[j] = x[j1] - temp;
                        x[j1] += temp;
                    }
                    // Trigonometric recurrence.
                    w += w * wp;
                }
            }
        }

        /// <summary>
        /// Fills a[1..n], n = a.Length - 1, from a[0] and the values f[1..n] scaled by t; f[0] is
        /// not read. Each a[k] starts at ±a[0] (plus for odd k), is multiplied for every k1 by a
        /// factor built from z = t·f[k1], and divided by 1 - k²/k1² for every k1 other than k.
        /// Example n = 1, a[0] = 1, f[1] = 2, t = 1: a[1] = 1·(1 + 1/4) = 1.25.
        /// </summary>
        public static void WinCoef(double[] a, Complex[] f, double t)
        {
            int n = a.Length - 1;
            int k;
            double ar;
            double ai;
            double astuff;

            for (k = 1; k <= n; k++)
            {
                a[k] = ((k & 1) != 0) ? a[0] : -a[0];

                for (int k1 = 1; k1 <= n; k1++)
                {

                    ar = f[k1].re * t;   /* Real part of frequency response. */
                    ai = f[k1].im * t;   /* Imaginary part of frequency response. */

                    // With both parts nonzero the factor equals (1 + k²/z²)·(1 + k²/conj(z)²):
                    // expanding gives 1 + 2k²(ar² - ai²)/|z|⁴ + k⁴/|z|⁴, which is what num =
                    // k²/|z|² builds.
                    if (ar != 0.0 && ai != 0.0)
                    {
                        double den;
                        double num = k * k / (den = ar * ar + ai * ai);
                        astuff = 1.0 + num * (num + 2.0 * (ar * ar - ai * ai) / den);
                        a[k] *= astuff;
                    }
                    else if (ar != 0.0)
                    {
                        // Purely real z: the factor is 1 + k²/z².
                        a[k] *= 1.0 + k * k / (ar * ar);
                    }
                    else if (ai != 0.0)
                    {
                        // Purely imaginary z = j·ai: z² = -ai², so 1 + k²/z² becomes 1 - k²/ai². A
                        // z of zero adds no factor.
                        a[k] *= 1.0 - k * k / (ai * ai);
                    }

                    if (k != k1)
                    {
                        // Skipping k1 = k avoids the zero denominator 1 - k²/k².
                        a[k] /= 1.0 - (double)(k * k) / (double)(k1 * k1);
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates len response values at f running from fmin·t to fmax·t in len - 1 equal steps.
        /// a holds n coefficients and each sample is sin(πf)/(πf) times Σ (-1)^l·a[l]/(1 - (l/f)²).
        /// Example a = [1, 1], f = 0.5: the sum is 1 + 1/3 = 1.333, times sin(π/2)/(π/2) = 0.6366,
        /// gives 0.849.
        /// </summary>
        public static void WinResp(double[] a, double[] h, double fmin, double fmax, double t)
        {
            int n = a.Length;
            int len = h.Length;
            int k;
            double f;
            double sum;
            int l;
            double dl;

            double step = (fmax - fmin) * t / (len - 1);
            for (k = 0, f = fmin * t; k < len; k++, f += step)
            {

                // l and dl are the whole part of |f|, used to detect integer frequencies; negative
                // f is handled through its absolute value.
                l = (int)(dl = Math.Floor(Math.Abs(f)));

                if (f == 0.0)
                {
                    // At f = 0 the sinc factor is 1 and every term but l = 0 vanishes, leaving
                    // a[0].
                    sum = a[0];
                }
                else if (dl == Math.Abs(f) && l < n)
                {
                    // At an integer |f| = l below n the general formula is 0/0: term l has 1 -
                    // (l/f)² = 0 while sin(πf) = 0. Its limit is a[l]/2 and the other terms vanish
                    // with the sinc factor.
                    sum = a[l] / 2.0;
                }
                else
                {

                    // General case: dl is reused as the ratio l/f, and sign alternates +, -, +
                    // with l.
                    l = 0;
                    sum = 0.0;
                    int sign = 1;

                    for (; l < n; l++, sign = -sign)
                    {
                        dl = l / f;
                        sum += a[l] * sign / (1.0 - dl * dl);
                    }
                    sum *= Math.Sin(Math.PI * f) / (Math.PI * f);
                }

                h[k] = sum;
            }
        }


        /// <summary>
        /// Generate window coeffeicients.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="n"></param>
        /// <param name="style"></param>
        /// <param name="norm"></param>
        /// <param name="k"></param>
        public static void Window(double[] w, long n, int style, int norm, double k)
        {
            // Defaults: the window spans the whole array (width n) and is centred at n/2.
            Window(w, n, style, norm, k, n, n / 2.0);
        }

        public static double[] Window(long n, int style, int norm, double k)
        {
            // Allocates the n-sample array and fills it through the full overload.
            double[] w = new double[n];
            Window(w, n, style, norm, k, n, n / 2.0);

            return w;
        }

        /// <summary>
        /// Generate window.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="n"></param>
        /// <param name="style"></param>
        /// <param name="norm"></param>
        /// <param name="k"></param>
        /// <param name="width"></param>
        /// <param name="center"></param>
        public static void Window(double[] w, long n, int style, int norm, double k, double width, double center)
        {
            double del;
            long i, j;
            double sum, sum2 = 0.0, sumsq = 0.0;
            double own, step;
            int deg;
            // avec holds cosine-series coefficients and deg is how many are used: each sample is Σ
            // avec[j]·cos(j·own) for j below deg.
            double[] avec = new double[10];

            // Styles other than 1 to 5 fall to the single constant term, so every sample is equal
            // before scaling.
            switch (style)
            {
                case 1: /* Hanning */
                    deg = 2;
                    avec[0] = 1.0;
                    avec[1] = 1.0;
                    break;

                case 2:
                    deg = 5;
                    avec[0] = 1.0;
                    avec[1] = 1.45875529058;
                    avec[2] = 0.543087184;
                    avec[3] = 0.08816718498;
                    avec[4] = 0.00390252806;
                    break;

                case 3: /* Hamming */
                    deg = 5;
                    avec[0] = 1.0;
                    avec[1] = 1.941109216;
                    avec[2] = 1.308381824;
                    avec[3] = 0.40400112;
                    avec[4] = 0.035108828;
                    break;

                case 4:
                    deg = 5;
                    avec[0] = 1.0;
                    avec[1] = 1.47199525045;
                    avec[2] = 0.56372950527;
                    avec[3] = 0.09639776382;
                    avec[4] = 0.004663509;
                    break;

                case 5: /* Blackman-Harris */
                    deg = 6;
                    avec[0] = 1.0;
                    avec[1] = 1.942567491;
                    avec[2] = 1.354105649;
                    avec[3] = 0.461199255;
                    avec[4] = 0.049824141;
                    avec[5] = 0.000163044;
                    break;

                default: /* Rectangular */
                    deg = 1;
                    avec[0] = 1.0;
                    break;
            }

            // own is the phase of the current sample; one width of samples covers 2π.
            step = 2.0 * Math.PI / width;
            // For the default placement own starts at exactly -π, so the first sample passes the
            // inclusive lower bound of the span test below instead of depending on how step·center
            // rounds; otherwise the span is centred on sample index center.
            if (width == n && center == width / 2.0)
                own = -Math.PI;
            else
                own = -step * center;

            // Example Hanning, n = 4, default placement: own = -π, -π/2, 0, π/2 gives samples 0,
            // 1, 2, 1.
            for (i = 0; i < n; i++, own += step)
            {

                // Only phases in [-π, π) are inside the window; samples outside, when width or
                // center place the span partly off the array, are zero.
                if (own < Math.PI && own >= -Math.PI)
                {

                    sum = 0.0;
                    for (j = 0; j < deg; j++)
                        sum += avec[j] * Math.Cos(j * own);

                    w[i] = sum;
                    // sum2 and sumsq add up only the inside samples; those outside are zero and
                    // would add nothing.
                    sum2 += sum;
                    sumsq += sum * sum;
                }
                else
                { /* extend window to width */
                    w[i] = 0.0;
                }
            }

            // norm = 0 scales the samples to sum to k, otherwise to root-sum-square k. Continuing
            // the example with k = 1 and norm = 0: del = 1/4, giving 0, 0.25, 0.5, 0.25.
            del = (norm == 0) ? k / sum2 : k / Math.Sqrt(sumsq);

            for (i = 0; i < n; i++)
                w[i] *= del;
        }

        /// <summary>
        /// The Parks-McClellan algorithm (NR).
        /// </summary>
        /// <param name="h">gain function or specification of filter</param>
        /// <param name="w">the weight function or how closely approximation will approach the ideal.</param>
        /// <param name="nfreq">the number of frequencies </param>
        /// <param name="a">the filter's coefficients.</param>
        /// <param name="nmax">the maximum number of coefficients</param>
        /// <param name="peak">the extremums of the frequencies</param>
        /// <param name="p">the peak error in the approximation</param>
        /// <param name="f">the response of the approximation at over the set of frequencies</param>
        static void Remez(double[] h, double[] w, int nfreq, double[] a, int nmax, int[] peak, ref double p, double[] f)
        {
            // Exchange iteration on a grid of nfreq + 1 points, grid index r standing for angle
            // πr/nfreq, so h, w and f need nfreq + 1 entries. peak[1..nmax+2] holds the current
            // extremal grid indices and is updated in place; p returns the largest error magnitude
            // of the last pass, and a[0..nmax] the coefficients from an inverse real FFT of length
            // 2·nfreq, which must be a power of two.
            double b, c, d, e, k, m, n, q;
            int r, t, u, v, x, y;
            int cnt = 0;
            // ar, at and @as are 1-based per extremal: cosine position, interpolation weight and
            // target value. av and aw collect the index and magnitude of each error peak found in
            // a scan; v keeps their capacity.
            double[] ar = new double[nmax + 3];
            double[] @as = new double[nmax + 2];
            double[] at = new double[nmax + 3];
            double[] au = new double[2 * nfreq];
            int[] av = new int[v = 2 * (nmax + 2) + 1];
            double[] aw = new double[v + 1];

            // At most 100 passes; setting x to 1000 ends the loop early, on convergence or a full
            // peak list.
            for (x = 0; x < 100; x++)
            {
                for (r = 1; r <= nmax + 2; r++)
                {
                    // Maps each extremal to x = cos(angle), the variable in which the response is
                    // a polynomial.
                    ar[r] = Math.Cos(Math.PI * peak[r] / nfreq);
                }

                for (u = 1; u <= nmax + 2; u++)
                {
                    r = 1;
                    at[u] = 1.0;
                    for (; r <= nmax + 2; r++)
                    {
                        if (r != u)
                        {
                            // at[u] = 1/Π(ar[u] - ar[r]) over r ≠ u. Two extremals on the same
                            // grid index make a difference zero and the weight infinite.
                            at[u] /= (ar[u] - ar[r]);
                        }
                    }
                }

                u = 1;
                k = m = 0.0;
                d = 1.0;
                for (; u <= nmax + 2; u++, d *= -1)
                {
                    k += at[u] * h[peak[u]];
                    m += at[u] * d / w[peak[u]];
                }
                // b is the levelled deviation δ: with alternating sign d, the ratio of Σ at·h to Σ
                // at·d/w makes the weighted error equal ±δ at every extremal in turn.
                b = k / m;

                u = 1;
                d = 1.0;
                for (; u <= nmax + 1; u++, d *= -1)
                {
                    // Values the approximation must take at the first nmax + 1 extremals; those
                    // points alone fix it, and the last extremal then agrees through the choice of
                    // b.
                    @as[u] = h[peak[u]] - d * b / w[peak[u]];
                }

                r = 0;
                for (; r <= nfreq; r++)
                {
                    // e is the cosine position of grid point r, which runs to nfreq inclusive.
                    e = Math.Cos(Math.PI * r / nfreq);

                    u = 1;
                    k = m = 0.0;
                    for (; u <= nmax + 1; u++)
                    {
                        // A grid point on an extremal takes that node's value directly, avoiding
                        // the zero e - ar[u].
                        if (r == peak[u])
                        {
                            k = @as[u];
                            m = 1.0;
                            break;
                        }
                        // Multiplying by ar[u] - ar[nmax + 2] turns the weight for nmax + 2 nodes
                        // into the weight for the first nmax + 1, removing the left-out node's
                        // factor; f is then the barycentric ratio Σ c·as / Σ c.
                        m += c = at[u] * (ar[u] - ar[nmax + 2]) / (e - ar[u]);
                        k += c * @as[u];
                    }
                    f[r] = k / m;
                }

                // Starts the peak scan at grid point 0: q is the weighted error, d its sign (zero
                // counts as positive), n its magnitude and y its index.
                q = w[0] * (h[0] - f[0]);
                d = (q < 0) ? -1 : 1;
                n = d * q;

                u = y = 0;
                r = 1;
                for (; r <= nfreq; r++)
                {
                    q = w[r] * (h[r] - f[r]);

                    /* Is current deviation larger and has same sign ? */
                    /* If so, update peak pointers. */
                    if (d * q > n)
                    {
                        // Same sign and larger: the current peak moves to r.
                        y = r;
                        n = d * q;
                    }
                    else
                        /* Is current deviation of opposite sign? */
                        /* If so, it is time to store this peak. */
                        if (d * q < 0)
                    {
                        // Sign change: the finished peak (y, n) is stored and a new one starts at
                        // r with the opposite sign. A full av array ends the whole iteration
                        // through x.
                        if (u >= av.Length)
                        {
                            x = 1000; /* Just to be safe... */
                            break;
                        }
                        av[u] = y;
                        aw[u] = n;
                        d *= -1;    /* Flip sign of search */
                        y = r;      /* Sync peak pointers */
                        n = d * q;
                        // Once u passes v the scan stops by pushing r past nfreq.
                        if (++u > v)
                        {
                            r = nfreq + 1;
                        }
                    }

                    // The last grid point closes the open peak so it is stored too.
                    if (r == nfreq)
                    { /* End of the line */
                        av[u] = y;
                        aw[u++] = n;
                    }
                }

                /* If we have too many peaks, remove the smallest ones. */
                while (u > (nmax + 2))
                {
                    // More than nmax + 2 peaks: the smallest magnitude is removed and the rest
                    // shifted down; on ties the later one goes, because of <=. Example aw = [3, 1,
                    // 2, 1] drops index 3.
                    n = aw[0];
                    r = y = 0;
                    for (; r < u; r++)
                    {
                        if (aw[r] <= n)
                        {
                            n = aw[r];
                            y = r;
                        }
                    }

                    r = y;
                    t = y + 1;
                    for (; t < u; r++, t++)
                    {
                        aw[r] = aw[t];
                        av[r] = av[t];
                    }
                    u--; /* One less peak on the list */
                }

                /* This part is critical since we need to come up with a measure */
                /* of goodness and signal error. */
                t = 0;
                // cnt stays 1 only if every kept peak index equals the one already in peak; then
                // the set has stopped moving and x = 1000 ends the loop. p becomes the largest
                // kept magnitude.
                cnt = 1;
                r = 1;
                p = 0.0;
                for (; t < u; t++, r++)
                {
                    if (aw[t] > p)
                        p = aw[t];
                    if (peak[r] != av[t])
                    {
                        cnt = 0;
                        peak[r] = av[t];
                    }
                }
                if (cnt == 1)
                    x = 1000;
            }

            // Lays f out in packed real-FFT form: f[r] as the real part of bin r with zero
            // imaginary parts, and slot 1 overwritten with f[nfreq], the Nyquist value.
            r = u = 0;
            for (; r < nfreq; r++)
            {
                au[u++] = f[r];
                au[u++] = 0.0;
            }
            au[1] = f[nfreq];

            // The inverse real transform returns values scaled by nfreq, half its length, hence
            // the division below.
            FftReal(au, 2 * nfreq, -1);

            for (r = 0; r <= nmax; r++)
            {
                // Only the first nmax + 1 outputs become coefficients.
                a[r] = au[r] / nfreq;
            }
        }

        /// <summary>
        /// Seeds peak with nmax + 2 grid indices spread evenly over the points whose weight is
        /// nonzero, then runs Remez. Example: 10 nonzero-weight points, nmax = 4: d = 2 and
        /// thresholds 0.5, 2.5, 4.5 and so on pick the 1st, 2nd, 4th, 6th, 8th and 10th such
        /// points.
        /// </summary>
        public static void Remez2(double[] h, double[] w, int nfreq, double[] a, int nmax, ref double p, double[] f)
        {
            int i, j, k;
            double c, d;
            // peak is 1-based with slots 1..nmax+2, as Remez expects.
            int[] peak = new int[nmax + 3];

            i = j = 0;
            // Only indices below nfreq are counted and can be chosen.
            for (; i < nfreq; i++)
            {
                if (w[i] != 0)
                    j++;
            }

            c = j;
            // d is the spacing, in nonzero-weight points, between successive seeds.
            d = (double)j / (nmax + 1);

            i = j = 0;
            k = 1;
            c = 0.5;

            for (; i < nfreq; i++)
            {
                if (w[i] != 0)
                {
                    j++;
                    // j counts nonzero-weight points so far; a point is taken once j reaches the
                    // floor of the running threshold c, and no more than nmax + 2 are taken.
                    if (k <= nmax + 2 && j >= (long)Math.Floor(c))
                    {
                        peak[k++] = i;
                        c += d;
                    }
                }
            }

            Remez(h, w, nfreq, a, nmax, peak, ref p, f);
        }

        /// <summary>
        /// Solves the n×n Toeplitz system R·x = y where row i, column j (1-based) of R is r[n - 1 +
        /// i - j], so r holds 2n - 1 values with the diagonal at r[n - 1]. The solution grows one
        /// unknown per pass, kept consistent by the 1-based helper vectors g and h; a zero pivot at
        /// any stage throws DspLibraryException.
        /// </summary>
        static void toeplz(double[] r, double[] x, double[] y, int n)
        {
            double sd, sgd, sgn, sxn, shn, sfn;

            if (r[n - 1] == 0)
            {
                throw new DspLibraryException("DSP Library: toeplz: (1) Singular Principal Minor");
            }

            double[] g = new double[n + 1];
            double[] h = new double[n + 1];
            // The 1×1 system: x[0] = y[0] / diagonal, which is the whole answer when n = 1.
            x[0] = y[0] / r[n - 1];
            if (n == 1)
                return;
            // g and h start from the two off-diagonal neighbours divided by the diagonal, one for
            // each side.
            g[1] = r[n - 1 - 1] / r[n - 1];
            h[1] = r[n - 1 + 1] / r[n - 1];

            // Pass m extends the solution from m to m + 1 unknowns (mp = m + 1).
            for (int m = 1; m <= n; m++)
            {
                int mp = m + 1;
                sxn = -y[mp - 1];
                sd = -r[n - 1];
                int j = 1;
                while (j <= m)
                {
                    sxn += r[n - 1 + mp - j] * x[j - 1];
                    sd += r[n - 1 + mp - j] * g[m - j + 1];
                    j++;
                }

                if (sd == 0)
                {
                    throw new DspLibraryException("DSP Library: toeplz: (2) Singular Principal Minor");
                }

                // The new last unknown comes from the residual of equation mp, then the earlier
                // unknowns are corrected along g.
                x[mp - 1] = sxn / sd;
                for (j = 1; j <= m; j++)
                {
                    x[j - 1] -= x[mp - 1] * g[m - j + 1];
                }

                // All n unknowns are found; this is the normal exit.
                if (mp == n)
                    return;

                sgn = -r[n - 1 - mp];
                shn = -r[n - 1 + mp];
                sgd = -r[n - 1];

                j = 1;
                while (j <= m)
                {
                    sgn += r[n - 1 + j - mp] * g[j];
                    shn += r[n - 1 + mp - j] * h[j];
                    sgd += r[n - 1 + j - mp] * h[m - j + 1];
                    j++;
                }

                if (sd == 0 || sgd == 0)
                {
                    throw new DspLibraryException("DSP Library: toeplz: (3) Singular Principal Minor");
                }

                // The helper vectors gain their next entries before being updated for the larger
                // size.
                g[mp] = sgn / sgd;
                h[mp] = shn / sd;

                // Updates g and h in place from both ends toward the middle, m2 = ceil(m/2) pairs;
                // the four temporaries hold the old values so each pair is computed from
                // pre-update entries.
                int k = m;
                int m2 = (m + 1) >> 1;
                sfn = g[mp];
                sgn = h[mp];
                for (j = 1; j <= m2; j++)
                {
                    sgd = g[j];
                    sd = g[k];
                    shn = h[j];
                    sxn = h[k];
                    g[j] = sgd - sfn * sxn;
                    g[k] = sd - sfn * shn;
                    h[j] = shn - sgn * sd;
                    h[k--] = sxn - sgn * sgd;
                }
            }

            /* We shouldn't ever get here, but if we do, oops! */
            throw new DspLibraryException("DSP Library: toeplz: Shouldn't get here.");
        }


        /// <summary>
        /// Performs polynomial fit on data (NR Code - Toeplz wrapper).
        /// </summary>
        /// <param name="data"></param>
        /// <param name="x0"></param>
        /// <param name="dx"></param>
        /// <param name="terms"></param>
        /// <param name="p0"></param>
        /// <param name="weight"></param>
        /// <returns></returns>
        public static double[] PolyFit(double[] data, double x0, double dx,
               int terms, int p0, double[] weight)
        {
            // d is the matrix of power sums in Toeplitz form, with the highest powers at index 0.
            // The result x lists coefficients from power p0 upward.
            double[] d = new double[2 * terms - 1];  // Symmetric Toeplitz array
            double[] x = new double[terms];          // Solution vector
            double[] y = new double[terms];          // Forcing function vector

            int N, k;
            int i;

            if (weight != null)
            {             /* if using a weighting function... */

                // With weights, only the first min(data, weight) samples are used; sample j sits
                // at x = x0 + j·dx.
                N = Math.Min(data.Length, weight.Length);

                // d[i] receives Σ w·x^k with k rising as i falls, from 2·p0 in the last slot to
                // 2·p0 + 2·terms - 2 in slot 0.
                k = p0 * 2;
                for (i = (2 * terms - 2); i >= 0; i--, k++)
                {
                    for (int j = 0; j < N; j++)
                        d[i] += weight[j] * Math.Pow(x0 + j * dx, k);
                }

                // y[i] receives Σ w·data·x^k, again with the power rising as the index falls, so
                // row i of the system belongs to power p0 + terms - 1 - i while column j belongs
                // to power p0 + j.
                k = p0;
                for (i = (terms - 1); i >= 0; i--, k++)
                {
                    for (int j = 0; j < N; j++)
                        y[i] += weight[j] * data[j] * Math.Pow(x0 + j * dx, k);
                }
            }
            else
            {
                /* if not using a weighting function */

                N = data.Length;
                // Example terms = 2, p0 = 0: d = [Σx², Σx, N] and y = [Σ data·x, Σ data]; toeplz
                // then solves Σx·c0 + Σx²·c1 = Σ data·x and N·c0 + Σx·c1 = Σ data, the
                // least-squares equations for c0 + c1·x.
                k = p0 * 2;
                for (i = (2 * terms - 2); i >= 0; i--, k++)
                {
                    for (int j = 0; j < N; j++)
                        d[i] += Math.Pow(x0 + j * dx, k);
                }

                k = p0;
                for (i = (terms - 1); i >= 0; i--, k++)
                {
                    for (int j = 0; j < N; j++)
                        y[i] += data[j] * Math.Pow(x0 + j * dx, k);
                }
            }

            /* Toeplitz solver */
            toeplz(d, x, y, terms);

            return x;
        }

        /// <summary>
        /// Factors the n×n matrix a in place into L and U of its row-permuted form: U on and above
        /// the diagonal, L below it with an implied unit diagonal. indx[j] records the row swapped
        /// into row j, and d returns +1 or -1 for an even or odd number of swaps, so the
        /// determinant is d times the product of the diagonal. Lubksb takes a and indx unchanged to
        /// solve systems.
        /// </summary>
        public static void Ludcmp(double[,] a, int n, int[] indx, out int d)
        {
            double tiny = 1.0e-20;
            int i, imax = 0, j, k;
            double big, dum, sum;
            // vv[i] is 1/(largest magnitude in row i), used to compare pivot candidates as if
            // every row were scaled to the same size.
            double[] vv = new double[n];

            d = 1;

            for (i = 0; i < n; i++)
            {
                big = 0.0;
                for (j = 0; j < n; j++)
                {
                    double fab = Math.Abs(a[i, j]);
                    if (fab > big)
                        big = fab;
                }

                // A row of zeros makes the matrix singular and is rejected before any factoring.
                if (big == 0.0)
                {
                    throw new DspLibraryException("DSP Library: Ludcmp: Singular Matrix");
                }

                vv[i] = 1.0 / big;
            }

            for (j = 0; j < n; j++)
            {
                // Column j, rows above the diagonal: finishes the U entries from the L and U
                // values of earlier columns.
                for (i = 0; i < j; i++)
                {
                    sum = a[i, j];
                    for (k = 0; k < i; k++)
                    {
                        sum -= a[i, k] * a[k, j];
                    }
                    a[i, j] = sum;
                }

                big = 0.0;

                // Rows on and below the diagonal: forms the candidates and keeps the row whose
                // scaled magnitude is largest; >= prefers the last of equal candidates.
                for (i = j; i < n; i++)
                {
                    sum = a[i, j];
                    for (k = 0; k < j; k++)
                    {
                        sum -= a[i, k] * a[k, j];
                    }
                    a[i, j] = sum;

                    double tempd = vv[i] * Math.Abs(sum);
                    if (tempd >= big)
                    {
                        big = tempd;
                        imax = i;
                    }
                }

                // Swaps the pivot row into place; vv follows the row that moved down, and each
                // swap flips d.
                if (j != imax)
                {
                    for (k = 0; k < n; k++)
                    {
                        dum = a[imax, k];
                        a[imax, k] = a[j, k];
                        a[j, k] = dum;
                    }
                    d = -(d);
                    vv[imax] = vv[j];
                }
                indx[j] = imax;

                // An exact zero pivot is replaced by 1e-20 so the division below stays finite and
                // factoring goes on.
                if (a[j, j] == 0.0)
                    a[j, j] = tiny;

                // Below-diagonal entries are divided by the pivot to become L; the last column has
                // none.
                if (j != n - 1)
                {
                    dum = 1.0 / (a[j, j]);
                    for (i = j + 1; i < n; i++)
                        a[i, j] *= dum;
                }
            }
        }

        /// <summary>
        /// Same factorisation for complex entries, with Mag() in place of the absolute value for
        /// scaling and pivot choice; d is the swap parity.
        /// </summary>
        public static void Ludcmp(Complex[,] a, int n, int[] indx, out double d)
        {
            double tiny = 1.0e-20;
            int i, imax = 0, j, k;
            double big, dm;
            Complex dum, sum;
            double[] vv = new double[n];

            d = 1;

            for (i = 0; i < n; i++)
            {
                big = 0.0;
                for (j = 0; j < n; j++)
                {
                    dm = a[i, j].Mag();
                    if (dm > big)
                        big = dm;
                }

                if (big == 0.0)
                {
                    throw new DspLibraryException("DSP Library: Ludcmp: Singular Matrix");
                }

                vv[i] = 1.0 / big;
            }

            for (j = 0; j < n; j++)
            {
                for (i = 0; i < j; i++)
                {
                    sum = a[i, j];
                    for (k = 0; k < i; k++)
                    {
                        sum -= a[i, k] * a[k, j];
                    }
                    a[i, j] = sum;
                }

                big = 0.0;

                for (i = j; i < n; i++)
                {
                    sum = a[i, j];
                    for (k = 0; k < j; k++)
                    {
                        sum -= a[i, k] * a[k, j];
                    }
                    a[i, j] = sum;

                    double tempd = vv[i] * sum.Mag();
                    if (tempd >= big)
                    {
                        big = tempd;
                        imax = i;
                    }
                }

                if (j != imax)
                {
                    for (k = 0; k < n; k++)
                    {
                        dum = a[imax, k];
                        a[imax, k] = a[j, k];
                        a[j, k] = dum;
                    }
                    d = -(d);
                    vv[imax] = vv[j];
                }
                indx[j] = imax;

                // A zero pivot becomes the real value 1e-20 through the implicit conversion.
                if (a[j, j].Mag() == 0.0)
                    a[j, j] = tiny;

                if (j != n - 1)
                {
                    dum = 1.0 / (a[j, j]);
                    for (i = j + 1; i < n; i++)
                        a[i, j] *= dum;
                }
            }
        }

        /// <summary>
        /// Solves A·x = b using a and indx from the complex Ludcmp and overwrites b with x. a is
        /// only read, so one factorisation serves any number of right-hand sides.
        /// </summary>
        public static void Lubksb(Complex[,] a, int n, int[] indx, Complex[] b)
        {
            int ii, i, j;
            Complex sum;

            int ip;

            ii = -1;
            for (i = 0; i < n; i++)
            {
                // Applies the row swaps as it goes: row i's value is taken from the swapped slot
                // ip, and b[i]'s old value moves there.
                ip = indx[i];
                sum = b[ip];
                b[ip] = b[i];
                // ii is the first row with a nonzero value; until one appears the sums would only
                // add zeros, so they are skipped.
                if (ii >= 0)
                {
                    for (j = ii; j <= i - 1; j++)
                    {
                        sum -= a[i, j] * b[j];
                    }
                }
                else if (sum.Mag() != 0.0)
                {
                    ii = i;
                }
                b[i] = sum;
            }

            // Back-substitution with U, from the last row up.
            for (i = n - 1; i >= 0; i--)
            {
                sum = b[i];
                for (j = i + 1; j < n; j++)
                    sum -= a[i, j] * b[j];
                b[i] = sum / a[i, i];
            }
        }

        /// <summary>
        /// Real-valued form of the complex Lubksb, with the same use of indx, ii and in-place b.
        /// </summary>
        public static void Lubksb(double[,] a, int n, int[] indx, double[] b)
        {
            int ii = -1;
            double sum;
            int i = 0, ip, j;

            for (; i < n; i++)
            {
                ip = indx[i];
                sum = b[ip];
                b[ip] = b[i];
                if (ii >= 0)
                {
                    for (j = ii; j <= i - 1; j++)
                        sum -= a[i, j] * b[j];
                }
                else if (sum != 0.0)
                {
                    ii = i;
                }
                b[i] = sum;
            }

            for (i = n - 1; i >= 0; i--)
            {
                sum = b[i];
                for (j = i + 1; j < n; j++)
                    sum -= a[i, j] * b[j];
                b[i] = sum / a[i, i];
            }
        }

        /// <summary>
        /// Scales rows and columns of the 1-based n×n matrix by powers of 2 until each row and its
        /// matching column have comparable off-diagonal sums. Row i is divided and column i
        /// multiplied by the same factor, a similarity transform, so eigenvalues are kept; powers
        /// of the radix add no rounding.
        /// </summary>
        static void balanc(double[,] a, int n)
        {
            int last = 0;
            int j, i;
            double s, r, g, f, c, sqrdx;
            int radix = 2;

            sqrdx = radix * radix;

            // Repeats full passes until one changes nothing.
            while (last == 0)
            {
                last = 1;
                for (i = 1; i <= n; i++)
                {
                    r = c = 0.0;
                    for (j = 1; j <= n; j++)
                    {
                        if (j != i)
                        {
                            c += Math.Abs(a[j, i]);
                            r += Math.Abs(a[i, j]);
                        }
                    }

                    // Rows or columns whose off-diagonal sum is zero are left alone.
                    if (c != 0 && r != 0)
                    {
                        g = r / radix;
                        f = 1.0;
                        s = c + r;
                        // Finds the power of 2, f, that brings c within a factor of 2 of r; c
                        // moves by radix² per step because scaling column i by f and row i by 1/f
                        // moves their ratio by f².
                        while (c < g)
                        {
                            f *= radix;
                            c *= sqrdx;
                        }
                        g = r * radix;
                        while (c > g)
                        {
                            f /= radix;
                            c /= sqrdx;
                        }

                        // Applied only if it cuts c + r by more than 5%. Example c = 1, r = 16: f
                        // = 4 gives (16 + 16)/4 = 8, below 0.95·17, so row i is divided by 4 and
                        // column i multiplied by 4, leaving both sums at 4.
                        if ((c + r) / f < 0.95 * s)
                        {
                            last = 0;
                            g = 1.0 / f;
                            j = 1;
                            for (; j <= n; j++)
                            {
                                a[i, j] *= g;
                            }

                            j = 1;
                            for (; j <= n; j++)
                            {
                                a[j, i] *= f;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Eigenvalues of an upper Hessenberg matrix (QR algorithm).
        /// </summary>
        /// <param name="a"></param>
        /// <param name="n"></param>
        /// <param name="wr"></param>
        /// <param name="wi"></param>
        static void hqr(double[,] a, int n, double[] wr, double[] wi)
        {
            // Finds all n eigenvalues of the 1-based upper Hessenberg matrix a by shifted double
            // QR steps, overwriting a. Real parts go to wr[1..n] and imaginary parts to wi[1..n];
            // nn counts the rows not yet deflated and shrinks by one or two as roots split off at
            // the bottom.
            int nn, m, L, k, j, its, i, mmin;
            double z, y, x, w, v, u, t, s, r = 0, q = 0, p = 0, anorm;

            /* Compute matrix norm for possible use in locating single small subdiagonal element */
            anorm = Math.Abs(a[1, 1]);
            // anorm sums the magnitudes of the Hessenberg entries, used as the scale when both
            // neighbouring diagonal values are zero.
            k = 2;
            for (; k <= n; k++)
            {
                i = k - 1;
                for (; i <= n; i++)
                    anorm += Math.Abs(a[k, i]);
            }

            /* Gets changed only by an exceptional shift. */
            nn = n;
            // t accumulates the exceptional shifts subtracted from the diagonal; it is added back
            // to every root found.
            t = 0.0;

            /* begin search for next eigenvalue */
            while (nn >= 1)
            {
                its = 0;
                do
                {
                    /* Begin iteration. Look for single small subdiagonal element. */
                    L = nn;
                    // Scans up from the bottom for a subdiagonal element that does not change the
                    // sum s of its diagonal neighbours in floating point; L is the top row of the
                    // unreduced block below it.
                    for (; L >= 2; L--)
                    {
                        s = Math.Abs(a[L - 1, L - 1]) + Math.Abs(a[L, L]);
                        if (s == 0.0)
                            s = anorm;
                        if (Math.Abs(a[L, L - 1]) + s == s)
                            break;
                    }
                    x = a[nn, nn];
                    // Bottom 1×1 block split off: its diagonal plus t is a real root.
                    if (L == nn)
                    {                       /* One root found. */
                        wr[nn] = x + t;
                        wi[nn--] = 0.0;
                    }
                    else
                    {
                        y = a[nn - 1, nn - 1];
                        w = a[nn, nn - 1] * a[nn - 1, nn];
                        // Bottom 2×2 block split off: its roots come from p = (y - x)/2 and q = p²
                        // + w; q >= 0 gives two real roots, q < 0 a conjugate pair.
                        if (L == nn - 1)
                        {              /* Two roots found...  */
                            p = 0.5 * (y - x);
                            q = p * p + w;
                            z = Math.Sqrt(Math.Abs(q));
                            x += t;
                            if (q >= 0.0)
                            {  /* .... a real pair. */
                                // Giving z the sign of p avoids cancellation; the second root then
                                // comes from x - w/z, because the two offsets from x multiply to
                                // -w.
                                z = p + Sign(z, p);
                                wr[nn - 1] = wr[nn] = x + z;
                                if (z != 0.0)
                                    wr[nn] = x - w / z;
                                wi[nn - 1] = wi[nn] = 0.0;
                            }
                            else
                            {              /* ....a complex pair */
                                wr[nn - 1] = wr[nn] = x + p;
                                // Conjugate pair: common real part x + p, imaginary parts -z and
                                // +z.
                                wi[nn - 1] = -(wi[nn] = z);
                            }
                            nn -= 2;
                        }
                        else
                        {                      /* No roots found.  Continue iteration. */
                            // No split yet: at most 60 iterations per root before
                            // DspLibraryException.
                            if (its == 60)
                            {
                                throw new DspLibraryException("DSP Library: HQR: Reached iteration limit");
                            }

                            // After 20 and 40 unsuccessful iterations a shift built from the last
                            // two subdiagonal magnitudes is used instead, after subtracting x from
                            // the diagonal and recording it in t.
                            if (its == 20 || its == 40)
                            { /* Form exceptional shift. */
                                t += x;
                                k = 1;
                                for (; k <= nn; k++)
                                {
                                    a[k, k] -= x;
                                }
                                s = Math.Abs(a[nn, nn - 1]) + Math.Abs(a[nn - 1, nn - 2]);
                                y = x = 0.75 * s;
                                w = -0.4375 * s * s;
                            }

                            its++;

                            /* Form shift by examining again the small subdiagonal element. */
                            m = nn - 2;
                            // Looks for two consecutive small subdiagonal elements so the double
                            // step can start at row m rather than L; p, q and r form the first
                            // column of the shifted double step, normalised by s.
                            for (; m >= L; m--)
                            {
                                z = a[m, m];
                                r = x - z;
                                s = y - z;
                                p = (r * s - w) / a[m + 1, m] + a[m, m + 1];
                                q = a[m + 1, m + 1] - z - r - s;
                                r = a[m + 2, m + 1];
                                s = Math.Abs(p) + Math.Abs(q) + Math.Abs(r);
                                p /= s;
                                q /= s;
                                r /= s;
                                if (m == L)
                                    break;
                                u = Math.Abs(a[m, m - 1]) * (Math.Abs(q) + Math.Abs(r));
                                v = Math.Abs(p) * (Math.Abs(a[m - 1, m - 1])
                                            + Math.Abs(z) + Math.Abs(a[m + 1, m + 1]));
                                if (u + v == v)
                                    break;
                            }
                            // Clears the entries two and three below the diagonal from row m + 2
                            // down, which the reflections below then fill and chase out.
                            k = m + 2;
                            for (; k <= nn; k++)
                            {
                                a[k, k - 2] = 0.0;
                                if (k != m + 2)
                                    a[k, k - 3] = 0.0;
                            }

                            /* Double QR step on rows l to nn and columns m to nn. */

                            /* Begin QR step. */
                            k = m;
                            // Chases the bulge down with 3-element reflections (2-element on the
                            // last row); for k > m the vector is taken from column k - 1 and
                            // scaled by x.
                            for (; k <= nn - 1; k++)
                            {
                                if (k != m)
                                {
                                    p = a[k, k - 1];
                                    q = a[k + 1, k - 1];
                                    r = 0.0;
                                    if (k != nn - 1)
                                        r = a[k + 2, k - 1];
                                    if (!((x = Math.Abs(p) + Math.Abs(q) + Math.Abs(r)) == 0.0))
                                    {
                                        p /= x;
                                        q /= x;
                                        r /= x;
                                    }
                                }
                                // s is the vector's length with the sign of p, so p + s below does
                                // not cancel; a zero vector leaves nothing to reflect at this k.
                                if ((s = Sign(Math.Sqrt(p * p + q * q + r * r), p)) == 0.0)
                                    continue;
                                if (k == m)
                                {
                                    if (L != m)
                                        a[k, k - 1] = -a[k, k - 1];
                                }
                                else
                                {
                                    a[k, k - 1] = -s * x;
                                }
                                p += s;
                                x = p / s;      /* Rows modification. */
                                y = q / s;
                                z = r / s;
                                q /= p;
                                r /= p;
                                j = k;
                                // Applies the reflection to rows k..k+2 from column k onward.
                                for (; j <= nn; j++)
                                {
                                    p = a[k, j] + q * a[k + 1, j];
                                    if (k != nn - 1)
                                    {
                                        p += r * a[k + 2, j];
                                        a[k + 2, j] -= p * z;
                                    }
                                    a[k + 1, j] -= p * y;
                                    a[k, j] -= p * x;
                                }

                                /* Columns modification. */
                                mmin = nn < k + 3 ? nn : k + 3;
                                // Then to columns k..k+2 for rows L up to min(nn, k + 3), keeping
                                // the Hessenberg shape.
                                i = L;
                                for (; i <= mmin; i++)
                                {
                                    p = x * a[i, k] + y * a[i, k + 1];
                                    if (k != nn - 1)
                                    {
                                        p += z * a[i, k + 2];
                                        a[i, k + 2] -= p * r;
                                    }
                                    a[i, k + 1] -= p * q;
                                    a[i, k] -= p;
                                }
                            }
                        }                 /* End of iteration for current eigenvalue. */
                    }
                } while (L < nn - 1);       /* Check if another root or two has been found. */
            }
        }

        /// <summary>
        /// Magnitude of a with the sign of b; b = 0 counts as positive, so Sign(3, 0) is 3.
        /// </summary>
        private static double Sign(double a, double b)
        {
            return (b >= 0.0) ? Math.Abs(a) : -Math.Abs(a);
        }

        /// <summary>
        /// Compute the roots of any polynomial using Hessenberg form.
        /// </summary>
        /// <param name="a">Polynomial coefficients.</param>
        /// <param name="m">Degree of the polynomial.</param>
        /// <param name="roots">Roots.</param>
        public static void ZrootsHqr(double[] a, int m, Complex[] roots)
        {
            // Roots of a[0] + a[1]x + ... + a[m]x^m as the eigenvalues of the companion matrix,
            // returned in roots[1..m] sorted by increasing real part; roots needs m + 1 slots.
            // Example a = [-2, 0, 1], m = 2: the matrix is [[0, 2], [1, 0]] and the roots come out
            // -1.414 then 1.414.
            int k, j;
            int degree = m;

            // hess is indexed from 1 to degree, as balanc and hqr expect; wr and wi follow the
            // same 1-based layout.
            double[,] hess = new double[degree + 1, degree + 1];
            double[] wr = new double[a.Length];
            double[] wi = new double[a.Length];


            // A zero leading coefficient would divide by zero in the first row, so it is rejected.
            if (a[m] == 0.0)
            {
                throw new DspLibraryException("DSP Library: ZrootsHrq: Bad parameter");
            }

            // The first row holds -a[m-k]/a[m], the monic coefficients from a[m-1] down to a[0].
            for (k = 1; k <= m; k++)
                hess[1, k] = -a[m - k] / a[m];
            for (k = 1; k <= m; k++)
            {
                j = 2;
                while (j <= m)
                {
                    hess[j, k] = 0.0;
                    j++;
                }
                // Ones on the subdiagonal; every other entry below the first row is zero.
                if (k != m)
                    hess[k + 1, k] = 1.0;
            }

            balanc(hess, m);
            hqr(hess, m, wr, wi);

            /* Sort by smallest real part. */
            for (j = 2; j <= m; j++)
            {
                // Insertion sort of (wr, wi) pairs by real part; equal real parts keep their
                // order.
                double x = wr[j];
                double y = wi[j];
                int i = j - 1;
                for (; i >= 1; i--)
                {
                    if (wr[i] <= x)
                        break;
                    wr[i + 1] = wr[i];
                    wi[i + 1] = wi[i];
                }
                wr[i + 1] = x;
                wi[i + 1] = y;
            }

            for (int i = 1; i <= m; i++)
            {
                roots[i].re = wr[i];
                roots[i].im = wi[i];
            }
        }

        /// <summary>
        /// Polynomial division.
        /// </summary>
        /// <param name="u"></param>
        /// <param name="uDegree"></param>
        /// <param name="v"></param>
        /// <param name="vDegree"></param>
        /// <param name="q"></param>
        /// <param name="r"></param>
        public static void Poldiv(double[] u, int uDegree, double[] v, int vDegree, ref double[] q, ref double[] r)
        {
            // Long division of u (degree uDegree) by v (degree vDegree), coefficients stored
            // lowest power first; v[vDegree] must be nonzero. Example u = [-1, 0, 1], v = [-1, 1]:
            // q becomes [1, 1], i.e. x + 1, and r ends all zero.
            int n = uDegree;
            int nv = vDegree;
            int k;
            // These checks run only in Debug builds.
            Debug.Assert(q.Length >= u.Length);
            Debug.Assert(r.Length >= u.Length);

            // r starts as a copy of u and is reduced in place toward the remainder.
            for (k = 0; k <= n; k++)
            {
                r[k] = u[k];
                q[k] = 0;
            }
            // Each quotient term cancels the current top coefficient of r and subtracts its
            // multiple of v from the lower ones.
            for (int kq = n - nv; kq >= 0; kq--)
            {
                q[kq] = r[nv + kq] / v[nv];
                for (k = nv + kq - 1; k >= kq; k--)
                {
                    r[k] -= q[kq] * v[k - kq];
                }
            }
            // Slots vDegree..uDegree of r would hold the cancelled top terms; zeroing them leaves
            // r with degree below vDegree.
            for (k = nv; k <= n; k++)
            {
                r[k] = 0;
            }
        }

        /// <summary>
        /// Polynomial factorization.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="n"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="eps"></param>
        public static void qroot(double[] p, int n, ref double b, ref double c, double eps)
        {
            // Refines a quadratic factor x² + b·x + c of the degree-n polynomial p, lowest power
            // first, by Newton steps on (b, c); b and c carry the starting guess in and the result
            // out. Each step divides by the quadratic twice with Poldiv: the first remainder (d,
            // g) is what must vanish, the second supplies its derivatives.
            int iter;
            double a, d, e, g, h, k, m, s, r;
            double[] q, qq, rem;
            double delta = 0.000001;
            double[] d2 = new double[3];

            q = new double[n + 1];
            qq = new double[n + 1];
            rem = new double[n + 1];
            // d2 is the quadratic, lowest power first: [c, b, 1].
            d2[2] = 1.0;

            for (iter = 1; iter <= 20; iter++)
            {
                d2[1] = b;
                d2[0] = c;
                Poldiv(p, n, d2, 2, ref q, ref rem);
                d = rem[0];
                g = rem[1];
                Poldiv(q, n - 1, d2, 2, ref qq, ref rem);
                a = -c * (e = -rem[1]);
                h = -b * e + (k = -rem[0]);
                // Solves the 2×2 Newton system; m is the reciprocal of its determinant, infinite
                // if the determinant is zero.
                m = 1.0 / (a * e - k * h);
                r = (g * k - d * e) * m;
                s = (-g * a + d * h) * m;

                b = b + r;
                c = c + s;
                // Stops when both corrections are within relative tolerance eps, a coefficient
                // below 1e-6 in size being accepted on that alone.
                if ((Math.Abs(r) <= eps * Math.Abs(b) || Math.Abs(b) < delta) &&
                     (Math.Abs(s) <= eps * Math.Abs(c) || Math.Abs(c) < delta))
                {
                    return;
                }
            }
            // 20 steps without convergence raise DspLibraryException.
            throw new DspLibraryException("DSP Library: QRoot: Reached iteration limit.");
        }

        /// <summary>
        /// Improves one root x of a[0] + ... + a[m]x^m, starting from the caller's x, by Laguerre
        /// steps; its returns the iteration count. It stops when |P(x)| is within its estimated
        /// rounding error or a step no longer changes x, and throws after 8000 iterations.
        /// </summary>
        public static void Laguerre(Complex[] a, int m, ref Complex x, out int its)
        {
            int iter;
            Complex x1, b, gp, gm;
            // Fractions of a full step, one used at every MADJ-th iteration: iteration 2000 takes
            // frac[2] = 0.25 of the step to break out of a cycle.
            double[] frac = new double[] { 0.0, 0.5, 0.25, 0.75, 0.13, 0.38, 0.62, 0.88, 1.00 };

            const int MADJ = 1000;

            for (iter = 1; iter <= 8000; iter++)
            {
                its = iter;

                b = a[m];
                double err = b.Mag();
                Complex z0 = new Complex(0, 0);
                Complex d1 = z0, f1 = z0;
                double abx = x.Mag();
                // One Horner pass gives b = P(x), d1 = P'(x) and f1 = P''(x)/2, while err builds a
                // bound on the rounding in b.
                for (int j = m - 1; j >= 0; j--)
                {
                    f1 = x * f1 + d1;
                    d1 = x * d1 + b;
                    b = x * b + a[j];
                    err = b.Mag() + abx * err;
                }
                err *= 1.0e-15;

                // |P(x)| at or under that bound means x is as good as the arithmetic allows.
                if (b.Mag() <= err)
                    return;

                Complex g1 = d1 / b;
                Complex g2 = g1 * g1;
                // h1 is G² - P''/P with G = P'/P.
                Complex h1 = g2 - 2.0 * f1 / b;
                // The step m/(G ± sqrt((m - 1)(mH - G²))) takes the sign giving the larger
                // denominator, which makes the step smaller.
                Complex sq1 = Complex.Sqrt((m - 1.0) * (m * h1 - g2));
                gp = g1 + sq1;
                gm = g1 - sq1;
                double abp = gp.Mag();
                double abm = gm.Mag();
                if (abp < abm)
                    gp = gm;
                // If both denominators are zero, a step of size 1 + |x| in direction iter radians
                // is taken instead; Exp of Log is just 1 + |x|.
                Complex dx1 = Math.Max(abp, abm) > 0.0 ? new Complex(m, 0) / gp
                    : Math.Exp(Math.Log(1.0 + abx)) * new Complex(Math.Cos(iter), Math.Sin(iter));
                x1 = x - dx1;
                // No change in x means convergence at working precision.
                if (x.re == x1.re && x.im == x1.im)
                {
                    return;
                }

                if ((iter % MADJ) != 0)
                    x = x1;
                else
                    x = x - frac[iter / MADJ] * dx1;

            }
            throw new DspLibraryException("DSP Library: Laguerre: Reached iteration limit.");
        }

        /// <summary>
        /// Finds all m roots of the complex polynomial a (lowest power first) into roots[1..m],
        /// sorted by increasing real part. Each root is found by Laguerre from 0 on the deflated
        /// copy ad and divided out; with polish set, every root is then refined against the
        /// undeflated a.
        /// </summary>
        public static void Zroots(Complex[] a, int m, Complex[] roots, bool polish)
        {
            int its;
            Complex x;
            // Deflation overwrites ad, so a stays intact for polishing.
            Complex[] ad = (Complex[])a.Clone();

            for (int j = m; j >= 1; j--)
            {
                x = new Complex(0, 0);
                Laguerre(ad, j, ref x, out its);
                // A root whose imaginary part is at most 4e-6 of its real part is made exactly
                // real.
                if (Math.Abs(x.im) <= 4.0E-6 * Math.Abs(x.re))
                {
                    x.im = 0.0;
                }
                roots[j] = x;
                // Synthetic division by (z - x): ad[0..j-1] becomes the quotient and the final
                // remainder in b is dropped. Example x² - 3x + 2 = [2, -3, 1] with root 2 leaves
                // [-1, 1], i.e. x - 1.
                Complex b = ad[j];
                for (int jj = j - 1; jj >= 0; jj--)
                {
                    Complex c = ad[jj];
                    ad[jj] = b;
                    b = x * b + c;
                }
            }
            if (polish)
            {
                for (int j = 1; j <= m; j++)
                {
                    Laguerre(a, m, ref roots[j], out its);
                }
            }
            /* Order them by real part. */
            for (int j = 2; j <= m; j++)
            {
                // Insertion sort by real part, as in ZrootsHqr.
                x = roots[j];
                int i = j - 1;
                for (; i >= 1; i--)
                {
                    if (roots[i].re <= x.re)
                        break;
                    roots[i + 1] = roots[i];
                }
                roots[i + 1] = x;
            }
        }

        /// <summary>
        /// Apply a phase ramp to FFT data, using a phase.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="len"></param>
        /// <param name="p"></param>
        public static void ApplyPhaseRamp(double[] data, int len, double p)
        {
            // Converts p to an angle step of π·p/len and rotates each element by minus that angle
            // times its index. Example p = 2, len = 4: the step is π/2, so elements 1, 2 and 3 are
            // multiplied by -j, -1 and +j.
            p *= Math.PI / len;
            ApplyPhaseRamp(data, len, Math.Cos(p), -Math.Sin(p));
        }

        /// <summary>
        /// Apply a phase ramp to FFT data, using the change in position
        /// of the delay.  The first element should be unshifted, so there
        /// is a 0.0 shift at index 0, and a total phase shift (in degrees)
        /// is 360.0 * dx by the end of the data.
        /// 
        /// The shift is accomplished by taking the existing complex values,
        /// and multiplying them by a complex value ("dx") whose phase is
        /// increased (or decreased) from one value to the next.
        /// 
        /// </summary>
        /// <param name="data">Complex FFT data.</param>
        /// <param name="len">Number of elements in FFT-based data.</param>
        /// <param name="dxr">Real part of change in position.</param>
        /// <param name="dxq">Imaginary part of change in position.</param>
        public static void ApplyPhaseRamp(double[] data, int len, double dxr, double dxq)
        {
            // qq + j·q is the running factor (dxr + j·dxq)^k, updated by one complex multiply per
            // element.
            double qq = 1.0;
            double q = 0.0;
            double temp;
            // Elements are interleaved real/imaginary pairs, so data needs 2·len doubles; element
            // 0 keeps factor 1.
            for (int k = 1; k < len; k++)
            {
                temp = qq;  // Save real pair of q.
                qq = temp * dxr - q * dxq;  // Real part of complex multiply.
                q = temp * dxq + q * dxr;   // Imaginary part of complex multiply.
                int i = 2 * k;
                int j = i + 1;
                temp = data[i];  // Save real part of data.
                // temp keeps the old real part because the imaginary update needs it.
                data[i] = data[i] * qq - data[j] * q;  // Real part of complex multiply.
                data[j] = temp * q + data[j] * qq; // Imaginary part of complex multiply.
            }
        }

        /// <summary>
        /// Selects the branch of FilterStdResponse; a value outside these three yields an all-zero
        /// response.
        /// </summary>
        public enum FilterTypes
        {
            /// <summary>
            /// Response 0.5·(1 - sin(π/2·temp)) across the transition.
            /// </summary>
            RaisedCosine,
            /// <summary>
            /// Commonly used for filtering transmit data.
            /// </summary>
            RootCosine,
            /// <summary>
            /// Response from the four-term sine series over the shared coefficient table.
            /// </summary>
            Nyquist
        }
    }
}
