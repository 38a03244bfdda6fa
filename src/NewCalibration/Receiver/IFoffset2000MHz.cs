/*
 * Defines the 2000 MHz IF offset grids for LO nulling and the factories that return new instances
 * of them. The grids have the same values as the 1400 MHz variant.
 */
using System;
namespace Agilent.NewCalibration.Receiver
{


    [Serializable]
    internal class IF2000MHzLoNullData : LoNullingData
    {
        /// <summary>
        /// This is set during field initialisation, which comes before the base constructor calls
        /// ConfigueFrequencies, so the grid build sees 1 kHz and not 0.
        /// </summary>
        double specialStep = 1e+3;
        internal IF2000MHzLoNullData()
        {
        }

        /// <summary>
        /// Index j advances the 5 MHz grid and k tracks the 25 MHz marks starting at 0. On reaching
        /// a mark, the loop emits the mark minus 1 kHz and repeats the same grid point next. This
        /// gives -25 … -5, -0.001, 0, 5 … 24.999, 25 … ending at 90 MHz, for 28 values.
        /// </summary>
        internal override void ConfigueFrequencies()
        {
            double startF = -25e6;
            double stepF = 5e6;
            double startStepF = 25e6;
            double stopF = 90e6;
            int size = (int)Math.Round((stopF - startF) / stepF) + 5;
            this.Frequencis = new double[size];
            for (int i = 0, j = 0, k = 0; i < Frequencis.Length; i++)
            {
                double foffset = startF + j * stepF;
                if (Math.Abs(foffset - k * startStepF) < specialStep)
                {
                    Frequencis[i] = foffset - specialStep;
                    k++;
                }
                else
                {
                    Frequencis[i] = foffset;
                    j++;
                }

            }

        }
    }

    [Serializable]
    internal class IF2000MHzLoNullDataField : IF2000MHzLoNullData
    {
        internal IF2000MHzLoNullDataField()
        {
        }

        /// <summary>
        /// Coarse 25 MHz grid with no extra points; 4.6 rounds to 5 entries, from -25 through 75
        /// MHz.
        /// </summary>
        internal override void ConfigueFrequencies()
        {
            double startF = -25e6;
            double stepF = 25e6;
            double stopF = 90e6;
            int size = (int)Math.Round((stopF - startF) / stepF);
            this.Frequencis = new double[size];
            for (int i = 0; i < Frequencis.Length; i++)
            {
                double foffset = startF + i * stepF;
                Frequencis[i] = foffset;
            }
        }
    }


    /// <summary>
    /// Each call returns a fresh table whose adjustments are all zero.
    /// </summary>
    internal class LoNull2000DataFatory : LoNullDataFatory
    {
        internal override LoNullingData CreateLoNulling()
        {
            return new IF2000MHzLoNullData();
        }
    }
    internal class LoNull2000FieldDataFatory : LoNullDataFatory
    {
        internal override LoNullingData CreateLoNulling()
        {
            return new IF2000MHzLoNullDataField();
        }
    }

}
