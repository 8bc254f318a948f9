namespace Torverex.Contracts.Internal.PublishSubscribe
{
    /// <summary>
    /// Publishes messages on the new engine's publish-subscribe service.
    /// </summary>
    public interface IPublishSubscribe
    {
        void Publish(string channel, string message);
    }
}
