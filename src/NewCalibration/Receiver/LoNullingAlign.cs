using System;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.Utility;

namespace Agilent.NewCalibration.Receiver
{
    /// <summary>
    /// A single instance is reused: UpdateDebugMessage overwrites Message before each callback.
    /// </summary>
    internal class PrintDebugInforArgs
    {
        string message;

        internal string Message
        {
            get { return message; }
            set { message = value; }
        }


    }

    /// <summary>
    /// UpdateProgress adds progessInter to progress once per measured offset, so 20 offsets with a
    /// step of 5 advance progress by 100.
    /// </summary>
    internal class updateProgressArgs
    {
        double progess;
        double progessStep;

        internal double progress
        {
            get { return progess; }
            set { progess = value; }
        }
        internal double progessInter
        {
            get { return progessStep; }
            set { progessStep = value; }
        }
    }

    internal delegate void PrintDebugInfor(PrintDebugInforArgs args);

    internal delegate void UpdateProgress(updateProgressArgs args);

    /// <summary>
    /// SearchAndMeasure relies on this order. It increments the state after each trial and treats
    /// moving past AdjustNegI as the end of a round of four trials.
    /// </summary>
    internal enum AdjustStatus
    {
        AdjustPosQ,
        AdjustNegQ,
        AdjustPosI,
        AdjustNegI
    }

    public class LoNullingAlign
    {
        #region private data
        ReceiverModule mReceiver;
        AlignmentRecevierModule mAlignRecevier;
        int mDefaultDacOffset = LoNullingCal.DefaultNulling;
        PropertyLimits<int> m_Limits_DACoffset;
        PropertyLimits<int> m_Limits_DAC;
        /// <summary>
        /// Starting point for every search retry in NullLo, taken from the caller of
        /// LoNullingAlignment.
        /// </summary>
        Complex AdjustIQOffset = new Complex(0, 0);
        /// <summary>
        /// Pass threshold for feedthrough readings. Searches stop once a reading is below it, and
        /// LoNullingAlignment keeps any offset whose reading is not above it.
        /// </summary>
        readonly double MaxFeedthough = -50;

        PrintDebugInforArgs printDebugInforArgs;
        updateProgressArgs mupdateProgressArgs;
        PrintDebugInfor mPrintDebugForMethod;
        UpdateProgress mUpdateProgressMethod;
        /// <summary>
        /// Frequency and Ajustment are replaced only when at least one offset passes. A run where
        /// none pass leaves the previous arrays, which are null before the first success.
        /// </summary>
        double[] mFrequency;
        Complex[] mAjustment;
        #endregion

        #region constructor
        public LoNullingAlign(ReceiverModule receiver, Agilent.Instrument.InstrumentOperate operate, int DefaultDacOffset)
        {
            mReceiver = receiver;
			mAjustment = null;
            m_Limits_DACoffset = new PropertyLimits<int>(-LoNullingCal.DefaultNulling, 21685);
            // Every DAC code written by MeasureLoFeedThrough is clipped to this range of 0 to
            // 65299.
            m_Limits_DAC = new PropertyLimits<int>(0, 65299);
            mAlignRecevier = new AlignmentRecevierModule(operate);
            this.mDefaultDacOffset = DefaultDacOffset;
        }

        #endregion

        #region external
        internal PrintDebugInforArgs PrintDebugEventArg
        {
            get { return printDebugInforArgs; }
            set { printDebugInforArgs = value; }
        }

        internal updateProgressArgs PregressArg
        {
            get { return mupdateProgressArgs; }
            set { mupdateProgressArgs = value; }
        }

        internal PrintDebugInfor PrintDebugInforMethod
        {
            get { return mPrintDebugForMethod; }
            set { mPrintDebugForMethod = value; }
        }

        internal UpdateProgress ReportProgressMethod
        {
            get { return mUpdateProgressMethod; }
            set { mUpdateProgressMethod = value; }
        }

        internal double[] Frequency
        {
            get { return this.mFrequency; }
            private set { this.mFrequency = value; }
        }
        internal Complex[] Ajustment
        {
            get { return this.mAjustment; }
            private set { this.mAjustment = value; }
        }

