namespace Torverex.Content.Model
{
    /// <summary>
    /// Whether a method argument is passed in, given back, or both.
    /// </summary>
    public enum ContentObjectMethodArgumentDirection
    {
        In,
        Out,
        InOut
    }
}
