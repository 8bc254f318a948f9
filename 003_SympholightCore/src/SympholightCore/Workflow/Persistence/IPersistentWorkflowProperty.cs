using System.Collections.Generic;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of a block property.
    /// </summary>
    public interface IPersistentWorkflowProperty
    {
        string Identifier { get; set; }
        string DisplayName { get; set; }
        string Value { get; set; }
        string ValueType { get; set; }
        List<string> Keys { get; set; }
        List<string> Values { get; set; }
        List<string> ValueTypes { get; set; }
    }
}