        /// <summary>
        /// FrquencyOffset is changed in place, with failing entries set to NaN. Feedthough_Out must
        /// be at least as long, because it receives every reading by index. Returns the number of
        /// kept offsets, or 0 when none passed.
        /// </summary>
        public int LoNullingAlignment(IfFrequencies IFFreq, double[] FrquencyOffset, Complex IQOffset, ref double[] Feedthough_Out)
        {
            int totalLoNuliingPointNumber = 0;

            this.AdjustIQOffset = IQOffset;
            //============Initial Setup=================
            Setup(IFFreq);
            
            Complex[] ajustMent = new Complex[FrquencyOffset.Length];
            double FeedThrough = 0;

            double offset = 0;
            double startIFFrquency;
            // Offsets are relative to the nominal IF. For example, 1400 MHz with an offset of -1
            // kHz tunes the second LO to 1399.999 MHz.
            switch (IFFreq)
            {
                case IfFrequencies._1400MHz:
                    startIFFrquency = 1400.0e6;
                    break;
                case IfFrequencies._300MHz:
                    startIFFrquency = 300.0e6;
                    break;
                default:
                    startIFFrquency = 2000.0e6;
                    break;
            }

            for (int i = 0; i < FrquencyOffset.Length; i++)
            {
                offset = startIFFrquency + FrquencyOffset[i];
                ajustMent[i] = this.LoNulling(offset, out FeedThrough);
                Feedthough_Out[i] = FeedThrough;
                if (MaxFeedthough < FeedThrough) { FrquencyOffset[i] = double.NaN; }
                else { totalLoNuliingPointNumber++; }
                this.UpdateProgress();

            }

            if (totalLoNuliingPointNumber > 0)
            {
                double[] NewFrequncy = new double[totalLoNuliingPointNumber];
                Complex[] NewAdjustment = new Complex[totalLoNuliingPointNumber];
                // Copies the kept entries in their original order; j advances only on entries that
                // are not NaN.
                for (int i = 0, j = 0; i < FrquencyOffset.Length; i++)
                {
                    if (!double.IsNaN(FrquencyOffset[i]))
                    {
                        NewFrequncy[j] = FrquencyOffset[i];
                        NewAdjustment[j++] = ajustMent[i];
                    }
                }
                this.Frequency = NewFrequncy;
                this.Ajustment = NewAdjustment;
            }
            else
            {
                // At this point SecondLoFrequecy holds the LO of the last offset tried.
                UpdateDebugMessage("\nUnable to sufficiently nil LO feed through at any IF offset from " + string.Format("{0:F}", mReceiver.SecondLoFrequecy));
                return 0;
            }
            return totalLoNuliingPointNumber;
        }
        #endregion

        #region internal function
      private void UpdateProgress()
        {
            if (this.ReportProgressMethod != null && PregressArg != null)
            {
                PregressArg.progress += PregressArg.progessInter;
                this.ReportProgressMethod(PregressArg);
            }
        }
        private void UpdateDebugMessage(string message)
        {
            if (PrintDebugEventArg != null && PrintDebugInforMethod != null)
            {
                PrintDebugEventArg.Message = message;
                this.PrintDebugInforMethod(printDebugInforArgs);

            }
        }

