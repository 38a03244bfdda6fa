using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Agilent.Instrument;
using Agilent.NewCalibration.Receiver;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib;
using Agilent.NPIM943X.Downconverter;
using Xunit;

// The stand-in board keeps its state in statics, as the register driver does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoNullingCalTests
{
    const int D = LoNullingCal.DefaultNulling;

    readonly Register_Analyzer board = new Register_Analyzer();
    readonly InstrumentOperate analyzer = new InstrumentOperate();
    readonly ReceiverModule receiver;
    readonly LoNullingCal cal = new LoNullingCal();

    public LoNullingCalTests()
    {
        receiver = new ReceiverModule(board);
        receiver.SetIFAtt(0);
    }

    // Tunes the board's LO, writes the four codes in Query's order and reads the analyzer.
    double ReadWith(double lo, int[] codes)
    {
        receiver.SecondLoFrequecy = lo;
        receiver.SetSecondLoFrequecy();
        receiver.Set2ndLoNUllDac(codes[0], codes[1], codes[2], codes[3]);
        analyzer.Single();
        return analyzer.ReadMakerAmplitude(1);
    }

    string Temp()
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    }

    [Fact]
    public void AlignmentNullsEveryPointOfTheTable()
    {
        Assert.Equal(3, cal.Alignment(receiver, analyzer, 1));

        foreach (double offset in new[] { -25e6, 0, 25e6 })
        {
            double lo = 300e6 + offset + 1.4901161193847656;
            Assert.True(ReadWith(lo, cal.Query(IfFrequencies._300MHz, lo)) < -50);
        }
    }

    // The 28-point 1400 MHz table.
    [Fact]
    public void AlignmentIndexZeroAlignsThe1400MHzTable()
    {
        Assert.Equal(cal.FrequenciesNum_1400MHz, cal.Alignment(receiver, analyzer, 0));
        Assert.Equal(28, cal.FrequenciesNum_1400MHz);
        Assert.True(ReadWith(1412e6, cal.Query(IfFrequencies._1400MHz, 1412e6)) < -50);
    }

    // Index 2 aligns the 28-point 2000 MHz table, saved first, and leaves the 300 MHz one. At
    // 1975 MHz the leakage error is (198, -49): its 26 dBm reading needs 16 + 2 * 9 dB of IF
    // attenuation to go below 0 dBm: index 9, (18, 10).
    [Fact]
    public void AlignmentIndexTwoAlignsThe2000MHzTableAndSettlesTheIFAttenuator()
    {
        Assert.Equal(28, cal.Alignment(receiver, analyzer, 2));
        Assert.Equal(new[] { D, D, D, D }, cal.Query(IfFrequencies._300MHz, 300e6));
        Assert.Equal(9, receiver.IfAttIndex);
        Assert.Equal(18u, board.AT3);
        Assert.Equal(5u, board.AT27);
        string file = Temp();
        cal.SaveData2File(file);
        Assert.Equal("-25000000.00, 198.00, -49.00, 43812, 43416, 43565, 43663", File.ReadLines(file).First());
        File.Delete(file);
    }

    // 330 GHz is past what the DACs can null, so one of the three points fails and the loaded
    // table keeps what it held.
    [Fact]
    public void AlignmentWithAFailedPointLeavesTheTable()
    {
        LoNullingCal loaded = Loaded("330000000000, 31, -100000");
        int[] codes = loaded.Query(IfFrequencies._300MHz, 310e6);
        Assert.Equal(2, loaded.Alignment(receiver, analyzer, 1));
        Assert.Equal(codes, loaded.Query(IfFrequencies._300MHz, 310e6));
    }

    [Fact]
    public void FieldTablesHoldFivePointsFromMinus25To75MHz()
    {
        double[] expected = { -25e6, 0, 25e6, 50e6, 75e6 };
        Assert.Equal(expected, new LoNull1400FieldDataFatory().CreateLoNulling().Frequencis);
        Assert.Equal(expected, new LoNull2000FieldDataFatory().CreateLoNulling().Frequencis);
    }

    // A restored calibration has no constructor run.
    [Fact]
    public void AlignmentRunsOnADeserializedCalibration()
    {
        Type[] tables = { typeof(IF1400MHzLoNullData), typeof(StepCalLoNullData), typeof(IF2000MHzLoNullData) };
        DataContractSerializer serializer = new DataContractSerializer(typeof(LoNullingCal), tables);
        MemoryStream stream = new MemoryStream();
        serializer.WriteObject(stream, cal);
        stream.Position = 0;
        LoNullingCal restored = (LoNullingCal)serializer.ReadObject(stream);
        Assert.Equal(3, restored.Alignment(receiver, analyzer, 1));
    }

    // The internal overload sorts the codes into the board's DAC slots 0=Qp, 1=Qn, 2=In, 3=Ip.
    [Fact]
    public void QueriedCodesNullTheLeakageBetweenTablePoints()
    {
        cal.Alignment(receiver, analyzer, 1);
        int[] slots = cal.Query(IfFrequencies._300MHz, 310e6, 3, 2, 0, 1);
        receiver.SecondLoFrequecy = 310e6;
        receiver.SetSecondLoFrequecy();
        for (int i = 0; i < 4; i++)
        {
            Register_Analyzer.DAC_value[i] = slots[i];
            board.DAC_Write(i);
        }
        analyzer.Single();
        Assert.True(analyzer.ReadMakerAmplitude(1) < -50);
    }

    // A table loaded from a file: 28 lines of the 2000 MHz table, 28 of the 1400 MHz one, then the
    // 300 MHz table at -25, 0 and 25 MHz holding (0, 100000), (10, 0) and (31, -100000), or the
    // given last line.
    LoNullingCal Loaded(string last = "25000000, 31, -100000")
    {
        string file = Temp();
        var lines = Enumerable.Repeat("0, 0, 0", 56).Concat(new[] { "-25000000, 0, 100000", "0, 10, 0", last });
        File.WriteAllLines(file, lines);
        LoNullingCal loaded = new LoNullingCal();
        loaded.ReadDataFromFile(file);
        File.Delete(file);
        return loaded;
    }

    [Fact]
    public void QueryInterpolatesRoundsHalvesToEvenAndCapsOnlyTheUpperBound()
    {
        LoNullingCal loaded = Loaded();
        // At 12.5 MHz: re = 20.5, rounded to 20; im = -50000 passes uncapped.
        Assert.Equal(new[] { D + 20, D - 20, D - 50000, D + 50000 }, loaded.Query(IfFrequencies._300MHz, 312.5e6));
        // At -12.5 MHz: im = 50000 is capped at DefaultNulling.
        Assert.Equal(new[] { D + 5, D - 5, 2 * D, 0 }, loaded.Query(IfFrequencies._300MHz, 287.5e6));
    }

    // Past the ends the end segments go on: re = -10 at -50 MHz. An offset of -500 MHz is
    // clamped to -100 MHz (re = -30), and any offset above 100 MHz gives what 100 MHz gives.
    [Fact]
    public void QueryExtrapolatesAndClampsTheOffsetToOneHundredMHz()
    {
        LoNullingCal loaded = Loaded();
        Assert.Equal(new[] { D - 10, D + 10, 2 * D, 0 }, loaded.Query(IfFrequencies._300MHz, 250e6));
        Assert.Equal(new[] { D - 30, D + 30, 2 * D, 0 }, loaded.Query(IfFrequencies._300MHz, -200e6));
        Assert.Equal(loaded.Query(IfFrequencies._300MHz, 400e6), loaded.Query(IfFrequencies._300MHz, 900e6));
    }

    [Fact]
    public void QueryGivesDefaultNullingOnThe2000MHzPathAndForAnUnalignedTable()
    {
        int[] defaults = { D, D, D, D };
        Assert.Equal(defaults, Loaded().Query(IfFrequencies._2000MHz, 300e6));
        Assert.Equal(defaults, cal.Query(IfFrequencies._1400MHz, 1412e6));
    }

    [Fact]
    public void SingleFrequencyAlignmentReturnsTheNullingCorrection()
    {
        double[] feedthrough = new double[1];
        Complex iq = cal.SigleFrquencyAlignment(receiver, analyzer, 1, 10e6, ref feedthrough);
        // The leakage at 310 MHz is I = 31, Q = -7.75 rounded to -8 codes.
        Assert.Equal(31.0, iq.re);
        Assert.Equal(-8.0, iq.im);
        Assert.True(feedthrough[0] < -50);
    }

    // At 40 dB of IF attenuation codes within 3 of the null pass, so the aligner keeps a start
    // that already nulls: the aligned table's point at 310 MHz, not the one at 200 MHz.
    [Fact]
    public void SingleFrequencyAlignmentStartsFromTheTableAtTheOffset()
    {
        cal.Alignment(receiver, analyzer, 1);
        receiver.SetIFAtt(16);
        double[] feedthrough = new double[1];
        Complex iq = cal.SigleFrquencyAlignment(receiver, analyzer, 1, 10e6, ref feedthrough);
        Assert.Equal(31.0, iq.re);
        Assert.Equal(-8.0, iq.im);
    }

    // 330 GHz needs an I correction of 33000 codes, more than the DACs can give.
    [Fact]
    public void SingleFrequencyAlignmentReturnsZeroWhenTheAlignerFails()
    {
        double[] feedthrough = new double[1];
        Complex iq = cal.SigleFrquencyAlignment(receiver, analyzer, 1, 330e9, ref feedthrough);
        Assert.Equal(0.0, iq.re);
        Assert.Equal(0.0, iq.im);
        Assert.True(feedthrough[0] > -50);
    }

    // Also where the decimal separator is a comma.
    [Fact]
    public void SavedTablesReadBackGiveTheSameCodes()
    {
        cal.Alignment(receiver, analyzer, 1);
        string file = Temp();
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        LoNullingCal loaded = new LoNullingCal();
        try
        {
            cal.SaveData2File(file);
            loaded.ReadDataFromFile(file);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        File.Delete(file);
        foreach (double lo in new[] { 280e6, 310e6 })
            Assert.Equal(cal.Query(IfFrequencies._300MHz, lo), loaded.Query(IfFrequencies._300MHz, lo));
        Assert.NotEqual(new[] { D, D, D, D }, loaded.Query(IfFrequencies._300MHz, 310e6));
    }

    [Fact]
    public void SaveAndReadReportFilesThatCannotBeUsed()
    {
        string missing = Path.Combine(Temp(), "cal.txt");
        Assert.Equal("create file fail!", Assert.Throws<Exception>(() => cal.SaveData2File(missing)).Message);
        Assert.Equal("Open file fail!", Assert.Throws<Exception>(() => cal.ReadDataFromFile(missing)).Message);

        string shortFile = Temp();
        File.WriteAllLines(shortFile, new[] { "0, 0, 0" });
        Assert.Equal("Open file fail!", Assert.Throws<Exception>(() => cal.ReadDataFromFile(shortFile)).Message);
        File.Delete(shortFile);
    }
}
