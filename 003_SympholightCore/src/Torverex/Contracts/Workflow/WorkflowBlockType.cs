namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// Kinds of workflow blocks that callers outside the engine ask for by name.
    /// </summary>
    public enum WorkflowBlockType
    {
        Value,
        FetchContent,
        DaliGroup
    }
}
