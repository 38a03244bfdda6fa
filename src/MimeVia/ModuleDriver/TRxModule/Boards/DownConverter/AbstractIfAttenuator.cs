/*
 * Maps an attenuation index to a pair of pre- and post-attenuator values, using a table that each
 * subclass constructor fills, and maps a pair back to its index. Those constructors write the
 * static TotalNumber, so it holds the length of whichever table was built last and is shared by
 * every instance. Index lookup clamps out-of-range input to the table ends, and pair lookup
 * returns the first match or -1.
 */
namespace Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter
{
    internal abstract class AbstractIFAttenuator
    {

        internal class IfAttenSetting
        {
            internal int PreAtt;
            internal int PostAtt;
            internal IfAttenSetting(int pre, int post)
            {
                this.PreAtt = pre;
                this.PostAtt = post;
            }
        }



        // Normally, each attenuator step is 2db for custom order
        // 8906s test result show these steps are not exactly 2db each, 
        //   so here use table to correct this
        internal const int IfAttenNominalDbPerStep = 2;
        internal const int IfAttenNumberOfSettings = 17;

        protected IfAttenSetting[] mIFAttSetting;
        static protected int mTotalNumber;

        internal static int TotalNumber
        {
            get { return mTotalNumber; }
        }

        



        internal IfAttenSetting QueryIfAttenSetting(int index)
        {
            // Clamping means an index of -3 returns entry 0 and 99 returns the last entry.
            if (index < 0) index = 0;
            else if (index >= mIFAttSetting.Length)
                index = mIFAttSetting.Length - 1;
            return mIFAttSetting[index];
        }

        internal int QueryIfAttenSetting(int preatt, int postatt)
        {
            int i;

            for (i = 0; i < IfAttenNumberOfSettings; i++)
            {
                if (mIFAttSetting[i].PreAtt == preatt &&
                    mIFAttSetting[i].PostAtt == postatt)
                    break;
            }
            return i < IfAttenNumberOfSettings ? i : -1;
        }
    }
}
