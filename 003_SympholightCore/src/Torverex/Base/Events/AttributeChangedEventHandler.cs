namespace Torverex.Base.Events
{
    /// <summary>
    /// Handles the change of an attribute.
    /// </summary>
    public delegate void AttributeChangedEventHandler<T>(object sender, AttributeChangedEventArgs<T> e);
}
