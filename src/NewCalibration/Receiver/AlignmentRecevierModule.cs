namespace Agilent.NewCalibration.Receiver
{
    using System;

    using Agilent.Instrument;

    /// <summary>
    /// The alignment receiver module.
    /// </summary>
    public class AlignmentRecevierModule
    {
        /// <summary>
        /// The pxa.
        /// </summary>
        private InstrumentOperate PXA;

        /// <summary>
        /// The m_ center frq.
        /// </summary>
        private double m_CenterFrq = 300.0e6;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlignmentRecevierModule"/> class.
        /// </summary>
        /// <param name="operate">
        /// The operate.
        /// </param>
        internal AlignmentRecevierModule(InstrumentOperate operate)
        {
            this.PXA = operate;
        }

        /// <summary>
        /// The inital lo nulling set up.
        /// </summary>
        internal void InitalLoNullingSetUp()
        {
            this.PXA.SAModeSetUp();
            this.PXA.ModeDefault();

            // 300 MHz matches the default of m_CenterFrq. Marker 1 is placed on the same frequency
            // so it reads the level at the centre. Setting CenterFrq later does not move the
            // marker.
            this.PXA.CenterFrq(300.0e6);
            this.PXA.Span(1e6);
            this.PXA.AvgNum = 5;
            this.PXA.Attenuation = 40;
            this.PXA.RefLevel = 30;

            this.PXA.SetMakerXValue(1, 300.0e6);
            this.PXA.MakerOn(1);
            this.PXA.Continue(false);
        }

        /// <summary>
        /// The get feed through.
        /// </summary>
        /// <returns>
        /// The System.Double.
        /// </returns>
        public double GetFeedThrough()
        {
            double FeedThrough = 0;
            int MarkerNumber = 1;
            bool IsOverLoad = false;
            this.PXA.Single();
            FeedThrough = this.PXA.ReadMakerAmplitude(MarkerNumber);
            IsOverLoad = this.PXA.ReadADCOverload();

            // An overload raises attenuation by 5 only for later sweeps. The value returned is
            // still the overloaded reading, so callers repeat the call to get one taken at the new
            // setting. Nothing here caps the attenuation.
            if (IsOverLoad)
            {
                this.PXA.Attenuation = this.PXA.Attenuation + 5;
            }

            return FeedThrough;
        }

        /// <summary>
        /// Gets or sets the center frq.
        /// </summary>
        internal double CenterFrq
        {
            get
            {
                return this.m_CenterFrq;
            }

            set
            {
                // The instrument is set first, so if that call throws, the stored value is left
                // unchanged.
                this.PXA.CenterFrq(value);
                this.m_CenterFrq = value;
            }
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        public InstrumentOperate Setting
        {
            get
            {
                return this.PXA;
            }
        }
    }
}
