/*
 * Builds the IF offset grids used for LO nulling at 1400 MHz, along with the factories that create
 * them.
 */
using System;
namespace Agilent.NewCalibration.Receiver
{

    [Serializable]
    internal class IF1400MHzLoNullData : LoNullingData
    {
        /// <summary>
        /// C# runs field initializers before the base constructor calls ConfigueFrequencies, so the
        /// grid build sees 1 kHz here.
        /// </summary>
        double specialStep = 1e+3;
        internal IF1400MHzLoNullData()
        {
        }

        /// <summary>
        /// Walks a 5 MHz grid from -25 MHz. Each time the grid reaches the next multiple of 25 MHz
        /// from 0 upward, it first inserts a point 1 kHz below that multiple without advancing the
        /// grid. The 28 slots, round(115 / 5) + 5, hold the 24 grid points from -25 to 90 MHz plus
        /// -0.001, 24.999, 49.999 and 74.999 MHz, all in ascending order.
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
    internal class IF1400MHzLoNullDataField : IF1400MHzLoNullData
    {
        internal IF1400MHzLoNullDataField()
        {
        }

        /// <summary>
        /// Gives five points, -25, 0, 25, 50 and 75 MHz, because 115 / 25 = 4.6 rounds to 5; 90 MHz
        /// is not included.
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


    internal class LoNull1400DataFatory : LoNullDataFatory
    {
        internal override LoNullingData CreateLoNulling()
        {
            return new IF1400MHzLoNullData();
        }
    }

    internal class LoNull1400FieldDataFatory : LoNullDataFatory
    {
        internal override LoNullingData CreateLoNulling()
        {
            return new IF1400MHzLoNullDataField();
        }
    }
}