        /// <summary>
        /// The result is the I/Q correction left by NullLo whether or not it passed; the caller
        /// judges it by the feedthrough value.
        /// </summary>
        private Complex LoNulling(double LoFreq, out double feedthrough)
        {
            LoNullingSetUp(LoFreq);
            return NullLo(out feedthrough);
        }
        private void LoNullingSetUp(double LoFreq)
        {
            mReceiver.SecondLoFrequecy = LoFreq;
            mReceiver.SetSecondLoFrequecy();
             double CenterFreq;
            // Maps the LO to the analyzer frequency where the tone is expected. An LO of 1400 MHz
            // gives 1700 - 1400 = 300 MHz, and 2000 MHz gives 2000 - 1700 = 300 MHz. LOs at or
            // below 400 MHz, such as 300 MHz, are used as they are.
            if (LoFreq > 400e6 && LoFreq < 1700e6)
            {
                CenterFreq = 1700e6 - LoFreq;
            }
            else if (LoFreq >= 1700e6)
            {
                CenterFreq = LoFreq - 1700e6;
            }
            else
            {
                CenterFreq = LoFreq;
            }
            this.mAlignRecevier.CenterFrq = CenterFreq;
			 this.mAlignRecevier.Setting.SetMakerXValue(1, CenterFreq);
            // Resets the analyzer to a coarse setup for every offset, undoing the averaging trace
            // mode that IterateFeedThrough may have switched on at the previous point.
            this.mAlignRecevier.Setting.AvgNum = 5;
            this.mAlignRecevier.Setting.Attenuation=40;
            this.mAlignRecevier.Setting.RefLevel=30;
            this.mAlignRecevier.Setting.SetTraceType(1, "WRITe");

        }
        /// <summary>
        /// Sets the IF attenuation once, then runs up to three searches, each starting again from
        /// AdjustIQOffset, with initial steps of 1000, 1500 and 2000. It stops at the first search
        /// whose feedthrough is below the threshold.
        /// </summary>
        private Complex NullLo(out double feedthrough)
        {
            Complex iq = new Complex(0, 0);

            int StepSize = 1000;
            int ReCalRetryAsNeeded = 3;
            double Feedthrough = 0;

            // Chooses the attenuation using the zero correction, not AdjustIQOffset, and the
            // returned reading is not used.
            AdjustIFAttGain(iq);

            for (int RetryCount = 0; RetryCount < ReCalRetryAsNeeded; RetryCount++)
            {
                iq.re = this.AdjustIQOffset.re;
                iq.im = this.AdjustIQOffset.im;

                Feedthrough = IterateFeedThrough(ref iq, StepSize);
                if (Feedthrough < MaxFeedthough)
                {
                    break;
                }
                else
                    StepSize = 1000 + 500 * (RetryCount + 1);
            }
            feedthrough = Feedthrough;
            return iq;

        }
        /// <summary>
        /// Returns at once if the starting point already passes. Otherwise each round calls
        /// SearchAndMeasure with a step cut by 5 after every pass, 1000, 200, 40, 8 and 1, until
        /// integer division reaches 0. Later rounds restart the step at 1000 / 3 = 333 and then
        /// 1000 / 4 = 250, continuing from wherever iq was left.
        /// </summary>
        private double IterateFeedThrough(ref Complex iq, int StepSize)
        {
            double FeedThrough = 0;
            int STEP = StepSize;
            int RESTART_COUNT = 3;
            FeedThrough = MeasureLoFeedThrough(iq);

            if (FeedThrough < MaxFeedthough)
            {
                return FeedThrough;
            }
            else
            {
                for (int RetryCount = 0; RetryCount < RESTART_COUNT; RetryCount++)
                {
                    while (STEP >= 1)
                    {
                        FeedThrough = SearchAndMeasure(ref iq, STEP);
                        STEP /= 5;
                        if (FeedThrough < MaxFeedthough)
                        {
                            break;
                        }
                        // When the remaining step is below 5 and the reading is negative, the
                        // analyzer trace switches to averaging for the finest passes.
                        if (STEP < 5 && FeedThrough < 0)
                        {
                            mAlignRecevier.Setting.SetTraceType(1, "AVERage");
                           
                        }
                        if (FeedThrough < MaxFeedthough)
                        {
                            mAlignRecevier.Setting.AvgNum = 20;
                            mAlignRecevier.Setting.SetTraceType(1, "AVERage");
                            mAlignRecevier.Setting.Attenuation = 5;
                            mAlignRecevier.Setting.RefLevel = -10;
                        }
                    }

                    if (FeedThrough < MaxFeedthough)
                    {
                        break;
                    }
                    STEP = 1000 / (RetryCount + 3);

                }
                return FeedThrough;
            }
        }

        private double SearchAndMeasure(ref Complex iq, int Step)
        {
            double FeedThrough = 0;
            double OrigFeedThrough = 0;
            double BestFeedthrough = 0;

            int improvement = 0;
            bool adjusting = false;

            AdjustStatus state = AdjustStatus.AdjustPosQ;
            Complex newIq = new Complex(0, 0);
            Complex stepI = new Complex(Step, 0);
            Complex stepQ = new Complex(0, Step);
            Complex BestAdjust = newIq;

            state = AdjustStatus.AdjustPosQ;
            OrigFeedThrough = MeasureLoFeedThrough(iq);
            BestFeedthrough = OrigFeedThrough;
            while (!adjusting)
            {
                switch (state)
                {
                    case AdjustStatus.AdjustPosQ:
                        newIq = iq + stepQ;
                        break;
                    case AdjustStatus.AdjustNegQ:
                        newIq = iq - stepQ;
                        break;
                    case AdjustStatus.AdjustPosI:
                        newIq = iq + stepI;
                        break;
                    case AdjustStatus.AdjustNegI:
                        newIq = iq - stepI;
                        break;
                    default:
                        state = AdjustStatus.AdjustPosQ;
                        break;
                }

                state++;

                FeedThrough = MeasureLoFeedThrough(newIq);
                if ((OrigFeedThrough - FeedThrough) > 0.1)
                {
                    improvement++;
                    if ((BestFeedthrough - FeedThrough) > 0.1)
                    {
                        BestFeedthrough = FeedThrough;
                        BestAdjust = newIq;
                    }
                }

                if (state > AdjustStatus.AdjustNegI)
                {
                    state = AdjustStatus.AdjustPosQ;
                    if (improvement > 0)
                    {
                        improvement = 0;
                        iq = BestAdjust;
                    }
                    else
                    {
                        adjusting = true;
                    }
                    // Measures again at the adopted point, so the next round compares against a
                    // fresh reading that also becomes the return value.
                    OrigFeedThrough = MeasureLoFeedThrough(iq);
                    BestFeedthrough = OrigFeedThrough;
                }
                // Stops as soon as the current centre passes, even in the middle of a round, and
                // skips the remaining trials.
                if (OrigFeedThrough < MaxFeedthough)
                {
                    break;
                }

            }
            return OrigFeedThrough;
        }
       
