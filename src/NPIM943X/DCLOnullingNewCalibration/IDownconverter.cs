/*
 * Declares the COM-visible contract for controlling a downconverter, together with the enums it
 * exposes: bypass or preamp choices for the lowband and highband paths, IF output filter
 * selection, and a choice of three IF frequencies. Most members are read-write settings for paths,
 * attenuation, LO, RF and IF. HighPowerProtectionEnabled, IFCenterFrequency, ActualRfInputLevel
 * and SettlingTime are read-only.
 */
using System.Reflection;


namespace Agilent.NPIM943X.DCLOnullingNewCalibration
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public enum HighbandPaths
    {
        /// <summary>
        /// Explicit values fix the integers that COM clients see: 0 selects bypass and 1 selects
        /// the preamp.
        /// </summary>
        Bypass = 0,
        Preamp = 1
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public enum LowbandPaths
    {
        Bypass = 0,
        Preamp = 1
    }

    /// <summary>
    /// Declares no named members, so a value of this type can only be 0 or an integer cast to it,
    /// and Enum.GetValues returns an empty array for it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public enum IfOutputFilters
    {
    }


    [Obfuscation(Exclude = true)]
    public enum IfFrequencies
    {
        /// <summary>
        /// LoNullingAlign maps _300MHz and _1400MHz to their frequencies explicitly and treats
        /// every other value, including _2000MHz, as 2000 MHz.
        /// </summary>
        _300MHz = 0,
        _1400MHz = 1,
        _2000MHz = 2
    }




    [System.Runtime.InteropServices.ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public interface IDownconverter
    {
        bool HighPowerProtectionEnabled
        {
            get;
        }

        bool BypassEnabled
        {
            get;
            set;
        }
        LowbandPaths LowbandPath
        {
            get;
            set;
        }
        HighbandPaths HighbandPath
        {
            get;
            set;
        }
        double LowbandAttenuation
        {
            get;
            set;
        }
        double HighbandAttenuation
        {
            get;
            set;
        }
        bool UseSecondConverter
        {
            get;
            set;
        }
        bool UseHighSideLO
        {
            get;
            set;
        }

        double LoInputFrequency
        {
            get;
            set;
        }

        double LoPowerLevel
        {
            get;
            set;
        }

        double RfCenterFrequency
        {
            get;
            set;
        }

        double IFCenterFrequency
        {
            get;
        }

        bool AutoAttenuation
        {
            get;
            set;
        }

        double RfPowerLevel
        {
            get;
            set;
        }

        double PeakToAverage
        {
            get;
            set;
        }

        double RfAttenuation
        {
            get;
            set;
        }

        IfOutputFilters IfOutputFilters
        {
            get;
            set;
        }

        IfFrequencies IfFrequencies
        {
            get;
            set;
        }

        bool IfOutputFilterBypass
        {
            get;
            set;
        }
        double IfAttenuation
        {
            get;
            set;
        }
        double ActualRfInputLevel
        {
            get;
        }

        double SettlingTime
        {
            get;
        }
    }
}
