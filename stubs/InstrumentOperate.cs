// Stand-in for the spectrum analyzer: there is none on this machine. Each sweep reads the
// simulated downconverter board's LO leakage (see Register_Analyzer) at the marker.
using Agilent.NPIM943X.Downconverter;

namespace Agilent.Instrument
{
    public class InstrumentOperate
    {
        private double mReading;

        public int AvgNum { get; set; }

        public int Attenuation { get; set; }

        public double RefLevel { get; set; }

        public void SAModeSetUp()
        {
        }

        public void ModeDefault()
        {
        }

        public void CenterFrq(double frequency)
        {
        }

        public void Span(double span)
        {
        }

        public void SetMakerXValue(int marker, double frequency)
        {
        }

        public void MakerOn(int marker)
        {
        }

        public void Continue(bool on)
        {
        }

        public void SetTraceType(int trace, string type)
        {
        }

        /// <summary>
        /// Takes one sweep.
        /// </summary>
        public void Single()
        {
            mReading = Register_Analyzer.LeakageDbm();
        }

        public double ReadMakerAmplitude(int marker)
        {
            return mReading;
        }

        public bool ReadADCOverload()
        {
            return mReading > RefLevel;
        }
    }
}
