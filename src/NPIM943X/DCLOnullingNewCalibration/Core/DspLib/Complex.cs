namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib
{
    using System;

    /// <summary>
    /// A complex number with public real and imaginary parts.
    /// </summary>
    [Serializable]
    public struct Complex
    {
        /// <summary>
        /// The real part.
        /// </summary>
        public double re;

        /// <summary>
        /// The imaginary part.
        /// </summary>
        public double im;

        public Complex(double re, double im)
        {
            this.re = re;
            this.im = im;
        }

        public static implicit operator Complex(double d)
        {
            return new Complex(d, 0);
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.re + b.re, a.im + b.im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.re - b.re, a.im - b.im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            return new Complex((a.re * b.re) - (a.im * b.im), (a.re * b.im) + (a.im * b.re));
        }

        public static Complex operator /(Complex a, Complex b)
        {
            double den = (b.re * b.re) + (b.im * b.im);
            return new Complex(((a.re * b.re) + (a.im * b.im)) / den, ((a.im * b.re) - (a.re * b.im)) / den);
        }

        /// <summary>
        /// The modulus.
        /// </summary>
        public double Mag()
        {
            return Math.Sqrt((this.re * this.re) + (this.im * this.im));
        }

        /// <summary>
        /// The principal square root: its real part is not negative, and on the negative real
        /// axis the root lies on the positive imaginary axis.
        /// </summary>
        public static Complex Sqrt(Complex z)
        {
            double m = z.Mag();
            double r = Math.Sqrt(0.5 * (m + Math.Abs(z.re)));
            if (r == 0.0)
            {
                return new Complex(0, 0);
            }

            double i = z.im / (2.0 * r);
            return (z.re >= 0.0) ? new Complex(r, i) : new Complex(Math.Abs(i), (z.im >= 0.0) ? r : -r);
        }
    }
}
