namespace Torverex.Base.Protection
{
    /// <summary>
    /// The licence level of this installation. Checks compare levels, so the order counts:
    /// None and Invalid lowest, then Demo &lt; Test &lt; Basic &lt; the licensed levels &lt; Developer.
    /// </summary>
    public enum LicenseLevel
    {
        None,
        Invalid,
        Demo,
        Test,
        Basic,
        BasicNetwork,
        Network,
        NetworkWithStatistics,
        NetworkWithStatisticsAndLANPresence,
        Colorblind,
        Standard,
        Professional,
        Premium,
        ProAV,
        Project,
        Licensed,
        LicensedToPlay,
        LicensedToDistribute,
        StudentLicensed,
        Unlocked,
        Ultimate,
        UltimateLE,
        Full,
        Developer
    }
}
