namespace MrxX10
{
    /// <summary>What the processor's back amplifier drives (sent as ARCBAS with this number).</summary>
    public enum BACK_AMP_SELECTION
    {
        MainBack = 0,
        Zone2 = 1,
        MainFrontBiAMP = 2,
    }

    /// <summary>The X10 models, and two of another version.</summary>
    public enum TYPE
    {
        MRX_710,
        MRX_510,
        MRX_310,
        A3D,
        NXA120,
    }
}
