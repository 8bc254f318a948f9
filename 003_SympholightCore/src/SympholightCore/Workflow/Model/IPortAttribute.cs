using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// An attribute that modifies a port's behaviour, identified by the id of its type.
    /// </summary>
    public interface IPortAttribute
    {
        int ID { get; }
        string Name { get; }
        object Value { get; set; }
        string ValueText { get; set; }
        event EventHandler<EventArgs> AttributeChanged;
        IPortAttribute Clone();
    }
}
