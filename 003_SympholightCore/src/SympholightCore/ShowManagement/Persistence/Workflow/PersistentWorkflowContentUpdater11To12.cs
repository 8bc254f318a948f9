/*
 * Upgrades stored node-editor workflow content from format 11 to 12 by editing blocks, ports,
 * properties and connections in place. UpdateContent visits every block once. One legacy block
 * type gets a new type, a renamed port with an added attribute, retargeted incoming connections,
 * and a leading boolean property telling whether that port existed. A second legacy type gets a
 * new type and the same boolean set to "False". After that, ask and notify blocks have their
 * interval property re-encoded by UpdateIntervalPropertyValue. Signal flags are not touched and
 * the ref lists are never reassigned.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;

// Конвертирует контент нодового редактора из версии 11 в версию 12.
namespace SympholightCore.ShowManagement.Persistence.Workflow
{
    public class PersistentWorkflowContentUpdater11To12 : IPersistentWorkflowContentUpdater
    {
        public void UpdateContent(
            ref List<PersistentWorkflowBlock> blocks,
            ref List<PersistentWorkflowConnection> connections,
            ref List<PersistentWorkflowSignalFlag> signalFlags)
        {
            foreach (PersistentWorkflowBlock block in blocks)
            {
                if (block.Type.Equals("fVDX9BtFCVoGoBQp2hKrtopG5BH4fulE"))
                {
                    block.Type = "YIYqIpbxy5wnNaV1bH7HP8FOiesukwdk";
                    // Stays false when no port carries the old identifier, and the inserted
                    // property then records "False".
                    bool nameProvided = false;
                    for (int portIndex = 0; portIndex < block.Ports.Count; portIndex++)
                    {
                        if (block.Ports[portIndex].Identifier.Equals("hmRSBxzst8LcGrZzV0JwXWmBLLG9uMsI"))
                        {
                            nameProvided = true;
                            block.Ports[portIndex].Identifier = "Atlyf21Aps0pD0gISS7x1c0dVZHaX2DK";
                            block.Ports[portIndex].Attributes.Add(new PersistentWorkflowModelAttribute()
                            { Name = "szkgf7UH6VOodgwz4ynFKWRoIX6Q1nY7", Value = "True" });

                            // Incoming connections are matched on this block's id as well as the
                            // old port identifier, so same-named ports on other blocks keep their
                            // connections. Without this step, connections into this port would
                            // still name the old identifier.
                            for (int connectionIndex = 0; connectionIndex < connections.Count; connectionIndex++)
                            {
                                PersistentWorkflowConnection connection = connections[connectionIndex];
                                if (block.Id == connection.InBlockId &&
                                    connection.InPortIdentifier.Equals("hmRSBxzst8LcGrZzV0JwXWmBLLG9uMsI"))
                                {
                                    connection.InPortIdentifier = "Atlyf21Aps0pD0gISS7x1c0dVZHaX2DK";
                                }
                            }
                        }
                    }

                    PersistentWorkflowProperty property = new PersistentWorkflowProperty()
                    {
                        Identifier = "t3gLZwxigPGCkbfoJoru9ms2JPCvfMhh",
                        DisplayName = "5Q635rvnnT5WcrgB4k95Xad3Z0J1XmA6",
                        ValueType = BoolBlockProperty.Type.Name,
                        Value = nameProvided ? "True" : "False"
                    };
                    // Inserting at index 0 makes the new flag the block's first property and
                    // shifts every existing one down by one.
                    block.Properties.Insert(0, property);
                }
                else if (block.Type.Equals("M6ghjAmeP8QJE58FUnPsgrwG28C0FIa5"))
                {
                    block.Type = "rFkBcCZgdN6RUCQgqdeS4PZ71qsIqQdV";
                    PersistentWorkflowProperty property = new PersistentWorkflowProperty()
                    {
                        Identifier = "t3gLZwxigPGCkbfoJoru9ms2JPCvfMhh",
                        DisplayName = "5Q635rvnnT5WcrgB4k95Xad3Z0J1XmA6",
                        ValueType = BoolBlockProperty.Type.Name,
                        Value = "False"
                    };
                    block.Properties.Insert(0, property);
                }

                // A separate if, not an else-if, so it runs for every block and sees block.Type
                // after any rewrite above.
                if (block.Type.Equals(AskBlock.Type.Identifier) ||
                    block.Type.Equals(AskWithDefaultActionBlock.Type.Identifier) ||
                    block.Type.Equals(NotifyBlock.Type.Identifier))
                {
                    UpdateIntervalPropertyValue(
                        block);
                }
            }
        }

        private static void UpdateIntervalPropertyValue(PersistentWorkflowBlock block)
        {
            // Only a property that still has the old value type matches, so a property already
            // converted is skipped and a second run leaves it as it is.
            PersistentWorkflowProperty persistentWorkflowProperty
                = block.Properties.Find(prop => prop.Identifier == "X22RUuu7hO0UNmHIIVXXNQ97jz7J6NHQ"
                                                && prop.ValueType == "Cv3iNTrnhroX0t38aa4JUR7VB6QFfr5J");
            if (persistentWorkflowProperty != null)
            {
                string value = persistentWorkflowProperty.Value;
                // The old text becomes the second component of the pair, with string.Empty as the
                // first. ToTextValue then serialises the pair back into the property's single
                // Value string.
                StringDescriptionPair stringDescriptionPair = new StringDescriptionPair(string.Empty, value);
                persistentWorkflowProperty.ValueType = "zRXuv2zc5IDVuatNEC2HchtJwuLH3tKB";
                persistentWorkflowProperty.Value = stringDescriptionPair.ToTextValue();
            }
        }
    }
}