        /// <summary>
        /// Leaves the attenuation alone if the reading is already below -5. Otherwise it starts
        /// from the receiver's current index and skips indices that give a positive reading. The
        /// first non-positive index is kept when the next index lowers the reading by 2 dB within
        /// 0.1, or when the reading is below -5. For example, -1.0 at index 3 and -3.05 at index 4
        /// differ by 2.05, so index 3 is chosen. If the loop runs out without accepting an index,
        /// the receiver ends at index TotalNumber - 1.
        /// </summary>
        private double AdjustIFAttGain(Complex iq)
        {
            double difference = 0;
            double feedthroughUpper = 0;

            double Feedthrough = 0;
            int IfAttIndex;

            Feedthrough = MeasureLoFeedThrough(iq);
            if (Feedthrough < -5)
                return Feedthrough;

            IfAttIndex = mReceiver.IfAttIndex;
            while (IfAttIndex < Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter.AbstractIFAttenuator.TotalNumber)
            {
                mReceiver.SetDownConverterIFAtt(IfAttIndex);
                Feedthrough = mAlignRecevier.GetFeedThrough();
                if (Feedthrough > 0)
                {
                    IfAttIndex++;
                    continue;
                }
                // Math.Min keeps the probe inside the table. At the last index the probe repeats
                // the same setting, so the difference is near 0.
                mReceiver.SetDownConverterIFAtt(Math.Min(IfAttIndex + 1, Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter.AbstractIFAttenuator.TotalNumber - 1));
                feedthroughUpper = mAlignRecevier.GetFeedThrough();
                difference = Feedthrough - feedthroughUpper;

                if (Math.Abs(difference - Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter.AbstractIFAttenuator.IfAttenNominalDbPerStep) < 0.1 || Feedthrough < -5)
                {
                    mReceiver.SetDownConverterIFAtt( IfAttIndex);
                    break;
                }
                IfAttIndex++;
            }

            return Feedthrough;
        }
        /// <summary>
        /// Applies the correction differentially around the default: the real part raises iP and
        /// lowers iN by the same amount, and the imaginary part does the same for qP and qN. With a
        /// default of 30000 and iq of (120.4, -50), this gives iP 30120, iN 29880, qP 29950 and qN
        /// 30050, each then clipped to the DAC range.
        /// </summary>
        private double MeasureLoFeedThrough(Complex iq)
        {
            int iP = (int)Math.Round(mDefaultDacOffset + iq.re);
            int iN = (int)Math.Round(mDefaultDacOffset - iq.re);
            int qP = (int)Math.Round(mDefaultDacOffset + iq.im);
            int qN = (int)Math.Round(mDefaultDacOffset - iq.im);

            iP = m_Limits_DAC.Clip(iP);
            iN = m_Limits_DAC.Clip(iN);
            qP =  m_Limits_DAC.Clip(qP);
            qN = m_Limits_DAC.Clip(qN);

            mReceiver.Set2ndLoNUllDac(iP, iN, qP, qN);
            // Holds 5 ms between writing the DACs and reading the analyzer.
            HiPerfTimer.BusyWait(5e-3);
            return mAlignRecevier.GetFeedThrough();
        }

        #endregion

        /// <summary>
        /// Initialises the receiver for the chosen IF before the analyzer; LoNullingAlignment calls
        /// this at the start of every run.
        /// </summary>
        internal void Setup(IfFrequencies IFFreq )
        {
            mReceiver.InitialLONulling(IFFreq);
            mAlignRecevier.InitalLoNullingSetUp();
        }
    }
}
