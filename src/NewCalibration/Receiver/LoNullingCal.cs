/*
 * Keeps three serializable LO-nulling tables, one per IF path (1400, 300 and 2000 MHz), each
 * pairing frequency offsets with complex adjustments, and turns a table entry into four DAC codes
 * around DefaultNulling. Query clamps the LO-to-IF offset, looks it up in the table for the path
 * and converts the result with SetFinaleResult. Alignment and SigleFrquencyAlignment drive a
 * LoNullingAlign against a ReceiverModule, either to refill a whole table or to measure a single
 * offset. SaveData2File and ReadDataFromFile move the tables to and from a text file in the fixed
 * order 2000, 1400, 300 MHz. InitializeConfiguration runs on construction and again after
 * deserialization, so the tables and the non-serialized path array are built before use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;
using Agilent.Instrument;

namespace Agilent.NewCalibration.Receiver
{
    [Serializable]
    public class LoNullingCal
    {

        [NonSerialized]
        private const int TotalIfFrequencyPathNunver = 3;
        /// <summary>
        /// Base DAC code that every nulling value is offset from; Query returns it for all four
        /// DACs when no table applies, and SetFinaleResult uses it as the upper cap on each rounded
        /// adjustment.
        /// </summary>
        public const int DefaultNulling = 43614;
        /// <summary>
        /// Positions of the four codes in the array Query returns: Ip is 0, In is 1, Qp is 2 and Qn
        /// is 3. SortData reads the codes by these indices.
        /// </summary>
        internal enum LoNullingDACSequenc { LoNullingDACSeqIp, LoNullingDACSeqIn, LoNullingDACSeqQp, LoNullingDACSeqQn }


        /// <summary>
        /// Not serialized, so it is null after deserialization until OnDeserialized rebuilds it.
        /// Its order gives the IfFreq index used by Alignment and SigleFrquencyAlignment: 0 is 1400
        /// MHz, 1 is 300 MHz and 2 is 2000 MHz.
        /// </summary>
        [NonSerialized]
        IfFrequencies[] IfFrequencyArray = null;
        /// <summary>
        /// The tables are serialized; InitializeConfiguration only builds a default table when a
        /// field is still null, so deserialized data is kept.
        /// </summary>
        private LoNullingData mNullingData1400MHz = null;
        private LoNullingData mNullingData300MHz = null;
        private LoNullingData mNullingData2000MHz = null;

        public LoNullingCal()
        {
            InitializeConfiguration();
        }

        /// <summary>
        /// Restores the non-serialized path array after deserialization, and also creates any table
        /// missing from the stream with default adjustments.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            InitializeConfiguration();
        }

        /// <summary>
        /// Only the 1400 and 300 MHz tables are consulted; any other IF value, including 2000 MHz,
        /// returns four copies of DefaultNulling. The 1400 MHz path subtracts 1400e6 from loFreq,
        /// and every other value subtracts 300e6. Example: 1400 MHz with loFreq 1450e6 gives an
        /// offset of 50e6, which is looked up in the 1400 MHz table.
        /// </summary>
        public int[] Query(IfFrequencies ifFreq, double loFreq)
        {
            int[] results = null;
            double iffreq = (ifFreq == IfFrequencies._1400MHz) ? (1400e6) : (300e6);
            double ifOFfset = GetIfOffset(loFreq, iffreq);
            Complex origianlData;
            if (ifFreq == IfFrequencies._1400MHz && mNullingData1400MHz != null)
            {
                origianlData = mNullingData1400MHz.Query(ifOFfset);
                results = SetFinaleResult(DefaultNulling, origianlData);
            }
            else if (ifFreq == IfFrequencies._300MHz && mNullingData300MHz != null)
            {
                origianlData = mNullingData300MHz.Query(ifOFfset);
                results = SetFinaleResult(DefaultNulling, origianlData);
            }
            else
            {
                results = new int[] { DefaultNulling, DefaultNulling, DefaultNulling, DefaultNulling };
            }

            return results;
        }

        /// <summary>
        /// Clamps loFreq - firstIf to ±100e6, so the tables are never queried outside that span.
        /// Example: 1650e6 - 1400e6 = 250e6 is looked up as 100e6.
        /// </summary>
        private double GetIfOffset(double loFreq, double firstIf)
        {
            double ifOFfset = loFreq - firstIf;
            if (ifOFfset < -100e6)
                ifOFfset = -100e6;
            else if (ifOFfset > 100e6)
                ifOFfset = 100e6;
            return ifOFfset;
        }
        /// <summary>
        /// Rounds each part of the adjustment and caps it only from above at defaultNulling, which
        /// keeps the minus code at zero or above. It then builds the codes in LoNullingDACSequenc
        /// order. Example: re 120.6 and im -40.2 give ps 121 and qs -40, and codes 43735, 43493,
        /// 43574 and 43654.
        /// </summary>
        private int[] SetFinaleResult(int defaultNulling, Complex adjust)
        {
            int[] results = new int[4];
            int ps = (int)Math.Round(adjust.re);
            if (defaultNulling < ps)
                ps = defaultNulling;
            int qs = (int)Math.Round(adjust.im);
            if (defaultNulling < qs)
                qs = defaultNulling;
            results[0] = defaultNulling + ps;
            results[1] = defaultNulling - ps;
            results[2] = defaultNulling + qs;
            results[3] = defaultNulling - qs;
            return results;
        }

        /// <summary>
        /// Returns the same codes as Query, reordered into slot order: each of Ip, In, Qp and Qn
        /// names the output position for its code.
        /// </summary>
        internal int[] Query(IfFrequencies ifFreq, double loFreq, int Ip, int In, int Qp, int Qn)
        {
            int[] adcSetting = this.Query(ifFreq, loFreq);
            return SortData(Ip, In, Qp, Qn, adcSetting);
        }
        /// <summary>
        /// The four indices must be distinct values in 0..3. A repeated index overwrites a slot and
        /// leaves another at 0, and an index outside the range throws. Example: Ip=3, In=2, Qp=0,
        /// Qn=1 puts the Qp code first and the Ip code last.
        /// </summary>
        private int[] SortData(int Ip, int In, int Qp, int Qn, int[] nulling)
        {
            int[] temp = new int[nulling.Length];
            temp[Ip] = nulling[(int)LoNullingDACSequenc.LoNullingDACSeqIp];
            temp[In] = nulling[(int)LoNullingDACSequenc.LoNullingDACSeqIn];
            temp[Qp] = nulling[(int)LoNullingDACSequenc.LoNullingDACSeqQp];
            temp[Qn] = nulling[(int)LoNullingDACSequenc.LoNullingDACSeqQn];
            return temp;
        }

        /// <summary>
        /// IfFreq is an index into IfFrequencyArray, not a frequency; any path other than 1400 and
        /// 2000 MHz resolves to the 300 MHz table. The method returns the aligner's count of good
        /// points.
        /// </summary>
        public int Alignment(ReceiverModule receiverModule, InstrumentOperate operate, int IfFreq)
        {
            LoNullingAlign nullAlignment = new LoNullingAlign(receiverModule, operate, LoNullingCal.DefaultNulling);

            Complex Offset = new Complex(0, 0);
            LoNullingData downSampledNullingData = (this.IfFrequencyArray[IfFreq] == IfFrequencies._1400MHz) ? (mNullingData1400MHz) : (this.IfFrequencyArray[IfFreq] == IfFrequencies._2000MHz) ? (mNullingData2000MHz) : (mNullingData300MHz);
            // Holds one feedthrough value per table frequency and is filled by the aligner through
            // ref.
            double[] feedthrough = new double[downSampledNullingData.Frequencis.Length];
            // The aligner marks failed points NaN in the array it is given, so it gets a copy, and
            // the table is only overwritten when every point passed.
            int goodFlag = nullAlignment.LoNullingAlignment(this.IfFrequencyArray[IfFreq], (double[])downSampledNullingData.Frequencis.Clone(), Offset, ref feedthrough);
            if (goodFlag == downSampledNullingData.Frequencis.Length)
            {
                // Both copies fill the existing table arrays in place, so the aligner's result
                // arrays must be no longer than the table arrays or CopyTo throws.
                nullAlignment.Frequency.CopyTo(downSampledNullingData.Frequencis, 0);
                nullAlignment.Ajustment.CopyTo(downSampledNullingData.Adjustment, 0);
            }
            return goodFlag;
        }

        /// <summary>
        /// Measures one offset without touching the tables. It reads the current codes for IF +
        /// FreqOffset, turns them back into a complex starting point, and returns the aligner's
        /// first adjustment, or (0,0) when no point passed.
        /// </summary>
        public Complex SigleFrquencyAlignment(ReceiverModule receiverModule, InstrumentOperate operate, int IfFreq, double FreqOffset, ref double[] Feedthough)
        {
            LoNullingAlign nullAlignment = new LoNullingAlign(receiverModule, operate, LoNullingCal.DefaultNulling);

            Complex Offset = new Complex(0, 0);
            Complex Origanal = new Complex(0, 0);
            double[] targetTone = new double[] { FreqOffset };
            // Any path other than 1400 MHz adds FreqOffset to 300e6, so after GetIfOffset the
            // lookup offset is FreqOffset clamped to ±100e6.
            int[] adc = this.Query(this.IfFrequencyArray[IfFreq], ((this.IfFrequencyArray[IfFreq] == IfFrequencies._1400MHz) ? (1400e6) : (300e6)) + FreqOffset);
            // ((D + ps) - (D - ps)) / 2 recovers ps from the codes. For a 2000 MHz index, Query
            // returns four defaults, so the starting point is (0,0).
            Origanal.re = (adc[0] - adc[1]) / 2;
            Origanal.im = (adc[2] - adc[3]) / 2;
            int goodFlag = nullAlignment.LoNullingAlignment(this.IfFrequencyArray[IfFreq], targetTone, Origanal, ref Feedthough);
            if (goodFlag > 0)
                Offset = nullAlignment.Ajustment[0];
            return Offset;
        }
        /// <summary>
        /// Maps 1400 MHz to 0 and every other path to 1.
        /// </summary>
        private int GetDataArrayIndex(IfFrequencies iffreq)
        {
            return (iffreq == IfFrequencies._1400MHz) ? 0 : 1;
        }

        /// <summary>
        /// Writes one line per table point: the 2000 MHz table first, then 1400, then 300, which is
        /// the order ReadDataFromFile expects. Each line holds the frequency, the real and
        /// imaginary adjustment with two decimals, then the Ip, In, Qp and Qn codes. These codes
        /// truncate the adjustment with an int cast instead of rounding and capping it as
        /// SetFinaleResult does.
        /// </summary>
        public void SaveData2File(string filename)
        {
            try
            {
                using FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
                StreamWriter sw = new StreamWriter(fs);
                // The capacity is only a starting size; the builder grows as lines are appended.
                StringBuilder sb = new StringBuilder(this.mNullingData2000MHz.DataNumbers + this.mNullingData1400MHz.DataNumbers + this.mNullingData300MHz.DataNumbers + 2);
                for (int i = 0; i < this.mNullingData2000MHz.DataNumbers; i++)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:F}, {1:F2}, {2:F2}, {3}, {4}, {5}, {6}", mNullingData2000MHz.Frequencis[i], mNullingData2000MHz.Adjustment[i].re, mNullingData2000MHz.Adjustment[i].im, DefaultNulling + (int)mNullingData2000MHz.Adjustment[i].re, DefaultNulling - (int)mNullingData2000MHz.Adjustment[i].re, DefaultNulling + (int)mNullingData2000MHz.Adjustment[i].im, DefaultNulling - (int)mNullingData2000MHz.Adjustment[i].im));
                }
                for (int i = 0; i < this.mNullingData1400MHz.DataNumbers; i++)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:F}, {1:F2}, {2:F2}, {3}, {4}, {5}, {6}", mNullingData1400MHz.Frequencis[i], mNullingData1400MHz.Adjustment[i].re, mNullingData1400MHz.Adjustment[i].im, DefaultNulling + (int)mNullingData1400MHz.Adjustment[i].re, DefaultNulling - (int)mNullingData1400MHz.Adjustment[i].re, DefaultNulling + (int)mNullingData1400MHz.Adjustment[i].im, DefaultNulling - (int)mNullingData1400MHz.Adjustment[i].im));
                }
                for (int i = 0; i < this.mNullingData300MHz.DataNumbers; i++)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:F}, {1:F2}, {2:F2}, {3}, {4}, {5}, {6}", mNullingData300MHz.Frequencis[i], mNullingData300MHz.Adjustment[i].re, mNullingData300MHz.Adjustment[i].im, DefaultNulling + (int)mNullingData300MHz.Adjustment[i].re, DefaultNulling - (int)mNullingData300MHz.Adjustment[i].re, DefaultNulling + (int)mNullingData300MHz.Adjustment[i].im, DefaultNulling - (int)mNullingData300MHz.Adjustment[i].im));
                }
                sw.Write(sb.ToString());
                // Closing the writer flushes the text, and the using declaration disposes the
                // stream.
                sw.Close();
            }
            catch
            {
                // Any failure, whether an IO error or a null table, is replaced by this generic
                // exception, without the original one attached.
                throw new System.Exception("create file fail!");
            }
        }
        /// <summary>
        /// Reads the lines in the order SaveData2File writes them and keeps only the first three
        /// fields: frequency, real and imaginary. The four code columns are ignored, since Query
        /// recomputes codes from the adjustments. The file needs at least as many lines as the
        /// DataNumbers of all three tables together.
        /// </summary>
        public void ReadDataFromFile(string filename)
        {
            try
            {
                using FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                string s;
                string[] ss;
                double[] results = new double[4];
                // Tables are overwritten row by row, so a short or malformed file leaves the
                // earlier rows updated when the exception is thrown.
                for (int i = 0; i < this.mNullingData2000MHz.DataNumbers; i++)
                {
                    // Past the end of the file ReadLine returns null, which makes Split throw and
                    // ends in the exception below.
                    s = sr.ReadLine();
                    ss = s.Split(new char[] { ',' });
                    mNullingData2000MHz.Frequencis[i] = Convert.ToDouble(ss[0], CultureInfo.InvariantCulture);
                    mNullingData2000MHz.Adjustment[i].re = Convert.ToDouble(ss[1], CultureInfo.InvariantCulture);
                    mNullingData2000MHz.Adjustment[i].im = Convert.ToDouble(ss[2], CultureInfo.InvariantCulture);
                }
                for (int i = 0; i < this.mNullingData1400MHz.DataNumbers; i++)
                {
                    s = sr.ReadLine();
                    ss = s.Split(new char[] { ',' });
                    mNullingData1400MHz.Frequencis[i] = Convert.ToDouble(ss[0], CultureInfo.InvariantCulture);
                    mNullingData1400MHz.Adjustment[i].re = Convert.ToDouble(ss[1], CultureInfo.InvariantCulture);
                    mNullingData1400MHz.Adjustment[i].im = Convert.ToDouble(ss[2], CultureInfo.InvariantCulture);
                }

                for (int i = 0; i < this.mNullingData300MHz.DataNumbers; i++)
                {
                    s = sr.ReadLine();
                    ss = s.Split(new char[] { ',' });
                    mNullingData300MHz.Frequencis[i] = Convert.ToDouble(ss[0], CultureInfo.InvariantCulture);
                    mNullingData300MHz.Adjustment[i].re = Convert.ToDouble(ss[1], CultureInfo.InvariantCulture);
                    mNullingData300MHz.Adjustment[i].im = Convert.ToDouble(ss[2], CultureInfo.InvariantCulture);
                }

                sr.Close();
                fs.Close();
            }
            catch
            {
                // Every parse, IO or short-file error surfaces as this message, without the
                // original exception.
                throw new System.Exception("Open file fail!");

            }
        }

        /// <summary>
        /// Each step runs only when its field is null, so a call after deserialization keeps the
        /// loaded tables and only fills gaps. Each new table comes from its factory and is reset to
        /// default adjustments; the 300 MHz table comes from StepCalLoNullDataFatory.
        /// </summary>
        private void InitializeConfiguration()
        {
            if (this.IfFrequencyArray == null)
            {
                // This order fixes what the IfFreq index means in Alignment and
                // SigleFrquencyAlignment.
                this.IfFrequencyArray = new IfFrequencies[TotalIfFrequencyPathNunver] { IfFrequencies._1400MHz, IfFrequencies._300MHz, IfFrequencies._2000MHz };
            }

            if (mNullingData1400MHz == null)
            {
                LoNullDataFatory nullFatory = new LoNull1400DataFatory();
                mNullingData1400MHz = nullFatory.CreateLoNulling();
                mNullingData1400MHz.ResetAdjusetmentToDefault();
            }
            if (mNullingData300MHz == null)
            {
                LoNullDataFatory nullFatory = new StepCalLoNullDataFatory();
                mNullingData300MHz = nullFatory.CreateLoNulling();
                mNullingData300MHz.ResetAdjusetmentToDefault();
            }
            if (mNullingData2000MHz == null)
            {
                LoNullDataFatory nullFatory = new LoNull2000DataFatory();
                mNullingData2000MHz = nullFatory.CreateLoNulling();
                mNullingData2000MHz.ResetAdjusetmentToDefault();
            }


        }
        /// <summary>
        /// Point count of the 1400 MHz table, taken from the length of its frequency array; there
        /// is no 2000 MHz counterpart.
        /// </summary>
        public int FrequenciesNum_1400MHz
        {
            get { return mNullingData1400MHz.Frequencis.Length; }
        }
        public int FrequenciesNum_300MHz
        {
            get { return mNullingData300MHz.Frequencis.Length; }
        }


    }
}
