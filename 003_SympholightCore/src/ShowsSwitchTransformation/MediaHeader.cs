namespace ShowsSwitchTransformation
{
    /// <summary>
    /// A show as the show switch page lists it; the page marks the show it was made for by
    /// reference (object equality).
    /// </summary>
    internal sealed class MediaHeader
    {
    }
}
