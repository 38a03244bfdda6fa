namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib
{
    using System;

    /// <summary>
    /// A class that represents a single-variable polynomial.
    /// </summary>
    public class Poly
    {
        /// <summary>
        /// The coefficients.
        /// </summary>
        public double[] Coef;

        /// <summary>
        /// Initializes a new instance of the <see cref="Poly"/> class as the zero vector of the specified degree.
        /// </summary>
        /// <param name="degree">
        /// The degree of the polynomial.
        /// </param>
        public Poly(int degree)
        {
            this.Coef = new double[degree + 1];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Poly"/> class from an array of complex roots.
        /// </summary>
        /// <param name="a">
        /// An array whose first element holds the overall coefficient in its real part and whose remaining
        /// elements are complex roots. Roots with a NaN part or a negative imaginary part are ignored.
        /// </param>
        /// <remarks>
        /// This constructor reconstructs a polynomial with real coefficients from its complex roots.
        /// Every root with a positive imaginary part contributes a quadratic factor that also contains its
        /// conjugate, every real root contributes a linear factor.
        /// </remarks>
        public Poly(Complex[] a)
        {
            // The product starts as the constant a[0].re. An empty array throws on this index.
            var p = new Poly(0);
            p.Coef[0] = a[0].re;
            for (var i = 1; i < a.Length; i++)
            {
                if (double.IsNaN(a[i].re) || double.IsNaN(a[i].im))
                {
                    continue;
                }

                // A root x + iy with y > 0 stands for the pair x ± iy, giving t^2 - 2x t + (x^2 +
                // y^2); for 1 + 2i that is t^2 - 2t + 5. Its conjugate has y < 0 and is skipped,
                // so a root listed without its positive-imaginary partner is lost.
                if (a[i].im > 0)
                {
                    var pp = new Poly(2);
                    double x = a[i].re, y = a[i].im;
                    pp.Coef[0] = (x * x) + (y * y);
                    pp.Coef[1] = -2 * x;
                    pp.Coef[2] = 1;
                    p *= pp;
                }
                else if (a[i].im == 0)
                {
                    var pp = new Poly(1);
                    pp.Coef[0] = -a[i].re;
                    pp.Coef[1] = 1;
                    p *= pp;
                }
            }

            // Trims leading zeros, so an overall coefficient of zero collapses the result to the
            // degree-0 zero polynomial.
            p.Resize();
            this.Coef = p.Coef;
        }

        /// <summary>
        /// Returns the determinant of a matrix of polynomials.
        /// </summary>
        /// <param name="polys">
        /// A matrix of <see cref="Poly"/> indexed by two indices for the row and column.
        /// </param>
        /// <returns>
        /// A <see cref="Poly"/> equal to the determinant of <paramref name="polys"/>
        /// </returns>
        public static Poly Det(Poly[,] polys)
        {
            // Cofactor expansion along row 0. The matrix is taken to be square, with n one less
            // than its size. An empty matrix gives n = -1 and returns null.
            int n = polys.GetUpperBound(0);
            if (n == 0)
            {
                // A 1x1 matrix returns its element itself, not a copy.
                return polys[0, 0];
            }

            Poly ret = null;
            for (var i = 0; i <= n; i++)
            {
                // ReSharper disable once CompareNonConstrainedGenericWithNull
                if (polys[0, i] != null)
                {
                    // A null entry counts as zero and its cofactor is skipped. The minor drops row
                    // 0 and column i.
                    var minor = new Poly[n, n];
                    for (int j = 0, jm = 0; j <= n; j++)
                    {
                        if (j == i)
                        {
                            continue;
                        }

                        for (var k = 1; k <= n; k++)
                        {
                            minor[k - 1, jm] = polys[k, j];
                        }

                        jm++;
                    }

                    // Signs alternate +, -, + along the row. ret starts null and + treats null as
                    // zero, so a row of nulls yields null.
                    ret += (((i & 1) == 0) ? 1.0 : -1.0) * polys[0, i] * Det(minor);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns a deep copy of the polynomial.
        /// </summary>
        /// <returns>
        /// A <see cref="Poly"/> containing a deep copy of this polynomial.
        /// </returns>
        public Poly Clone()
        {
            var p = new Poly(this.Degree);
            for (var i = 0; i < this.Coef.Length; i++)
            {
                p.Coef[i] = this.Coef[i];
            }

            return p;
        }

        /// <summary>
        /// Changes the degree of the polynomial to a specified value. This may change the length of the coefficients 
        /// array.
        /// </summary>
        /// <param name="degree">
        /// The degree of the resized polynomial.
        /// </param>
        /// <remarks>
        /// If the length of the coefficients array needs to be changed, the old array is copied to the new one.
        /// </remarks>
        public void Resize(int degree)
        {
            // Keeping the same degree returns early, so Coef stays the same array.
            if (degree == this.Degree)
            {
                return;
            }

            // Growing pads the new top slots with zeros. Shrinking drops the higher coefficients.
            var p = new double[degree + 1];
            for (var i = 0; i < p.Length && i < this.Coef.Length; i++)
            {
                p[i] = this.Coef[i];
            }

            this.Coef = p;
        }

        /// <summary>
        /// Adjusts the degree of the polynomial to be the minimum possible value without loss of the highest order
        /// non-zero coefficient.
        /// </summary>
        /// <remarks>
        /// This may change the length of the coefficients array.
        /// </remarks>
        public void Resize()
        {
            int n;
            // The scan stops at index 0, so the zero polynomial keeps one coefficient. {1, 2, 0,
            // 0} becomes degree 1.
            for (n = this.Coef.Length - 1; n > 0; n--)
            {
                if (this.Coef[n] != 0)
                {
                    break;
                }
            }

            this.Resize(n);
        }

        /// <summary>
        /// Gets the degree of the polynomial. This is the same as <code>Coef.Length - 1</code>.
        /// </summary>
        public int Degree
        {
            get
            {
                // Counts any zero top slots too; it is the true degree only after Resize().
                return this.Coef.Length - 1;
            }
        }

        /// <summary>
        /// Returns the polynomial in which the signs of the odd-order coefficients are reversed.
        /// </summary>
        /// <returns>
        /// A <see cref="Poly"/> containing the polynomial in which the signs of the odd-order coefficients are
        /// reversed.
        /// </returns>
        public Poly Neg()
        {
            var ret = new Poly(this.Degree);
            for (var i = 0; i < this.Coef.Length; i++)
            {
                // Gives p(-x): 1 + 2x + 3x^2 becomes 1 - 2x + 3x^2.
                ret.Coef[i] = ((i & 1) == 0) ? this.Coef[i] : -this.Coef[i];
            }

            return ret;
        }

        /// <summary>
        /// Evaluates the polynomial at a complex point.
        /// </summary>
        /// <param name="x">
        /// The complex point to evaluate.
        /// </param>
        /// <returns>
        /// A <see cref="Complex"/> containing the value of the polynomial at <paramref name="x"/>.
        /// </returns>
        public Complex Eval(Complex x)
        {
            Complex pt = default(Complex);
            // Horner's rule from the top coefficient down: 1 + 2x + 3x^2 at x = 2 is ((3)·2 + 2)·2
            // + 1 = 17.
            for (var i = this.Degree; i >= 0; i--)
            {
                pt = (x * pt) + this.Coef[i];
            }

            return pt;
        }

        /// <summary>
        /// Evaluates the polynomial at a real point.
        /// </summary>
        /// <param name="x">
        /// The real value to evaluate.
        /// </param>
        /// <returns>
        /// A <see cref="double"/> containing the value of the polynomial at point <paramref name="x"/>.
        /// </returns>
        public double Eval(double x)
        {
            var pt = 0.0;
            // Same Horner scheme as the complex overload.
            for (var i = this.Degree; i >= 0; i--)
            {
                pt = (x * pt) + this.Coef[i];
            }

            return pt;
        }

        /// <summary>
        /// Defines addition of two polynomials.
        /// </summary>
        /// <param name="a">
        /// The first operand.
        /// </param>
        /// <param name="b">
        /// The second operand.
        /// </param>
        /// <returns>
        /// A <see cref="Poly"/> containing the sum of the polynomials.
        /// </returns>
        /// <remarks>
        /// Clones the other if one of the operands is null and the other is not.
        /// Returns null if both operands are null.
        /// </remarks>
        public static Poly operator +(Poly a, Poly b)
        {
            // ReSharper disable once CompareNonConstrainedGenericWithNull
            if (a == null)
            {
                // ReSharper disable once CompareNonConstrainedGenericWithNull
                return b == null ? null : b.Clone();
            }

            // ReSharper disable once CompareNonConstrainedGenericWithNull
            if (b == null)
            {
                // Null stands for the zero polynomial. The copy keeps the result from sharing a
                // coefficient array with an operand.
                return a.Clone();
            }

            // The sum is not trimmed, so x + (-x) stays degree 1 with zero coefficients.
            var c = new Poly(Math.Max(a.Degree, b.Degree));
            int i;
            for (i = 0; i < a.Coef.Length; i++)
            {
                c.Coef[i] = a.Coef[i];
            }

            for (i = 0; i < b.Coef.Length; i++)
            {
                c.Coef[i] += b.Coef[i];
            }

            return c;
        }

        /// <summary>
        /// Defines subtraction of two polynomials.
        /// </summary>
        /// <param name="a">
        /// The first operand.
        /// </param>
        /// <param name="b">
        /// The second operand.
        /// </param>
        /// <returns>
        /// A <see cref="Poly"/> containing a - b.
        /// </returns>
        public static Poly operator -(Poly a, Poly b)
        {
            // A null b returns a copy of a, or null when both are null.
            if (b == null)
            {
                return a == null ? null : a.Clone();
            }

            // Starts from -b and adds a; a null a gives -b alone. Like +, the result is not
            // trimmed.
            var c = new Poly(Math.Max(a == null ? 0 : a.Degree, b.Degree));
            int i;
            for (i = 0; i < b.Coef.Length; i++)
            {
                c.Coef[i] = -b.Coef[i];
            }

            // ReSharper disable once CompareNonConstrainedGenericWithNull
            if (a == null)
            {
                return c;
            }

            for (i = 0; i < a.Coef.Length; i++)
            {
                c.Coef[i] += a.Coef[i];
            }

            return c;
        }

        /// <summary>
        /// Defines multiplication of two polynomials.
        /// </summary>
        /// <param name="a">
        /// The first operand.
        /// </param>
        /// <param name="b">
        /// The second operand.
        /// </param>
        /// <returns>
        /// A <see cref="Poly"/> containing the product of the operands.
        /// </returns>
        public static Poly operator *(Poly a, Poly b)
        {
            // Null acts as the zero polynomial, so a product with it is null.
            if (a == null || b == null)
            {
                return null;
            }

            var p = new Poly(a.Degree + b.Degree);
            for (var i = 0; i < a.Coef.Length; i++)
            {
                for (var j = 0; j < b.Coef.Length; j++)
                {
                    p.Coef[i + j] += a.Coef[i] * b.Coef[j];
                }
            }

            // Unlike + and -, the product is trimmed to its true degree.
            p.Resize();
            return p;
        }

        /// <summary>
        /// Divides two polynomials. The result may be fractional.
        /// </summary>
        /// <param name="num">
        /// The numerator polynomial.
        /// </param>
        /// <param name="den">
        /// The denominator polynomial.
        /// </param>
        /// <param name="rem">
        /// Upon return contains the remainder polynomial. If the quotient is a polynomial, then <code>rem = 0</code>.
        /// </param>
        /// <returns>
        /// Upon return contains the quotient polynomial. If the result of the division is not a polynomial, then that
        /// polynomial is returned in the two parameters, one of which is the quotient, and the other is remainder.
        /// </returns>
        public static Poly Div(Poly num, Poly den, out Poly rem)
        {
            if (num == null || den == null)
            {
                rem = null;
                return null;
            }

            // A numerator of lower degree gives a zero quotient and a copy of the numerator as
            // remainder.
            if (den.Degree > num.Degree)
            {
                rem = new Poly(num.Degree);
                Array.Copy(num.Coef, rem.Coef, num.Coef.Length);
                return new Poly(0);
            }

            var quot = new Poly(num.Degree - den.Degree);
            int i;
            int j;
            // A constant divisor scales every coefficient and leaves a zero remainder. A zero
            // constant gives infinities or NaN.
            if (den.Degree == 0)
            {
                for (i = quot.Degree; i >= 0; i--)
                {
                    quot.Coef[i] = num.Coef[i] / den.Coef[0];
                }

                rem = new Poly(0);
            }
            else
            {
                // Long division: the remainder starts as a copy of the numerator, and each step
                // cancels its current top coefficient with a multiple of the divisor. For (x^2 -
                // 1) / (x - 1), coefficients {-1, 0, 1} over {-1, 1}, the quotient is {1, 1}, that
                // is x + 1, and the remainder ends as {0}.
                rem = new Poly(num.Degree);
                Array.Copy(num.Coef, rem.Coef, num.Coef.Length);
                // The divisor must already be trimmed. A zero in its top slot divides by zero and
                // fills the result with infinities or NaN.
                var denLeading = den.Coef[den.Degree];
                for (i = num.Degree, j = quot.Degree; j >= 0; i--, j--)
                {
                    double factor;

                    var t = rem.Coef[i];
                    quot.Coef[j] = factor = t / denLeading;
                    for (int ii = den.Degree, jj = i; ii >= 0; ii--, jj--)
                    {
                        rem.Coef[jj] -= factor * den.Coef[ii];
                    }
                }

                // Only the slots below the divisor's degree can still hold a remainder, so the
                // rest are dropped. The kept part is not trimmed and may hold rounding residue
                // instead of exact zeros.
                rem.Resize(den.Degree - 1);
            }

            return quot;
        }

        /// <summary>
        /// Divides a polynomial by another. Identical to <code>Poly.Div(a, b, out _)</code>.
        /// </summary>
        /// <param name="a">
        /// The numerator polynomial.
        /// </param>
        /// <param name="b">
        /// The denominator polynomial.
        /// </param>
        /// <returns>
        /// The quotient polynomial.
        /// </returns>
        public static Poly operator /(Poly a, Poly b)
        {
            // The remainder is discarded.
            Poly q;
            return Div(a, b, out q);
        }

        /// <summary>
        /// Divides a polynomial by a scalar.
        /// </summary>
        /// <param name="a">
        /// The numerator polynomial.
        /// </param>
        /// <param name="b">
        /// Denominator, a scalar.
        /// </param>
        /// <returns>
        /// The quotient polynomial.
        /// </returns>
        public static Poly operator /(Poly a, double b)
        {
            // a must not be null. Dividing by zero yields infinities or NaN in every coefficient.
            var q = new Poly(a.Degree);
            for (var i = a.Degree; i >= 0; i--)
            {
                q.Coef[i] = a.Coef[i] / b;
            }

            return q;
        }

        /// <summary>
        /// Multiplies a polynomial by a scalar.
        /// </summary>
        /// <param name="a">
        /// The polynomial.
        /// </param>
        /// <param name="b">
        /// The scalar.
        /// </param>
        /// <returns>
        /// The product.
        /// </returns>
        public static Poly operator *(Poly a, double b)
        {
            // Multiplying by zero returns null, which + and - treat as the zero polynomial.
            // Callers using the result directly must handle null.
            if (a == null || b == 0)
            {
                return null;
            }

            var c = new Poly(a.Degree);
            for (var i = 0; i < a.Coef.Length; i++)
            {
                c.Coef[i] = a.Coef[i] * b;
            }

            return c;
        }

        /// <summary>
        /// Multiplies a scalar by a polynomial.
        /// </summary>
        /// <param name="a">
        /// The scalar.
        /// </param>
        /// <param name="b">
        /// The polynomial.
        /// </param>
        /// <returns>
        /// The product.
        /// </returns>
        public static Poly operator *(double a, Poly b)
        {
            // Same rule as the other scalar product: zero or null gives null.
            if (a == 0 || b == null)
            {
                return null;
            }

            var c = new Poly(b.Degree);
            for (var i = 0; i < b.Coef.Length; i++)
            {
                c.Coef[i] = a * b.Coef[i];
            }

            return c;
        }

        /// <summary>
        /// Factors the polynomial into the coefficient and the complex roots of the polynomial.
        /// </summary>
        /// <returns>
        /// An array whose first element holds the leading coefficient of the polynomial in its real part;
        /// the remaining elements are the complex roots of the polynomial.
        /// </returns>
        public Complex[] Factor()
        {
            // No trimming here, so Coef[n - 1] is the leading coefficient only if the polynomial
            // was resized first. Only elements 1 onward of the root array are used; element 0
            // carries that coefficient, matching what the Complex[] constructor expects.
            var n = this.Coef.Length;
            var f = new Complex[n];
            var cmpl = new Complex[n];
            Dsp.ZrootsHqr(this.Coef, n - 1, cmpl);
            f[0].re = this.Coef[n - 1];
            for (var i = 1; i < n; i++)
            {
                f[i] = cmpl[i];
            }

            return f;
        }

        /// <summary>
        /// Elementwise polynomial differentiation.
        /// </summary>
        /// <remarks>
        /// The derivative of a zero polynomial is defined as the zero polynomial.
        /// </remarks>
        /// <returns>
        /// A <see cref="Poly"/> containing the derivative of the polynomial.
        /// </returns>
        public Poly Derivative()
        {
            var deg = this.Degree;
            // A constant or zero polynomial gives the degree-0 zero polynomial; 1 + 2x + 3x^2
            // gives 2 + 6x.
            var d = new Poly(deg > 0 ? deg - 1 : 0);
            for (var i = 1; i <= deg; i++)
            {
                d.Coef[i - 1] = this.Coef[i] * i;
            }

            return d;
        }

        /// <summary>
        /// Returns the roots of the polynomial.
        /// </summary>
        /// <returns>
        /// A <see cref="Complex[]"/> containing the roots of the polynomial. The first element of the returned array
        /// contains the overall polynomial coefficient.
        /// </returns>
        /// <remarks>
        /// Only roots with a non-negative real part are returned; roots with a negative real part are dropped.
        /// </remarks>
        public Complex[] Roots()
        {
            // This trims the instance itself, so callers see a shorter Coef afterwards.
            this.Resize();
            if (this.Degree == 0)
            {
                // A constant has no roots. The single element is left zero rather than holding the
                // constant.
                return new Complex[1];
            }

            int i;
            int j;
            var n = this.Coef.Length;
            var g = new Complex[n];
            Dsp.ZrootsHqr(this.Coef, n - 1, g);
            // size counts slot 0 plus every root with a non-negative real part. Roots 1 and -2 of
            // a quadratic give an array of length 2.
            var size = n;
            for (i = 1; i < n; i++)
            {
                if (g[i].re < 0)
                {
                    size--;
                }
            }

            var r = new Complex[size];
            for (i = j = 1; i < n; i++)
            {
                if (g[i].re >= 0)
                {
                    r[j++] = g[i];
                }
            }

            // Set last because the copy loop fills only from slot 1.
            r[0] = new Complex(this.Coef[n - 1], 0);
            return r;
        }
    }
}
