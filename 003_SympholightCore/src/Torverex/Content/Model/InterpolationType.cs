namespace Torverex.Content.Model
{
    /// <summary>
    /// The curve a fade follows.
    /// </summary>
    public enum InterpolationType
    {
        Linear,
        Step
    }
}
