using Agilent.Instrument;
using Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter;
using Agilent.NewCalibration.Receiver;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using Agilent.NPIM943X.Downconverter;
using Xunit;

public class ReceiverModuleTests
{
    const int D = LoNullingCal.DefaultNulling;

    readonly Register_Analyzer board = new Register_Analyzer();
    readonly ReceiverModule receiver;

    public ReceiverModuleTests()
    {
        receiver = new ReceiverModule(board);
    }

    // At 1412 MHz the board leaks I = 141, Q = -35 codes; only a tuned LO is nulled by them.
    [Fact]
    public void SetSecondLoFrequecyTunesTheBoard()
    {
        InstrumentOperate analyzer = new InstrumentOperate();
        receiver.SetIFAtt(0);
        receiver.Set2ndLoNUllDac(D + 141, D - 141, D - 35, D + 35);
        receiver.SecondLoFrequecy = 300e6;
        receiver.SetSecondLoFrequecy();
        receiver.SecondLoFrequecy = 1412e6;
        analyzer.Single();
        Assert.True(analyzer.ReadMakerAmplitude(1) > -50);

        receiver.SetSecondLoFrequecy();
        analyzer.Single();
        Assert.Equal(1412e6, receiver.SecondLoFrequecy);
        Assert.True(analyzer.ReadMakerAmplitude(1) < -50);
    }

    // IFAttP1: index 3 is (6, 10); the post attenuator goes out halved. Out of range clamps to
    // the table's own 17 entries, even after a 32-entry table was built.
    [Fact]
    public void SetIFAttUsesTheTableAndClampsTheIndex()
    {
        receiver.SetIFAtt(3);
        Assert.Equal(6u, board.AT3);
        Assert.Equal(5u, board.AT27);
        receiver.SetIFAtt(-1);
        Assert.Equal(0u, board.AT3);
        new IFAttP15();
        receiver.SetIFAtt(20);
        Assert.Equal(30u, board.AT3);
    }

    // IFAttP15: 2 dB a step from 0 to 62, neither stage above 32.
    [Fact]
    public void IFAttP15StepsTwoDbUpTo62()
    {
        IFAttP15 table = new IFAttP15();
        for (int i = 0; i < 32; i++)
        {
            AbstractIFAttenuator.IfAttenSetting setting = table.QueryIfAttenSetting(i);
            Assert.Equal(2 * i, setting.PreAtt + setting.PostAtt);
            Assert.True(setting.PreAtt <= 32 && setting.PostAtt <= 32);
        }
    }

    [Fact]
    public void ChoosingTheIFPathSetsSwitchesFilterAndLo()
    {
        receiver.ChooseIFFreuqncyPath(IfFrequencies._1400MHz);
        Assert.Equal((1, 1, 1), (board.SW_7_8_Num, board.SW_9_10_Num, board.IF2ndFilter_Num));
        Assert.Equal(1400e6, receiver.SecondLoFrequecy);

        receiver.ChooseIFFreuqncyPath(IfFrequencies._2000MHz);
        Assert.Equal((1, 1, 0), (board.SW_7_8_Num, board.SW_9_10_Num, board.IF2ndFilter_Num));
        Assert.Equal(2000e6, receiver.SecondLoFrequecy);

        // The 300 MHz path leaves the filter as it was.
        board.IF2ndFilter_Num = 7;
        receiver.ChooseIFFreuqncyPath(IfFrequencies._300MHz);
        Assert.Equal((0, 0, 7), (board.SW_7_8_Num, board.SW_9_10_Num, board.IF2ndFilter_Num));
        Assert.Equal(300e6, receiver.SecondLoFrequecy);
    }
}
