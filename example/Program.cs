using System;
using System.Globalization;
using Agilent.Instrument;
using Agilent.NewCalibration.Receiver;
using Agilent.NPIM943X.DCLOnullingNewCalibration;
using Agilent.NPIM943X.Downconverter;

// Aligns both tables on the stand-in board and analyzer, prints the DAC codes for the given LO
// frequencies, saves the tables, reads them back into a new LoNullingCal and prints them again.
// Usage: Example [file] [LO Hz ...]
class Program
{
    static void Main(string[] args)
    {
        string file = args.Length > 0 ? args[0] : "cal.txt";
        string[] los = args.Length > 1 ? args[1..] : new[] { "1412e6", "310e6" };

        ReceiverModule receiver = new ReceiverModule(new Register_Analyzer());
        InstrumentOperate analyzer = new InstrumentOperate();
        LoNullingCal cal = new LoNullingCal();
        Console.WriteLine("1400 MHz table: {0} of {1} points nulled", cal.Alignment(receiver, analyzer, 0), cal.FrequenciesNum_1400MHz);
        Console.WriteLine("300 MHz table: {0} of {1} points nulled", cal.Alignment(receiver, analyzer, 1), cal.FrequenciesNum_300MHz);
        PrintCodes(cal, los);

        cal.SaveData2File(file);
        LoNullingCal loaded = new LoNullingCal();
        loaded.ReadDataFromFile(file);
        Console.WriteLine("Read back from {0}:", file);
        PrintCodes(loaded, los);
    }

    static void PrintCodes(LoNullingCal cal, string[] los)
    {
        foreach (string text in los)
        {
            double lo = double.Parse(text, CultureInfo.InvariantCulture);
            IfFrequencies path = lo > 850e6 ? IfFrequencies._1400MHz : IfFrequencies._300MHz;
            Console.WriteLine("LO {0} MHz, {1} path: Ip, In, Qp, Qn = {2}", lo / 1e6, path, string.Join(", ", cal.Query(path, lo)));
        }
    }
}
