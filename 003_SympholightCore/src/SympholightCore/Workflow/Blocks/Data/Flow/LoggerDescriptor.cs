using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Data.Flow
{
    /// <summary>
    /// Describes the logger block: on an event or a new message it writes the message text (a port
    /// or, when switched, a property) to the workflow log at the message level (a text port or a
    /// LogLevel property) and passes the text on at DataOut. Its runtime is LoggerRuntimeBlock.
    /// </summary>
    internal static class LoggerDescriptor
    {
        public static readonly IBlockType Descriptor;
        public static readonly StringPortDescriptor DataOut;
        public static readonly InterchangeableInputDescriptor MessageText;
        public static readonly InterchangeableInputDescriptor MessageLevel;

        static LoggerDescriptor()
        {
            DataOut = new StringPortDescriptor("DataOut", "Data out", PortDirection.Out, AllowedPortModes.Active);
            MessageText = new InterchangeableInputDescriptor(
                new StringPortDescriptor("MessageText", "Message", PortDirection.In, AllowedPortModes.Active),
                new StringBlockPropertyDescriptor("MessageText", "Message", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Message"),
                InterchangeableInputType.Property);
            MessageLevel = new InterchangeableInputDescriptor(
                new StringPortDescriptor("MessageLevel", "Level", PortDirection.In, AllowedPortModes.Active),
                new EnumBlockPropertyDescriptor<LogLevel>("MessageLevel", "Level", LogLevel.Message, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Level"),
                InterchangeableInputType.Property);

            Descriptor = new BlockType("Logger", "Logger", true,
                new IPortDescriptor[] { CommonPortDescriptors.EventInput, DataOut },
                new BlockPropertyDescriptor[0],
                new[] { MessageText, MessageLevel });
        }
    }
}
