namespace Torverex.Base.Protection
{
    /// <summary>
    /// What a dongle holds before anything is read from it or ordered for it: no feature bit set
    /// and no DMX credits on top of those the dongle reports (the product's own defaults are not
    /// part of this source tree).
    /// </summary>
    public static class DefaultFeatures
    {
        /// <summary>The feature mask of a dongle with no feature.</summary>
        public const ulong DefaultDataUlong = 0x0UL;

        /// <summary>The DMX credits counted on top of the remaining credits a dongle reports.</summary>
        public const int DmxDefault = 0;
    }
}
