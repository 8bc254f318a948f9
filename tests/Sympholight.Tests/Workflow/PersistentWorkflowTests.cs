using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    public class PersistentWorkflowTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                using (var reader = new StringReader(writer.ToString()))
                    return (T)serializer.Deserialize(reader);
            }
        }

        [Fact]
        public void SavedBlockWithPortsPropertiesAndInputReadsBackThroughItsInterface()
        {
            var flag = Guid.NewGuid();
            var block = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "logic.and",
                DisplayName = "And",
                PosX = 10.5,
                TabView = Guid.NewGuid(),
                ScheduleMode = WorkflowScheduleModes.Dedicated,
                ScheduleInstance = Guid.NewGuid(),
                Properties = new List<PersistentWorkflowProperty> { new PersistentWorkflowProperty { Identifier = "invert", Value = "True", ValueType = "Bool" } },
                Ports = new List<PersistentWorkflowPort>
                {
                    new PersistentWorkflowPort { Identifier = "out", Direction = PortDirection.Out, Type = PortClass.DataPort, Mode = PortMode.Passive, SignalFlags = new List<Guid> { flag } }
                },
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>
                {
                    new PersistentWorkflowInterchangeableInput { Type = InterchangeableInputType.Port, Port = new PersistentWorkflowPort { Identifier = "in", Direction = PortDirection.In, Type = PortClass.EventPort, Mode = PortMode.Passive } }
                }
            };

            IPersistentWorkflowBlock loaded = RoundTrip(block);

            Assert.Equal(block.Id, loaded.Id);
            Assert.Equal(WorkflowScheduleModes.Dedicated, loaded.ScheduleMode);
            Assert.Equal(block.ScheduleInstance, loaded.ScheduleInstance);
            Assert.Equal("True", loaded.Properties[0].Value);
            IPersistentWorkflowPort port = loaded.Ports[0];
            Assert.Equal(PortDirection.Out, port.Direction);
            Assert.Equal(PortMode.Passive, port.Mode);
            Assert.Equal(flag, port.SignalFlags[0]);
            IPersistentWorkflowInterchangeableInput input = loaded.InterchangeableInputs[0];
            Assert.Equal(InterchangeableInputType.Port, input.Type);
            Assert.Null(input.Property);
            Assert.Equal(PortClass.EventPort, input.Port.Type);
        }

        [Fact]
        public void CopiedConnectionKeepsItsUnsetSignalFlag()
        {
            // An unset flag must stay unset after a copy and a save, or the loaded connection would
            // point at Guid.Empty as a flag.
            var connection = new PersistentWorkflowConnection { InBlockId = Guid.NewGuid(), InPortIdentifier = "in", OutBlockId = Guid.NewGuid(), OutPortIdentifier = "out" };

            IPersistentWorkflowConnection loaded = RoundTrip(new PersistentWorkflowConnection(connection));

            Assert.False(loaded.SignalFlagIdSpecified);
            Assert.Equal(connection.OutPortIdentifier, loaded.OutPortIdentifier);
            Assert.Equal(connection.InBlockId, loaded.InBlockId);
        }
    }
}
