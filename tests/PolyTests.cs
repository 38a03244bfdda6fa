using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Xunit;

public class PolyTests
{
    static Poly P(params double[] coef)
    {
        return new Poly(0) { Coef = coef };
    }

    static void Near(double[] expected, double[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], actual[i], 9);
    }

    // a = 1 + 2x, b = 3 + x^2.
    [Fact]
    public void ArithmeticOperators()
    {
        Poly a = P(1, 2), b = P(3, 0, 1);
        Near(new double[] { 4, 2, 1 }, (a + b).Coef);
        Near(new double[] { -2, 2, -1 }, (a - b).Coef);
        Near(new double[] { 3, 6, 1, 2 }, (a * b).Coef);
        Near(new double[] { 2, 4 }, (a * 2.0).Coef);
        Near(new double[] { 2, 4 }, (2.0 * a).Coef);
        Near(new double[] { 0.5, 1 }, (a / 2.0).Coef);
        Assert.Null(a * 0.0);
        Near(new double[] { 1, 2 }, (a + null).Coef);
    }

    // (x^3 + 2) / (x - 1) = x^2 + x + 1, remainder 3; a lower-degree numerator is all remainder.
    [Fact]
    public void DivWithRemainder()
    {
        Poly rem;
        Near(new double[] { 1, 1, 1 }, Poly.Div(P(2, 0, 0, 1), P(-1, 1), out rem).Coef);
        Near(new double[] { 3 }, rem.Coef);
        Near(new double[] { 1, 1 }, (P(-1, 0, 1) / P(-1, 1)).Coef);

        Near(new double[] { 0 }, Poly.Div(P(1, 2), P(1, 0, 1), out rem).Coef);
        Near(new double[] { 1, 2 }, rem.Coef);
    }

    // 1 + 2x + 3x^2 is 17 at 2 and -2 + 2j at j; its derivative is 2 + 6x.
    [Fact]
    public void EvalAndDerivative()
    {
        Poly p = P(1, 2, 3);
        Assert.Equal(17.0, p.Eval(2.0));
        Complex z = p.Eval(new Complex(0, 1));
        Assert.Equal(-2.0, z.re, 12);
        Assert.Equal(2.0, z.im, 12);
        Near(new double[] { 2, 6 }, p.Derivative().Coef);
    }

    // det [[x, 1], [1, x]] = x^2 - 1
    [Fact]
    public void DetOfAPolynomialMatrix()
    {
        Poly[,] m = { { P(0, 1), P(1) }, { P(1), P(0, 1) } };
        Near(new double[] { -1, 0, 1 }, Poly.Det(m).Coef);
    }

    // 2x^2 - 6x + 4 = 2 (x - 1)(x - 2); x^2 + x - 2 = (x - 1)(x + 2) keeps only the root 1.
    [Fact]
    public void FactorRootsAndTheConstructorFromRoots()
    {
        Complex[] f = P(4, -6, 2).Factor();
        Assert.Equal(2.0, f[0].re);
        Assert.Equal(1.0, f[1].re, 9);
        Assert.Equal(2.0, f[2].re, 9);

        Complex[] r = P(-2, 1, 1).Roots();
        Assert.Equal(2, r.Length);
        Assert.Equal(1.0, r[0].re);
        Assert.Equal(1.0, r[1].re, 9);

        // 2 (x^2 - 2x + 5)(x - 3) = 2x^3 - 10x^2 + 22x - 30; the conjugate 1 - 2j is implied.
        Poly p = new Poly(new[] { new Complex(2, 0), new Complex(1, 2), new Complex(1, -2), new Complex(3, 0) });
        Near(new double[] { -30, 22, -10, 2 }, p.Coef);
    }
}
