namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// An input or output of a running workflow block.
    /// </summary>
    public interface IRuntimePort
    {
        string Identifier { get; }
        string Prefix { get; }
        string Postfix { get; }
        bool HasRuntimeError { get; }
    }
}
