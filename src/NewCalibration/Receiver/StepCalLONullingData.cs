/*
 * Three-point LO nulling table at offsets of -25, 0 and 25 MHz, each shifted by one fixed amount,
 * with a factory that builds it.
 */
using System;

namespace Agilent.NewCalibration.Receiver
{
    [Serializable]
    internal class StepCalLoNullData : LoNullingData
    {

        internal StepCalLoNullData()
        {
        }

        internal override void ConfigueFrequencies()
        {

            this.Frequencis = new double[3] {  -25e6, 0,  25e6 };
            // The same shift is added to every point, so the spacing stays 25 MHz.
            double offset = 1.4901161193847656;
            for (int i = 0; i < Frequencis.Length; i++)
            {
                Frequencis[i] = Frequencis[i] + offset;
            }
        }
    }

    internal class StepCalLoNullDataFatory : LoNullDataFatory
    {
        internal override LoNullingData CreateLoNulling()
        {
            return new StepCalLoNullData();
        }
    }


}
