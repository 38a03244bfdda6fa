/*
 * Checks the DSP library against small cases whose results are known in closed form: FFTs of four
 * and eight samples, spectra and their running average, window shapes and responses, Remez and
 * least-squares fits, LU solves, polynomial root finders and division, and phase ramps. The two
 * Near helpers compare arrays element by element and complex values part by part. Their tolerance
 * is a count of decimal places, nine by default; xUnit rounds both values to that many places
 * before comparing.
 */
using System;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Xunit;

public class DspTests
{
    static void Near(double[] expected, double[] actual, int digits = 9)
    {
        // Checking the length first makes a result longer than expected fail too, not only one
        // whose values differ.
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], actual[i], digits);
    }

    static void Near(Complex expected, Complex actual, int digits = 9)
    {
        Assert.Equal(expected.re, actual.re, digits);
        Assert.Equal(expected.im, actual.im, digits);
    }

    // DFT of 1, 2, 3, 4 with the e^-j kernel: 10, -2+2j, -2, -2-2j.
    [Fact]
    public void FftOfInterleavedAndComplexDataAndItsUnscaledInverse()
    {
        double[] d = { 1, 0, 2, 0, 3, 0, 4, 0 };
        // The array holds interleaved re, im pairs, so eight doubles are four complex points, and
        // direction 1 is the forward transform.
        Dsp.fft(d, 4, 1);
        Near(new double[] { 10, 0, -2, 2, -2, 0, -2, -2 }, d);
        // Direction -1 inverts without dividing by N, so each sample comes back multiplied by 4:
        // 1, 2, 3, 4 become 4, 8, 12, 16.
        Dsp.fft(d, 4, -1);
        Near(new double[] { 4, 0, 8, 0, 12, 0, 16, 0 }, d);

        // The complex-array overloads take the doubles through Complex's implicit conversion, and
        // their inverse is unscaled too: x[1] gives back 2 * 4 = 8.
        Complex[] x = Dsp.fft(new Complex[] { 1, 2, 3, 4 }, 1);
        Near(new Complex(-2, 2), x[1]);
        Near(new Complex(-2, -2), x[3]);
        Near(new Complex(8, 0), Dsp.fft(x, -1)[1]);
    }

    // Bins 0..4 of 1..8: 36, -4 + 4j cot(pi k / 8); packed: DC and Nyquist share the first pair.
    [Fact]
    public void FftRealPackedLayoutAndComplexForms()
    {
        double[] d = { 1, 2, 3, 4, 5, 6, 7, 8 };
        // Bin 1 is -4 + 4j cot(pi/8) = -4 + (4 + 4 sqrt 2)j, and bin 3 is -4 + (4 sqrt 2 - 4)j,
        // since cot(3 pi/8) = sqrt 2 - 1.
        Dsp.FftReal(d, 8, 1);
        Near(new double[] { 36, -4, -4, 4 + 4 * Math.Sqrt(2), -4, 4, -4, 4 * Math.Sqrt(2) - 4 }, d);

        Complex[] x = Dsp.FftReal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        // The unpacked form returns N/2 + 1 = 5 bins, and its last bin, Nyquist, is real: -4.
        Assert.Equal(5, x.Length);
        Near(new Complex(-4, 4), x[2]);
        Near(new Complex(-4, 0), x[4]);
        // Transforming the five bins back gives the eight samples multiplied by 8, unscaled.
        Near(new double[] { 4, 8, 12, 16, 20, 24, 28, 32 }, Dsp.FftReal(x));
    }

    [Fact]
    public void SpectrumInDbAndItsRunningAverage()
    {
        double[] ones = { 1, 1, 1, 1 };
        double[] data = { 1, 2, 3, 4 };
        // |X| = 10, |-2+2j|, 2 -> powers 100, 8, 4.
        Near(new[] { 20, 10 * Math.Log10(8), 10 * Math.Log10(4) }, Dsp.Spectrum(data, ones));
        // A window of 0.5 scales each power by 0.25: 100, 8, 4 become 25, 2, 1, that is 20 - 6.02
        // dB, 10 log10 2 and 0 dB.
        Near(new[] { 20 + 20 * Math.Log10(0.5), 10 * Math.Log10(2), 0 }, Dsp.Spectrum(data, new[] { 0.5, 0.5, 0.5, 0.5 }));

        double[] accum = null;
        // A null accumulator is filled by the call; with weight 1.0 it takes the powers 100, 8, 4.
        Dsp.Spectrum(data, ones, ref accum, 1.0);
        double[] sp = Dsp.Spectrum(new double[4], ones, ref accum, 0.5);
        // Weight 0.5 averages old and new powers equally: 100 and 0 give 50, 8 gives 4 and 4 gives
        // 2, and the returned spectrum is the dB of this average.
        Near(new double[] { 50, 4, 2 }, accum);
        Assert.Equal(10 * Math.Log10(50), sp[0], 9);
    }

    // Four samples at -pi, -pi/2, 0, pi/2 of sum a_j cos(j x), scaled to a coefficient sum of 1.
    [Theory]
    [InlineData(0, 0.25, 0.25, 0.25)]
    [InlineData(1, 0.0, 0.25, 0.5)]
    [InlineData(2, 1.67438e-05, 0.1147559975, 0.7704712612)]
    [InlineData(3, -0.0003911869, -0.0660010302, 1.1323932473)]
    [InlineData(4, 0.0, 0.1097218123, 0.7805563755)]
    [InlineData(5, 0.0, -0.0724601141, 1.1449202281)]
    public void WindowStylesWithCoefficientSumNormalisation(int style, double edge, double side, double center)
    {
        // Each style's four values sum to 1; style 1, for example, gives 0 + 0.25 + 0.5 + 0.25.
        Near(new[] { edge, side, center, side }, Dsp.Window(4, style, 0, 1.0), 8);
    }

    [Fact]
    public void WindowRootSumSquareNormalisationAndZeroFilledWidth()
    {
        double r6 = Math.Sqrt(6);
        // Normalisation 1 scales to a root-sum-square of 2.0: the shape 0, 1, 2, 1 has a sum of
        // squares of 6, so each value is divided by sqrt 6 and doubled.
        Near(new[] { 0, 2 / r6, 4 / r6, 2 / r6 }, Dsp.Window(4, 1, 1, 2.0));

        double[] w = new double[8];
        // A four-point window goes into an eight-element array, and the four elements after it are
        // zero.
        Dsp.Window(w, 8, 1, 0, 1.0, 4, 2);
        Near(new[] { 0, 0.25, 0.5, 0.25, 0, 0, 0, 0 }, w);
    }

    // The Hann window 1 + cos: its transform is sinc(f) + (sinc(f - 1) + sinc(f + 1)) / 2,
    // which is 4/pi*(1 - ...) = 0.848826 at |f| = 0.5, 0.5 at |f| = 1 and 0 at other whole f.
    [Fact]
    public void WinRespIsEvenAndHandlesWholeNumberFrequencies()
    {
        double[] h = new double[21];
        // Twenty-one points over f = -5 to 5 are half a bin apart: index 10 is f = 0, 9 and 11 are
        // f = ±0.5, 8 and 12 are f = ±1, and 0 and 16 are f = -5 and 3.
        Dsp.WinResp(new[] { 1.0, 1.0 }, h, -5, 5, 1);
        Assert.Equal(1.0, h[10], 12);
        // At whole f a sinc term is 0/0, so these asserts check that its limit is used there.
        Assert.Equal(0.5, h[8], 12);
        Assert.Equal(0.5, h[12], 12);
        Assert.Equal(2 / Math.PI + 2 / (3 * Math.PI), h[9], 12);
        Assert.Equal(h[9], h[11], 12);
        Assert.Equal(0.0, h[0], 12);
        Assert.Equal(0.0, h[16], 12);
    }

    // One zero at f = 2 (given on the imaginary axis): a1 = a0 (1 - 1/4), and the response is 0 there.
    [Fact]
    public void WinCoefPlacesTheResponseZero()
    {
        double[] a = { 1.0, 0 };
        Dsp.WinCoef(a, new[] { new Complex(0, 0), new Complex(0, 2) }, 1.0);
        Assert.Equal(0.75, a[1], 12);

        double[] h = new double[3];
        // For 1 + 0.75 cos, f = 0 gives 1 and f = 1 gives 0.75 / 2 = 0.375, since sinc is 0 at the
        // other whole numbers; the placed zero is at f = 2.
        Dsp.WinResp(a, h, 0, 2, 1);
        Near(new[] { 1.0, 0.375, 0.0 }, h, 12);
    }

    // 1 + z on the unit circle at f = 0, 0.25, 0.5: 2, 1 + j, 0.
    [Fact]
    public void FirAndIirResponses()
    {
        Poly h = new Poly(1);
        h.Coef = new[] { 1.0, 1.0 };
        // Three points from 0 to 0.5 are f = 0, 0.25 and 0.5; at 0.25, z = j and 1 + j results.
        Complex[] resp = Dsp.FirResp(3, 0, 0.5, h);
        Near(new Complex(1, 1), resp[1]);
        Near(new Complex(0, 0), resp[2]);
        // The magnitude form takes a plain coefficient array: |1 + j| = sqrt 2.
        Near(new[] { 2, Math.Sqrt(2), 0 }, Dsp.FirRespMag(3, 0, 0.5, new[] { 1.0, 1.0 }));

        double[] mag = new double[3];
        Poly den = new Poly(1);
        den.Coef = new[] { 1.0, -0.5 };
        // Response of 1 / (1 - 0.5z): at f = 0 it is 1 / 0.5 = 2, at z = j it is 1 / sqrt 1.25,
        // and at z = -1 it is 1 / 1.5.
        Dsp.IirRespMag(mag, 0, 0.5, new Poly(0) { Coef = new[] { 1.0 } }, den);
        Near(new[] { 2, 1 / Math.Sqrt(1.25), 1 / 1.5 }, mag);
    }

    // bw 10, alpha 0.5: bin 4 is passband, 10 the half point, 12 is at temp 0.4, 15 the stopband edge.
    [Fact]
    public void FilterStdResponseShapes()
    {
        double[] rc = Dsp.FilterStdResponse(Dsp.FilterTypes.RaisedCosine, 10, 0.5, 16);
        Assert.Equal(1.0, rc[4]);
        Assert.Equal(0.5, rc[10], 12);
        Assert.Equal(0.206107373853763, rc[12], 12);
        Assert.Equal(0.0, rc[15], 12);

        double[] root = Dsp.FilterStdResponse(Dsp.FilterTypes.RootCosine, 10, 0.5, 16);
        // 0.4539905 squared is 0.2061074, so the root-cosine value is the square root of the
        // raised-cosine value at the same bin.
        Assert.Equal(0.453990499739547, root[12], 12);

        double[] nyq = Dsp.FilterStdResponse(Dsp.FilterTypes.Nyquist, 10, 0.5, 16);
        Assert.Equal(1.0, nyq[5], 12);
        Assert.Equal(0.5, nyq[10], 12);
        Assert.Equal(0.0566893811704773, nyq[12], 12);
        Assert.Equal(0.0, nyq[15], 12);
    }

    // Low-pass on 65 grid points, transition 16..24 unweighted, 9 taps.
    [Fact]
    public void Remez2ReportsTheLargestDeviationOfItsResponse()
    {
        int nf = 64, nmax = 8;
        double[] h = new double[nf + 1], w = new double[nf + 1], f = new double[nf + 1], a = new double[nmax + 1];
        // The desired response is 1 below grid point 16 and 0 from 16 on, and weight 0 over 16..24
        // leaves that band unconstrained.
        for (int r = 0; r <= nf; r++)
        {
            h[r] = r < 16 ? 1 : 0;
            w[r] = (r < 16 || r > 24) ? 1 : 0;
        }

        double p = 0;
        Dsp.Remez2(h, w, nf, a, nmax, ref p, f);

        double max = 0;
        for (int r = 0; r <= nf; r++)
        {
            max = Math.Max(max, w[r] * Math.Abs(h[r] - f[r]));
            double s = a[0];
            for (int k = 1; k <= nmax; k++)
                s += 2 * a[k] * Math.Cos(Math.PI * k * r / nf);
            // The f the call returns must equal a[0] + 2 sum a[k] cos(pi k r / nf) at every grid
            // point, recomputed here from the taps.
            Assert.Equal(f[r], s, 9);
        }
        Assert.True(p > 0.01 && p < 0.1);
        // p equals the largest weighted error to 12 places, so it is the deviation actually
        // reached, not an estimate.
        Assert.Equal(max, p, 12);
    }

    // Points (0,0) (1,1) (2,1) (3,3): the least-squares line is 0.9x - 0.1; without the last point,
    // 0.5x + 1/6. Coefficients come lowest power first, as in Poly.Coef.
    [Fact]
    public void PolyFitWithAndWithoutWeights()
    {
        double[] data = { 0, 1, 1, 3 };
        // With null weights every point counts equally, giving the line -0.1 + 0.9x.
        Near(new[] { -0.1, 0.9 }, Dsp.PolyFit(data, 0, 1, 2, 0, null));
        // A zero weight on the last point drops (3, 3) and leaves (0, 0), (1, 1), (2, 1).
        Near(new[] { 1.0 / 6, 0.5 }, Dsp.PolyFit(data, 0, 1, 2, 0, new double[] { 1, 1, 1, 0 }));
        // 1 + 2x + 3x^2 at x = 0..3 is 1, 6, 17, 34, so the quadratic fit is exact.
        Near(new[] { 1.0, 2.0, 3.0 }, Dsp.PolyFit(new double[] { 1, 6, 17, 34 }, 0, 1, 3, 0, null));

        // All-zero weights leave no information to fit, and the call throws instead of returning
        // coefficients.
        var e = Assert.Throws<DspLibraryException>(() => Dsp.PolyFit(data, 0, 1, 2, 0, new double[4]));
        Assert.Contains("Singular Principal Minor", e.Message);
    }

    // [[1,2],[3,4]] x = [5,11] gives x = [1,2]; the row swap makes d = -1 and det = d * prod(diag) = -2.
    [Fact]
    public void LudcmpAndLubksbSolveRealAndComplexSystems()
    {
        double[,] a = { { 1, 2 }, { 3, 4 } };
        int[] indx = new int[2];
        int d;
        // The matrix is decomposed in place; indx records the row swaps and d their sign.
        Dsp.Ludcmp(a, 2, indx, out d);
        // Pivoting puts row 3, 4 first: U's diagonal is 3 and 2 - 4/3 = 2/3, whose product is 2.
        Assert.Equal(-2.0, d * a[0, 0] * a[1, 1], 12);
        double[] b = { 5, 11 };
        // The solution overwrites b, using the factors and swaps Ludcmp left in a and indx.
        Dsp.Lubksb(a, 2, indx, b);
        Near(new[] { 1.0, 2.0 }, b);

        // [[1, j],[j, 1]] [1, j] = [0, 2j]
        Complex j = new Complex(0, 1);
        Complex[,] c = { { 1, j }, { j, 1 } };
        double dc;
        Dsp.Ludcmp(c, 2, indx, out dc);
        Complex[] bc = { 0, new Complex(0, 2) };
        Dsp.Lubksb(c, 2, indx, bc);
        Near(new Complex(1, 0), bc[0]);
        Near(j, bc[1]);
    }

    [Fact]
    public void LudcmpRejectsASingularMatrix()
    {
        int d;
        double dc;
        // The all-zero second row leaves no nonzero pivot, so both the real and complex overloads
        // throw.
        Assert.Throws<DspLibraryException>(() => Dsp.Ludcmp(new double[,] { { 1, 2 }, { 0, 0 } }, 2, new int[2], out d));
        Assert.Throws<DspLibraryException>(() => Dsp.Ludcmp(new Complex[,] { { 1, 2 }, { 0, 0 } }, 2, new int[2], out dc));
    }

    // (x - 1)(x^2 + 1) = x^3 - x^2 + x - 1: roots -j, j, 1 by real part.
    [Fact]
    public void ZrootsHqrFindsRealAndComplexRoots()
    {
        Complex[] roots = new Complex[4];
        // Coefficients are lowest power first, and roots fill the array from index 1, so it needs
        // degree + 1 elements.
        Dsp.ZrootsHqr(new double[] { -1, 1, -1, 1 }, 3, roots);
        Near(new Complex(0, -1), roots[1]);
        Near(new Complex(0, 1), roots[2]);
        Near(new Complex(1, 0), roots[3]);

        // A leading coefficient of 0 for a degree-2 polynomial is rejected.
        var e = Assert.Throws<DspLibraryException>(() => Dsp.ZrootsHqr(new double[] { 1, 2, 0 }, 2, new Complex[3]));
        Assert.Contains("Bad parameter", e.Message);
    }

    // (x - 1)(x - 2)(x - 3) = x^3 - 6x^2 + 11x - 6, and (x^2 + 1) whose roots need the complex square root.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ZrootsWithLaguerre(bool polish)
    {
        Complex[] roots = new Complex[4];
        // Roots fill the array from index 1 here too, in the order 1, 2, 3, with or without
        // polishing.
        Dsp.Zroots(new Complex[] { -6, 11, -6, 1 }, 3, roots, polish);
        Near(1, roots[1]);
        Near(2, roots[2]);
        Near(3, roots[3]);

        Complex x = new Complex(0.5, 0.5);
        int its;
        // Laguerre refines x in place, here from 0.5 + 0.5j to the root j.
        Dsp.Laguerre(new Complex[] { 1, 0, 1 }, 2, ref x, out its);
        Near(new Complex(0, 1), x);
    }

    // (x^2 + 1.5x + 0.7)(x^2 - x + 3) = x^4 + 0.5x^3 + 2.2x^2 + 3.8x + 2.1
    [Fact]
    public void QrootConvergesOnTheQuadraticFactor()
    {
        double b = 1.4, c = 0.75;
        // b and c start near the factor x^2 + bx + c and are refined in place to 1.5 and 0.7.
        Dsp.qroot(new[] { 2.1, 3.8, 2.2, 0.5, 1 }, 4, ref b, ref c, 1e-10);
        Assert.Equal(1.5, b, 9);
        Assert.Equal(0.7, c, 9);
    }

    // (x^3 + 2) / (x - 1) = x^2 + x + 1, remainder 3.
    [Fact]
    public void PoldivGivesQuotientAndRemainder()
    {
        double[] q = new double[4], r = new double[4];
        // q and r have the numerator's length, with the unused high terms left at zero.
        Dsp.Poldiv(new double[] { 2, 0, 0, 1 }, 3, new double[] { -1, 1 }, 1, ref q, ref r);
        Near(new double[] { 1, 1, 1, 0 }, q);
        Near(new double[] { 3, 0, 0, 0 }, r);
    }

    // Ones multiplied by j^k, and by (-j)^k for a 2-sample ramp over 4 elements.
    [Fact]
    public void ApplyPhaseRampAndGcd()
    {
        double[] d = { 1, 0, 1, 0, 1, 0, 1, 0 };
        // With these arguments complex sample k is multiplied by j^k: 1, j, -1, -j.
        Dsp.ApplyPhaseRamp(d, 4, 0.0, 1.0);
        Near(new double[] { 1, 0, 0, 1, -1, 0, 0, -1 }, d);

        d = new double[] { 1, 0, 1, 0, 1, 0, 1, 0 };
        // A ramp of 2.0 turns the other way, multiplying sample k by (-j)^k.
        Dsp.ApplyPhaseRamp(d, 4, 2.0);
        Near(new double[] { 1, 0, 0, -1, -1, 0, 0, 1 }, d);

        // Swapping the arguments gives the same result, and the coprime pair 17, 5 gives 1.
        Assert.Equal(6, Dsp.Gcd(12, 18));
        Assert.Equal(6, Dsp.Gcd(18, 12));
        Assert.Equal(1, Dsp.Gcd(17, 5));
    }
}
