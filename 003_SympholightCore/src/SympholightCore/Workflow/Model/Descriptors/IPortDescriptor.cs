namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Describes a port of a block type.
    /// </summary>
    public interface IPortDescriptor
    {
        string Identifier { get; }
        string DisplayName { get; }
        PortDirection Direction { get; }
        PortClass PortClass { get; }
        string Category { get; }
        IPortAttribute[] Attributes { get; }
        bool HasAttribute(int id);
        IPortAttribute GetAttribute(int id);
        IPortDescriptor AddAttributes(params IPortAttribute[] attributes);
        IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner);
    }
}
