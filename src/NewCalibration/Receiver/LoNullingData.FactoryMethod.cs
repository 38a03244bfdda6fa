/*
 * Base table of IF offset frequencies paired with complex I/Q adjustments. A subclass supplies the
 * frequency grid through ConfigueFrequencies, which the constructor calls before zero-filling one
 * adjustment per frequency. Query then interpolates linearly between neighbouring entries, and
 * each factory subclass returns a new concrete table.
 */
using System;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;

namespace Agilent.NewCalibration.Receiver
{


    [Serializable]
    internal abstract class LoNullingData
    {
        internal double[] Frequencis;
        internal Complex[] Adjustment;
        internal abstract void ConfigueFrequencies();
        internal int DataNumbers
        {
            get { return  Frequencis == null ? 0 : Frequencis.Length; }
        }
        /// <summary>
        /// The virtual call runs before any derived constructor body, so overrides can rely only on
        /// field initializers.
        /// </summary>
        internal LoNullingData()
        {
            Frequencis = null;
            Adjustment = null;
            ConfigueFrequencies();
            ResetAdjusetmentToDefault();
        }
        internal Complex Query(double LoOffsetFrequency)
        {
            Complex result = 0;
            if (Frequencis == null || Adjustment == null) return result;
            int index = this.SearchIndexInOffset(LoOffsetFrequency);
            if (index < 0 || index >= DataNumbers) return result;
            result = this.CalcutelateAdjustment(LoOffsetFrequency, index);
            return result;
        }

        /// <summary>
        /// Allocates the array when it is missing, then zeroes it; an existing array keeps its own
        /// length.
        /// </summary>
        internal void ResetAdjusetmentToDefault()
        {
            if (Adjustment == null && DataNumbers > 0)
            {
                Adjustment = new Complex[DataNumbers];
            }
            if (Frequencis != null && Adjustment != null)
            {
                for (int i = 0; i < Adjustment.Length; i++)
                {
                    Adjustment[i] = 0;
                }
            }
        }

        /// <summary>
        /// Interleaves real and imaginary parts, so N adjustments give 2N values: re0, im0, re1,
        /// im1 and so on.
        /// </summary>
        internal double[] ToDoubleArray()
        {
            if (Adjustment == null || DataNumbers <= 0) return null;
            double[] adjust = new double[DataNumbers * 2];
            for (int i = 0, j = 0; i < DataNumbers; i++)
            {
                adjust[j++] = Adjustment[i].re;
                adjust[j++] = Adjustment[i].im;
            }
            return adjust;
        }
        #region overload
        public override string ToString()
        {
            if (DataNumbers <= 0) return string.Empty;
            System.Text.StringBuilder builder = new System.Text.StringBuilder(DataNumbers + 1);
            builder.AppendLine("\n");
            for (int i = 0; i < DataNumbers; i++)
            {
                builder.AppendLine(string.Format("{0:F}, {1:F}, {2:F},", Frequencis[i], Adjustment[i].re, Adjustment[i].im));
            }
            return builder.ToString();
        }
        #endregion


        #region virtual

        protected virtual Complex CalcutelateAdjustment(double ifOffset, int index)
        {

            // Linear interpolation from entry index toward index + 1. With frequencies 0 and 25
            // MHz and adjustments (0, 0) and (100, 50), an offset of 10 MHz yields (40, 20).
            double offset = ifOffset - Frequencis[index];
            double deltaOffset = Frequencis[index + 1] - Frequencis[index];
            Complex adjustment = Adjustment[index] + offset * (Adjustment[index + 1] - Adjustment[index]) / deltaOffset;
            return adjustment;
        }

        #endregion

        #region private
        private string ToString(double offset, Complex adjust)
        {
            return string.Format("{0:F}, {1:F}, {2:F},", offset, adjust.re, adjust.im);
        }
        /// <summary>
        /// Advances to the first frequency not below the offset, stopping at the last entry, then
        /// steps back one. For an ascending grid this gives Frequencis[i] &lt; offset &lt;=
        /// Frequencis[i + 1] within the range. Offsets beyond either end map to the first or last
        /// pair, which Query then extrapolates linearly.
        /// </summary>
        private int SearchIndexInOffset(double ifOffset)
        {
            int i = 0;
            while (ifOffset > Frequencis[i] && i < Frequencis.Length - 1) i++;
            if (i > 0) i--;
            return i;
        }
        #endregion
    }



    internal abstract class LoNullDataFatory
    {
        internal abstract LoNullingData CreateLoNulling();

    }
}
