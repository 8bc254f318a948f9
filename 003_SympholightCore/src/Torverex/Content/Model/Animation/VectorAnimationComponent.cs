namespace Torverex.Content.Model.Animation
{
    /// <summary>
    /// The component of a vector that an animation drives (the timeline shows it after the
    /// property, e.g. "Position.X").
    /// </summary>
    public enum VectorAnimationComponent
    {
        X,
        Y,
        Z
    }
}
