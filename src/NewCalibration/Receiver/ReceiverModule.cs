/*
 * Wraps a Register_Analyzer downconverter so LO-nulling calibration can pick an IF path, set the
 * second LO, load the four nulling DACs and set IF attenuation. Each operation first stores values
 * in Register_Analyzer fields and then calls one write method to apply them. LO2_PLL_value and
 * DAC_value are static arrays, so every instance shares them. IF attenuation settings come from an
 * IFAttP1 table created in the constructor.
 */
using Agilent.NPIM943X.Downconverter;
using Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Agilent.Instrument;

namespace Agilent.NewCalibration.Receiver
{
    public class ReceiverModule
    {

        Register_Analyzer mDownconvertor = null;


        internal Register_Analyzer Downconvertor
        {
            get { return mDownconvertor; }
        }

        /// <summary>
        /// Exposed in Hz but stored in MHz as a decimal in a static array. Setting it only stores
        /// the value; SetSecondLoFrequecy applies it.
        /// </summary>
        public double SecondLoFrequecy
        {
            get
            {
                return (double)Register_Analyzer.LO2_PLL_value[0] * 1e6;
            }
            set
            {
                Register_Analyzer.LO2_PLL_value[0] = (decimal)(value / 1e6);
            }

        }


        public ReceiverModule(Register_Analyzer Analyzer_Reg)
        {
            mDownconvertor = Analyzer_Reg;
            IFAttenuatorConfigration = new IFAttP1();
        }
        public void SetSecondLoFrequecy()
        {
            mDownconvertor.LO2_PLL_Output_set();
        }

        /// <summary>
        /// Only selects the IF path for the given frequency.
        /// </summary>
        internal void InitialLONulling(IfFrequencies IFFreq)
        {
            // initial instrument
            ChooseIFFreuqncyPath(IFFreq);
        }

        /// <summary>
        /// DAC_value is filled in reverse order, with Qp, Qn, In and Ip in slots 0 to 3. All four
        /// slots are set before any DAC_Write, and each DAC_Write sends one slot.
        /// </summary>
        internal void Set2ndLoNUllDac(int Ip, int In, int Qp, int Qn)
        {
            Register_Analyzer.DAC_value[0] = Qp;
            Register_Analyzer.DAC_value[1] = Qn;
            Register_Analyzer.DAC_value[2] = In;
            Register_Analyzer.DAC_value[3] = Ip;
            mDownconvertor.DAC_Write(0);
            mDownconvertor.DAC_Write(1);
            mDownconvertor.DAC_Write(2);
            mDownconvertor.DAC_Write(3);
        }

        /// <summary>
        /// Only SetDownConverterIFAtt updates this; calling SetIFAtt(index) directly leaves it
        /// unchanged.
        /// </summary>
        public int IfAttIndex = 0;
        /// <summary>
        /// The shift halves PostAtt before it reaches AT27, so 7 becomes 3. RfAtten_Write then
        /// applies both values.
        /// </summary>
        internal void SetIFAtt(int PreIFAtt, int PostAtt)
        {
            mDownconvertor.AT3 = (uint)PreIFAtt;
            mDownconvertor.AT27 = (uint)(PostAtt >> 1);
            mDownconvertor.RfAtten_Write();
        }

        public void SetIFAtt(int index)
        {
            AbstractIFAttenuator.IfAttenSetting setting =IFAttenuatorConfigration.QueryIfAttenSetting(index);
            SetIFAtt(setting.PreAtt, setting.PostAtt);
        }
        internal void SetDownConverterIFAtt(int index)
        {
            IfAttIndex = index;
            SetIFAtt(index); 
        }
        /// <summary>
        /// Sets the path switches and filter, stores the matching second LO value and writes the RF
        /// control register. The LO value still needs SetSecondLoFrequecy to be applied. The 300
        /// MHz branch, which any other value also takes, leaves IF2ndFilter_Num unchanged.
        /// </summary>
        internal void ChooseIFFreuqncyPath(IfFrequencies IfFreq)
        {
            double SecondLoFrequecy = 0.0;

            if (IfFreq == IfFrequencies._1400MHz)
            {
                SecondLoFrequecy = 1400 * 1e6;
                mDownconvertor.SW_7_8_Num = 1;
                mDownconvertor.SW_9_10_Num = 1;
                mDownconvertor.IF2ndFilter_Num = 1;
            }
            else if (IfFreq == IfFrequencies._2000MHz)
            {
                SecondLoFrequecy = 2000 * 1e6;
                mDownconvertor.SW_7_8_Num = 1;
                mDownconvertor.SW_9_10_Num = 1;
                mDownconvertor.IF2ndFilter_Num = 0;
            }
            else
            {
                SecondLoFrequecy = 300 * 1e6;
                mDownconvertor.SW_7_8_Num = 0;
                mDownconvertor.SW_9_10_Num = 0;
            }
            this.SecondLoFrequecy = SecondLoFrequecy;
            mDownconvertor.RfControl_Write();
        }

        /************************************************************
		 * private member variables
		 ***********************************************************/
        #region private member variables

        private AbstractIFAttenuator mIFAttenuator;

        
        #endregion // private member variables

        #region properties

       
        /// <summary>
        /// Set once in the constructor to an IFAttP1; SetIFAtt(index) looks its settings up here.
        /// </summary>
        internal AbstractIFAttenuator IFAttenuatorConfigration
        {
            get
            {
                return mIFAttenuator;
            }
            private set
            {
                mIFAttenuator = value;
            }
        }

        /// <summary>
        /// Returns 1400 MHz whatever path ChooseIFFreuqncyPath last selected.
        /// </summary>
        internal IfFrequencies CurrentIFFrequency
        {
            get
            {
                return IfFrequencies._1400MHz;
            }
        }
        #endregion  // properties
    }
}
