/*
 * Upgrades workflow content from format 12 to 13 by pruning the ports, properties and
 * interchangeable inputs of template blocks whose identifiers refer to blocks that are not
 * parse-string or parse-number blocks. It works in two phases. UpdateBlock records the ids of
 * parse blocks and queues every element of each template block together with its owner. Cleanup
 * then tests each queued element, so a template may refer to a parse block that appears later in
 * the list. The four sets are instance fields that are never cleared, so their contents carry over
 * to later UpdateContent calls on the same instance. Connections and signal flags are left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Parse.Numbers;
using SympholightCore.Workflow.Blocks.Parse.Strings;
using SympholightCore.Workflow.Model;

// Конвертирует контент нодового редактора из версии 12 в версию 13.
namespace SympholightCore.ShowManagement.Persistence.Workflow
{
    public class PersistentWorkflowContentUpdater12To13 : IPersistentWorkflowContentUpdater
    {
        /// <summary>
        /// Each element is paired with its owning block so Cleanup knows which collection to remove
        /// it from; tuples compare by their components.
        /// </summary>
        private readonly HashSet<Tuple<PersistentWorkflowPort, PersistentWorkflowBlock>> portsToCleanup = new HashSet<Tuple<PersistentWorkflowPort, PersistentWorkflowBlock>>();
        private readonly HashSet<Tuple<PersistentWorkflowProperty, PersistentWorkflowBlock>> propertiesToCleanup = new HashSet<Tuple<PersistentWorkflowProperty, PersistentWorkflowBlock>>();
        private readonly HashSet<Tuple<PersistentWorkflowInterchangeableInput, PersistentWorkflowBlock>> interchangeableInputsToCleanup = new HashSet<Tuple<PersistentWorkflowInterchangeableInput, PersistentWorkflowBlock>>();
        private readonly HashSet<Guid> templateBlockIds = new HashSet<Guid>();

        public void UpdateContent(
            ref List<PersistentWorkflowBlock> blocks,
            ref List<PersistentWorkflowConnection> connections,
            ref List<PersistentWorkflowSignalFlag> signalFlags)
        {
            foreach (PersistentWorkflowBlock block in blocks)
            {
                UpdateBlock(block);
            }

            // Must come after the loop, since templateBlockIds is only complete once every block
            // has been visited.
            Cleanup();
        }

        private void UpdateBlock(PersistentWorkflowBlock block)
        {
            if (block.Type == ParseStringBlock.Type.Identifier || block.Type == ParseNumberBlock.Type.Identifier)
            {
                templateBlockIds.Add(block.Id);
            }
            else if (block.Type == TemplateBlock.Type.Identifier)
            {
                foreach (PersistentWorkflowPort port in block.Ports)
                {
                    // Every element is queued unfiltered and removal is deferred, because removing
                    // here would change block.Ports while foreach is enumerating it.
                    portsToCleanup.Add(new Tuple<PersistentWorkflowPort, PersistentWorkflowBlock>(port, block));
                }

                foreach (PersistentWorkflowProperty property in block.Properties)
                {
                    propertiesToCleanup.Add(new Tuple<PersistentWorkflowProperty, PersistentWorkflowBlock>(property, block));
                }

                foreach (PersistentWorkflowInterchangeableInput interchangeableInput in block.InterchangeableInputs)
                {
                    interchangeableInputsToCleanup.Add(new Tuple<PersistentWorkflowInterchangeableInput, PersistentWorkflowBlock>(interchangeableInput, block));
                }
            }
        }

        private void Cleanup()
        {
            foreach (var element in portsToCleanup)
            {
                // For an identifier such as "<guid>:name", the first part is parsed as a Guid.
                // Ports have no length check or catch around this parse, so that part must be
                // valid Guid text.
                string[] elementElements = element.Item1.Identifier.Split(':');
                if (!templateBlockIds.Contains(new Guid(elementElements[0])))
                {
                    element.Item2.Ports.Remove(element.Item1);
                }
            }

            foreach (var element in propertiesToCleanup)
            {
                string[] elementElements = element.Item1.Identifier.Split(':');
                // Only identifiers with exactly one colon are tested. Those with any other count
                // are kept, and so are those whose first part fails to parse, because the
                // exception is swallowed.
                if (elementElements.Length == 2)
                {
                    try
                    {
                        if (!templateBlockIds.Contains(new Guid(elementElements[0])))
                        {
                            element.Item2.Properties.Remove(element.Item1);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            foreach (var element in interchangeableInputsToCleanup)
            {
                string[] elementElements;
                // An input's identifier comes from its port or its property, depending on its
                // Type. If that member is null, elementElements is null and the input is kept.
                if (element.Item1.Type == InterchangeableInputType.Port)
                {
                    elementElements = element.Item1.Port?.Identifier.Split(':');
                }
                else
                {
                    elementElements = element.Item1.Property?.Identifier.Split(':');
                }

                if (elementElements != null && !templateBlockIds.Contains(new Guid(elementElements[0])))
                {
                    element.Item2.InterchangeableInputs.Remove(element.Item1);
                }
            }
        }
    }
}
