// Stand-in for the downconverter board's register driver: the board is not on this machine.
// What the writes send out is what the simulated board then does, and the board leaks its second
// LO with an I/Q error that the latched nulling DACs cancel. InstrumentOperate reads that leakage.
using System;

namespace Agilent.NPIM943X.Downconverter
{
    public class Register_Analyzer
    {
        /// <summary>
        /// The second LO in MHz, entry 0.
        /// </summary>
        public static decimal[] LO2_PLL_value = new decimal[1];

        /// <summary>
        /// The four nulling DAC codes, sent by DAC_Write.
        /// </summary>
        public static int[] DAC_value = new int[4];

        public uint AT3;
        public uint AT27;
        public int SW_7_8_Num;
        public int SW_9_10_Num;
        public int IF2ndFilter_Num;

        // There is one board: what it is doing is shared by every driver instance.
        private static decimal mLoMHz;
        private static int[] mLatchedDac = new int[4];
        private static uint mIfAttenuationDb;

        public void LO2_PLL_Output_set()
        {
            mLoMHz = LO2_PLL_value[0];
        }

        public void DAC_Write(int n)
        {
            mLatchedDac[n] = DAC_value[n];
        }

        public void RfAtten_Write()
        {
            mIfAttenuationDb = AT3 + 2 * AT27;
        }

        public void RfControl_Write()
        {
        }

        /// <summary>
        /// The LO leakage at the IF output in dBm. The I/Q error, in DAC codes, follows the LO
        /// (I = LO / 10 MHz, Q = -LO / 40 MHz); slots 3 and 2 cancel I, slots 0 and 1 cancel Q.
        /// </summary>
        internal static double LeakageDbm()
        {
            double i = (double)Math.Round(mLoMHz / 10) - (mLatchedDac[3] - mLatchedDac[2]) / 2.0;
            double q = (double)Math.Round(-mLoMHz / 40) - (mLatchedDac[0] - mLatchedDac[1]) / 2.0;
            return 10 * Math.Log10(0.01 * (i * i + q * q) + 1e-9) - mIfAttenuationDb;
        }
    }
}
