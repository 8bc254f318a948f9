namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// A port of a running block that carries values of the given type.
    /// </summary>
    public interface IRuntimeDataPort<TRuntimeValueType> : IRuntimePort
    {
        TRuntimeValueType CurrentValue { get; }
    }
}
