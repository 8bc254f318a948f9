/*
 * Upgrades workflow content from format 9 to 10 in one pass over the blocks that dispatches on
 * block type. Operating-mode blocks lose one obsolete interchangeable input. Timestamp blocks get
 * an extra property appended without a check for an existing one. Keyboard-pull blocks get a new
 * value type for their layout property, and blocks of one legacy type are converted by
 * ConvertSlotNumberBlockType. Afterwards, every connection whose in-port identifier matches the
 * removed input's identifier is dropped, whichever block it enters. Signal flags are not touched.
 */
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Identifiers.Timestamps;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;

// Конвертирует контент нодового редактора из версии 9 в версию 10.
namespace SympholightCore.ShowManagement.Persistence.Workflow
{
    public class PersistentWorkflowContentUpdater9To10 : IPersistentWorkflowContentUpdater
    {
        public void UpdateContent(
            ref List<PersistentWorkflowBlock> blocks,
            ref List<PersistentWorkflowConnection> connections,
            ref List<PersistentWorkflowSignalFlag> signalFlags)
        {
            foreach (PersistentWorkflowBlock block in blocks)
            {
                // Удалим устаревший динамический вход у блока режима работы.
                if (block.Type.Equals(OperatingModeBlock.Type.Identifier))
                {
                    // At most one input is removed per block: the scan stops at the first input
                    // whose port, checked before its property, has the obsolete identifier.
                    PersistentWorkflowInterchangeableInput removed = null;
                    for (int index = 0; index < block.InterchangeableInputs.Count; index++)
                    {
                        PersistentWorkflowInterchangeableInput input = block.InterchangeableInputs[index];
                        if (input.Port != null && input.Port.Identifier == "AdRFpk7wRhaqC1sq4frTQKPSC5anAq3f")
                        {
                            removed = input;
                            break;
                        }

                        if (input.Property != null && input.Property.Identifier == "AdRFpk7wRhaqC1sq4frTQKPSC5anAq3f")
                        {
                            removed = input;
                            break;
                        }
                    }

                    if (removed != null)
                    {
                        // Removal happens after the scan, so the index loop never runs over a
                        // shrinking list.
                        block.InterchangeableInputs.Remove(removed);
                    }
                }
                else if (block.Type.Equals(TimestampBlock.Type.Identifier))
                {
                    // Добавим свойство блоку отметки времени.
                    block.Properties.Add(new PersistentWorkflowProperty() 
                    { 
                        Identifier = "cj0qTEpQGUqJcAMDQHcstlAGrjxS9ayQ", 
                        Value = "6t8JWKICoC0PlhFDLlraI3xSnpr0QPlI", 
                        ValueType = "Cv3iNTrnhroX0t38aa4JUR7VB6QFfr5J" 
                    });
                }
                else if (block.Type.Equals(KeyboardPullBlock.Type.Identifier))
                {
                    // Only the first property with the layout identifier is retyped; its Value is
                    // kept as it is.
                    for (int index = 0; index < block.Properties.Count; index++)
                    {
                        if (block.Properties[index].Identifier.Equals(KeyboardPullBlock.LayoutProperty.Identifier))
                        {
                            block.Properties[index].ValueType = "2toxXAudhkYYyFGwvTLg7qzezYWbbRwZ";
                            break;
                        }
                    }
                }
                else if (block.Type.Equals("AxZC3bi87wDouVG1Y3BdbSunxbF3xNod"))
                {
                    // Конвертируем устаревшие блоки номера слота.
                    ConvertSlotNumberBlockType(block);
                }
            }

            // Удалим соединения с удалёнными динамическими входами.
            List<PersistentWorkflowConnection> propertyConnections = new List<PersistentWorkflowConnection>();
            // Matching connections are collected first, because removing from connections during
            // this foreach would invalidate the enumerator. The match uses only the port
            // identifier, not the block id.
            foreach (PersistentWorkflowConnection connection in connections)
            {
                if (connection.InPortIdentifier == "AdRFpk7wRhaqC1sq4frTQKPSC5anAq3f")
                {
                    propertyConnections.Add(connection);
                }
            }

            if (propertyConnections.Count > 0)
            {
                for (int index = 0; index < propertyConnections.Count; index++)
                {
                    connections.Remove(propertyConnections[index]);
                }

                propertyConnections.Clear();
            }
        }

        /// <summary>
        /// Retypes a legacy slot-number block. The type becomes ObtainSlotNumberSelectableBlock,
        /// the allow-empty property gets that block's declared value type, and any property whose
        /// identifier contains a fixed substring gets another fixed value type. Property values and
        /// all other properties stay unchanged.
        /// </summary>
        private static void ConvertSlotNumberBlockType(PersistentWorkflowBlock block)
        {
            block.Type = ObtainSlotNumberSelectableBlock.Type.Identifier;
            foreach (PersistentWorkflowProperty prop in block.Properties)
            {
                if (prop.Identifier.Equals(ObtainSlotNumberSelectableBlock.AllowEmptyProperty.Identifier))
                {
                    // This branch is tested first, so the allow-empty property is never also
                    // caught by the substring test below.
                    prop.ValueType = ObtainSlotNumberSelectableBlock.AllowEmptyProperty.Type.Name;
                }
                else if (prop.Identifier.Contains("Hq3nV8sLw2PkT6yRzC9mXd4fGb7JeN1u"))
                {
                    // Contains rather than Equals, so every identifier holding the substring
                    // anywhere is retyped.
                    prop.ValueType = "9YpijxDUgy3Bxxw1claXsyy10l981LV7";
                }
            }
        }
    }
}
