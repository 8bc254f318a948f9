namespace Torverex.Content.Model.RgbwColorMapping
{
    /// <summary>
    /// How the white channel of RGBW output is got from a colour.
    /// </summary>
    public enum WhiteChannelMapping
    {
        Calculated,
        Extraction2
    }
}
