/*
 * Two concrete tables that split a requested IF attenuation between the pre and post stages, where
 * the nominal total of an entry is PreAtt plus PostAtt. Building either one fills its table and
 * overwrites the shared static TotalNumber, which the IF gain adjustment in LoNullingAlign uses as
 * its index limit.
 */
namespace Agilent.MimeVia.ModuleDriver.TRxModule.Boards.DownConverter
{
    /// <summary>
    /// Covers 0 to 62 dB nominal in 2 dB steps over 32 entries, so the total is twice the index:
    /// index 6 gives (2, 10) = 12 dB and index 20 gives (16, 24) = 40 dB. Each step raises only one
    /// stage by 2, and the pre stage tops out at 30 and the post stage at 32.
    /// </summary>
    internal class IFAttP15 : AbstractIFAttenuator
    {
        internal IFAttP15()
        {
            mIFAttSetting = new IfAttenSetting[] {  new IfAttenSetting(0, 0),   //at 0;
                                                    new IfAttenSetting(0, 2),   //at 2;
                                                    new IfAttenSetting(0, 4),   //at 4;
                                                    new IfAttenSetting(0, 6),   //at 6;
                                                    new IfAttenSetting(0, 8),   //at 8;
                                                    new IfAttenSetting(0, 10),  //at 10;
                                                    new IfAttenSetting(2, 10),  //at 12;
                                                    new IfAttenSetting(4, 10),  //at 14;
                                                    new IfAttenSetting(6, 10),  //at 16;
                                                    new IfAttenSetting(8, 10),  //at 18;
                                                    new IfAttenSetting(8, 12),  //at 20;
                                                    new IfAttenSetting(8, 14),  //at 22;
                                                    new IfAttenSetting(8, 16),  //at 24;
                                                    new IfAttenSetting(10, 16), //at 26;
                                                    new IfAttenSetting(12, 16), //at 28;
                                                    new IfAttenSetting(12, 18), //at 30;
                                                    new IfAttenSetting(12, 20), //at 32;
                                                    new IfAttenSetting(12, 22), //at 34;
                                                    new IfAttenSetting(12, 24), //at 36;
                                                    new IfAttenSetting(14, 24), //at 38;
                                                    new IfAttenSetting(16, 24), //at 40;
                                                    new IfAttenSetting(16, 26), //at 42;
                                                    new IfAttenSetting(18, 26), //at 44;
                                                    new IfAttenSetting(20, 26), //at 46;
                                                    new IfAttenSetting(20, 28), //at 48;
                                                    new IfAttenSetting(20, 30), //at 50;
                                                    new IfAttenSetting(22, 30), //at 52;
                                                    new IfAttenSetting(22, 32), //at 54;
                                                    new IfAttenSetting(24, 32), //at 56;
                                                    new IfAttenSetting(26, 32), //at 58;
                                                    new IfAttenSetting(28, 32), //at 60;
                                                    new IfAttenSetting(30, 32)  //at 62;
                                                 };
            // Sets TotalNumber to 32; building another attenuator class later replaces this value
            // for every user.
            mTotalNumber = mIFAttSetting.Length;
        }
    }

    /// <summary>
    /// Keeps the post stage fixed at 10 and raises the pre stage from 0 to 30, so index n gives 10
    /// + 2n dB, from 10 to 40 dB nominal.
    /// </summary>
    internal class IFAttP1 : AbstractIFAttenuator
    {
        internal IFAttP1()
        {
            // Holds 17 entries, matching IfAttenNumberOfSettings. The final two entries are both
            // (30, 10), so a pair lookup for (30, 10) returns 15, the first match, and index 15 or
            // 16 both yield the same 40 dB setting.
            mIFAttSetting = new IfAttenSetting[] {  new IfAttenSetting(0, 10),  //at 10;
                                                    new IfAttenSetting(2, 10),  //at 12;
                                                    new IfAttenSetting(4, 10),  //at 14;
                                                    new IfAttenSetting(6, 10),  //at 16;
                                                    new IfAttenSetting(8, 10),  //at 18;
                                                    new IfAttenSetting(10, 10), //at 20;
                                                    new IfAttenSetting(12, 10), //at 22;
                                                    new IfAttenSetting(14, 10), //at 24;
                                                    new IfAttenSetting(16, 10), //at 26;
                                                    new IfAttenSetting(18, 10), //at 28;
                                                    new IfAttenSetting(20, 10), //at 30;
                                                    new IfAttenSetting(22, 10), //at 32;
                                                    new IfAttenSetting(24, 10), //at 34;
                                                    new IfAttenSetting(26, 10), //at 36;
                                                    new IfAttenSetting(28, 10), //at 38;
                                                    new IfAttenSetting(30, 10),  //at 40;
                                                    new IfAttenSetting(30, 10)   //at 40;
                                                 };
            // Sets TotalNumber to 17, so a gain search bounded by it stays within this table.
            mTotalNumber = mIFAttSetting.Length;
        }
    }
}
