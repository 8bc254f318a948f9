namespace Torverex.Contracts.Internal.KeyValueStore
{
    public interface IEngineConfigurationBuilder
    {
        IEngineConfiguration BuildConfiguration(IEngineInstanceId engineInstanceId);
    }
}
