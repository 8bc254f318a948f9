namespace Torverex.Content.Model.Animation
{
    /// <summary>
    /// The component of a vector that an animation drives. The members are the renderer's (not
    /// rebuilt here).
    /// </summary>
    public enum VectorAnimationComponent
    {
    }
}
