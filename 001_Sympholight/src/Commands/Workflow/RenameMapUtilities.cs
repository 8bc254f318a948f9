namespace Sympholight.Commands.Workflow
{
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Persistence;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Helpers that copy persistent templates under new identifiers and remap identifiers through rename maps.
    /// </summary>
    internal static class RenameMapUtilities
    {
        /// <summary>
        /// Separator between the block identifier and the rest of a port or property identifier.
        /// </summary>
        private const char IdentifierSeparator = '.';

        /// <summary>
        /// Creates a new instance of a persistent template.
        /// </summary>
        /// <param name="template">Template to copy.</param>
        /// <param name="blockId">Identifier of the new template block.</param>
        /// <param name="templateId">Template identifier.</param>
        /// <param name="tabId">Tab identifier.</param>
        /// <returns>The new template instance.</returns>
        public static IPersistentWorkflowTemplate GetNewInstance(this IPersistentWorkflowTemplate template, Guid blockId, Guid templateId, Guid tabId)
        {
            // This is an extension method, so callers can write template.GetNewInstance(...).
            return CloneTemplate(template, blockId, templateId, tabId);
        }

        /// <summary>
        /// Creates a new template definition whose template block, template and tab share the same identifier.
        /// </summary>
        /// <param name="template">Template to copy.</param>
        /// <param name="templateId">Identifier of the new template.</param>
        /// <returns>The new template definition.</returns>
        public static IPersistentWorkflowTemplate CreateTemplateDefinition(IPersistentWorkflowTemplate template, Guid templateId)
        {
            // The one id is used for the template block, the template and the tab, so a definition
            // is keyed by a single Guid.
            IPersistentWorkflowTemplate newTemplate = CloneTemplate(template, templateId, templateId, templateId);
            newTemplate.Version = 1;
            for (int i = 0; i < newTemplate.Blocks.Count; i++)
            {
                PersistentWorkflowBlock block = newTemplate.Blocks[i];
                // After cloning, the template block carries templateId as its id, so this finds
                // it. The loop stops at the first match.
                if (block.Id == templateId)
                {
                    block.TemplateId = templateId;
                    // A definition block belongs to no tab, so TabView is cleared. Its
                    // TemplateVersion records the version, here "1".
                    block.TabView = Guid.Empty;
                    block.TemplateVersion = newTemplate.Version.ToString();
                    break;
                }
            }

            return newTemplate;
        }

        /// <summary>
        /// Replaces the block identifier part of an identifier using the given rename map.
        /// </summary>
        /// <param name="identifier">Identifier to update.</param>
        /// <param name="renameMap">Map from original block identifiers to new ones.</param>
        public static void ChangeConnectionPortIdsFromRenameMap(ref string identifier, Dictionary<Guid, Guid> renameMap)
        {
            string originalIdentifier = identifier;
            // Identifiers look like "<blockGuid>.<rest>". For example, "3f2…a1.Out" becomes "<new
            // guid>.Out" when the map holds 3f2…a1. Only the first dot-separated part is replaced
            // and parts[1] is kept, so any text after a second dot is dropped.
            string[] parts = originalIdentifier.Split(new[] { IdentifierSeparator });
            Guid originalId;
            Guid newId;
            // Identifiers whose first part is not a Guid, or whose block is not in the map, are
            // left unchanged.
            if (Guid.TryParse(parts[0], out originalId) && renameMap.TryGetValue(originalId, out newId))
            {
                identifier = newId.ToString() + IdentifierSeparator + parts[1];
            }
        }

        /// <summary>
        /// Copies a persistent template, giving new identifiers to its blocks and signal flags.
        /// </summary>
        /// <param name="template">Template to copy.</param>
        /// <param name="blockId">Identifier of the new template block.</param>
        /// <param name="templateId">Template identifier.</param>
        /// <param name="tabId">Tab identifier.</param>
        /// <returns>The copied template.</returns>
        private static IPersistentWorkflowTemplate CloneTemplate(IPersistentWorkflowTemplate template, Guid blockId, Guid templateId, Guid tabId)
        {
            // This maps each original block id to its new id. Connections and identifiers are
            // rewritten through it afterwards.
            Dictionary<Guid, Guid> blockRenameMap = new Dictionary<Guid, Guid>();
            IPersistentWorkflowTemplate newTemplate = new PersistentWorkflowTemplate
            {
                TabId = tabId,
                TemplateId = templateId,
                TemplateBlockId = blockId,
                Version = template.Version,
                TargetWorkflowModelVersion = template.TargetWorkflowModelVersion,
                PersistentWorkflowTemplateVersion = template.PersistentWorkflowTemplateVersion,
                Name = template.Name,
                Category = template.Category,
                Blocks = new List<PersistentWorkflowBlock>(template.Blocks.Count),
                Connections = new List<PersistentWorkflowConnection>(template.Connections.Count),
                SignalFlags = new List<PersistentWorkflowSignalFlag>(template.SignalFlags.Count)
            };

            // Flags are renamed first, because the block loop below needs the finished flag map to
            // remap port flag lists.
            Dictionary<Guid, Guid> signalFlagRenameMap = new Dictionary<Guid, Guid>();
            for (int i = 0; i < template.SignalFlags.Count; i++)
            {
                Guid newSignalFlagId = Guid.NewGuid();
                PersistentWorkflowSignalFlag signalFlag = new PersistentWorkflowSignalFlag(template.SignalFlags[i]);
                signalFlagRenameMap.Add(signalFlag.Id, newSignalFlagId);
                signalFlag.Id = newSignalFlagId;
                newTemplate.SignalFlags.Add(signalFlag);
            }

            PersistentWorkflowBlock newTemplateBlock = null;
            for (int i = 0; i < template.Blocks.Count; i++)
            {
                // Each block is copied, and the copy's TargetId is cleared.
                PersistentWorkflowBlock block = new PersistentWorkflowBlock(template.Blocks[i]) { TargetId = null };
                if (block.Id == template.TemplateBlockId)
                {
                    // The template block takes the caller's blockId and lives on tabId. Its port
                    // flag lists are emptied.
                    blockRenameMap.Add(block.Id, blockId);
                    block.Id = blockId;
                    block.TabView = tabId;
                    newTemplateBlock = block;
                    for (int j = 0; j < block.Ports?.Count; j++)
                    {
                        block.Ports[j].SignalFlags?.Clear();
                    }
                }
                else
                {
                    // Inner blocks are placed on the tab named by the new template block id, so
                    // they show under that instance.
                    block.TabView = blockId;
                    Guid newBlockId = Guid.NewGuid();
                    blockRenameMap.Add(block.Id, newBlockId);
                    block.Id = newBlockId;
                    for (int j = 0; j < block.Ports.Count; j++)
                    {
                        // The indexer on the flag map throws if a port lists a flag that is not
                        // among the template's own flags.
                        RemapSignalFlags(block.Ports[j], signalFlagRenameMap);
                    }

                    for (int j = 0; j < block.InterchangeableInputs.Count; j++)
                    {
                        if (block.InterchangeableInputs[j].Type == SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                        {
                            RemapSignalFlags(block.InterchangeableInputs[j].Port, signalFlagRenameMap);
                        }
                    }
                }

                newTemplate.Blocks.Add(block);
            }

            // A template without its template block cannot be instantiated, because the remapping
            // below depends on it.
            if (newTemplateBlock == null)
            {
                throw new Exception("The template block could not be found in the persistent template.");
            }

            for (int i = 0; i < newTemplateBlock.Ports.Count; i++)
            {
                // The template block's port and property identifiers embed inner block ids, so
                // they are rewritten to the new ids.
                ChangeConnectionPortIdsFromRenameMap(ref newTemplateBlock.Ports[i].Identifier, blockRenameMap);
            }

            for (int i = 0; i < newTemplateBlock.Properties.Count; i++)
            {
                ChangeConnectionPortIdsFromRenameMap(ref newTemplateBlock.Properties[i].Identifier, blockRenameMap);
            }

            for (int i = 0; i < newTemplateBlock.InterchangeableInputs.Count; i++)
            {
                if (newTemplateBlock.InterchangeableInputs[i].Type == SympholightCore.Workflow.Model.InterchangeableInputType.Port)
                {
                    ChangeConnectionPortIdsFromRenameMap(ref newTemplateBlock.InterchangeableInputs[i].Port.Identifier, blockRenameMap);
                }
                else
                {
                    ChangeConnectionPortIdsFromRenameMap(ref newTemplateBlock.InterchangeableInputs[i].Property.Identifier, blockRenameMap);
                }
            }

            for (int i = 0; i < template.Connections.Count; i++)
            {
                PersistentWorkflowConnection connection = new PersistentWorkflowConnection(template.Connections[i]);
                // Both ends must be blocks of this template. Otherwise the indexer throws
                // KeyNotFoundException.
                connection.InBlockId = blockRenameMap[connection.InBlockId];
                connection.OutBlockId = blockRenameMap[connection.OutBlockId];
                // Guid.Empty means the connection has no flag, so there is nothing to remap.
                if (connection.SignalFlagId != Guid.Empty)
                {
                    connection.SignalFlagId = signalFlagRenameMap[connection.SignalFlagId];
                }

                newTemplate.Connections.Add(connection);
            }

            return newTemplate;
        }

        /// <summary>
        /// Replaces the signal flag identifiers of a port using the given rename map.
        /// </summary>
        /// <param name="port">Port to update.</param>
        /// <param name="signalFlagRenameMap">Map from original signal flag identifiers to new ones.</param>
        private static void RemapSignalFlags(PersistentWorkflowPort port, Dictionary<Guid, Guid> signalFlagRenameMap)
        {
            if (port.SignalFlags != null)
            {
                for (int i = 0; i < port.SignalFlags.Count; i++)
                {
                    // The list is changed in place on the copied port. This relies on the copy
                    // constructor having given the port its own list.
                    port.SignalFlags[i] = signalFlagRenameMap[port.SignalFlags[i]];
                }
            }
        }
    }
}
