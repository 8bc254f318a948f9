using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// An event that reaches a block on one of its ports, as a script block reads it: the port it
    /// arrived on.
    /// </summary>
    internal interface IScriptInterpretation
    {
        IPortDescriptor PortDescriptor { get; }
    }
}
