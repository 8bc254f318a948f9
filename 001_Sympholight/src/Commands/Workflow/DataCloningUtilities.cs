/*
 * Copies persistent workflow data so a caller can keep a snapshot that later edits to the source
 * object do not reach. The Clone overloads call one another. A block copy rebuilds its property,
 * port and interchangeable-input lists element by element, and a port copy rebuilds its attribute
 * list. An interchangeable input copies whichever of its port or property its type selects.
 * Connections and attributes have no nested lists, so their fields are assigned straight across.
 */
namespace Sympholight.Commands.Workflow
{
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using System.Collections.Generic;

    /// <summary>
    /// Helpers that create copies of persistent workflow data.
    /// </summary>
    internal static class DataCloningUtilities
    {
        /// <summary>
        /// Copies a persistent block.
        /// </summary>
        /// <param name="block">Block to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowBlock Clone(PersistentWorkflowBlock block)
        {
            // The three lists start empty, with the source counts as capacity, and are filled
            // below. The source's Properties, Ports and InterchangeableInputs must therefore be
            // non-null, because their Count is read here. Other fields are assigned directly, so a
            // reference-typed field among them points to the same object as the source.
            PersistentWorkflowBlock copy = new PersistentWorkflowBlock
            {
                Id = block.Id,
                Type = block.Type,
                DisplayName = block.DisplayName,
                PosX = block.PosX,
                PosY = block.PosY,
                TabView = block.TabView,
                TargetId = block.TargetId,
                TemplateId = block.TemplateId,
                TemplateVersion = block.TemplateVersion,
                ScheduleMode = block.ScheduleMode,
                ScheduleInstance = block.ScheduleInstance,
                Properties = new List<PersistentWorkflowProperty>(block.Properties.Count),
                Ports = new List<PersistentWorkflowPort>(block.Ports.Count),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(block.InterchangeableInputs.Count)
            };

            // Each element goes through its own overload, so the copy's lists hold new objects
            // rather than the source's element references; editing a copied property leaves the
            // source block unchanged.
            for (int i = 0; i < block.Properties.Count; i++)
            {
                copy.Properties.Add(Clone(block.Properties[i]));
            }

            for (int i = 0; i < block.Ports.Count; i++)
            {
                copy.Ports.Add(Clone(block.Ports[i]));
            }

            for (int i = 0; i < block.InterchangeableInputs.Count; i++)
            {
                copy.InterchangeableInputs.Add(Clone(block.InterchangeableInputs[i]));
            }

            return copy;
        }

        /// <summary>
        /// Copies a persistent property.
        /// </summary>
        /// <param name="property">Property to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowProperty Clone(PersistentWorkflowProperty property)
        {
            PersistentWorkflowProperty copy = new PersistentWorkflowProperty
            {
                Identifier = property.Identifier,
                DisplayName = property.DisplayName,
                Value = property.Value,
                ValueType = property.ValueType
            };

            // Keys, Values and ValueTypes are optional. A null list stays null in the copy instead
            // of becoming an empty list, so a later null test gives the same answer on the copy as
            // on the source.
            if (property.Keys != null)
            {
                copy.Keys = new List<string>(property.Keys);
            }

            if (property.Values != null)
            {
                copy.Values = new List<string>(property.Values);
            }

            if (property.ValueTypes != null)
            {
                copy.ValueTypes = new List<string>(property.ValueTypes);
            }

            return copy;
        }

        /// <summary>
        /// Copies a persistent port.
        /// </summary>
        /// <param name="port">Port to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowPort Clone(PersistentWorkflowPort port)
        {
            PersistentWorkflowPort copy = new PersistentWorkflowPort
            {
                Identifier = port.Identifier,
                DisplayName = port.DisplayName,
                Direction = port.Direction,
                Mode = port.Mode,
                Type = port.Type,
                ValueType = port.ValueType
            };

            // Attributes follows the same null rule: a null list stays null, and a non-null one is
            // rebuilt with one new attribute per source attribute.
            if (port.Attributes != null)
            {
                copy.Attributes = new List<PersistentWorkflowModelAttribute>(port.Attributes.Count);
                for (int i = 0; i < port.Attributes.Count; i++)
                {
                    copy.Attributes.Add(Clone(port.Attributes[i]));
                }
            }

            return copy;
        }

        /// <summary>
        /// Copies a persistent interchangeable input.
        /// </summary>
        /// <param name="input">Input to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowInterchangeableInput Clone(PersistentWorkflowInterchangeableInput input)
        {
            PersistentWorkflowInterchangeableInput copy = new PersistentWorkflowInterchangeableInput { Type = input.Type };
            // Only the member that matches Type is copied. For example, a Port-typed input gets a
            // cloned Port and keeps Property at its default. Every other type copies Property,
            // which must then be non-null, because the property overload reads its fields.
            if (input.Type == SympholightCore.Workflow.Model.InterchangeableInputType.Port)
            {
                copy.Port = Clone(input.Port);
            }
            else
            {
                copy.Property = Clone(input.Property);
            }

            return copy;
        }

        /// <summary>
        /// Copies a persistent connection.
        /// </summary>
        /// <param name="connection">Connection to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowConnection Clone(PersistentWorkflowConnection connection)
        {
            // SignalFlagId and SignalFlagIdSpecified are copied together, so the copy keeps the
            // same signal-flag link and presence marker as the source connection.
            return new PersistentWorkflowConnection
            {
                InBlockId = connection.InBlockId,
                OutBlockId = connection.OutBlockId,
                InPortIdentifier = connection.InPortIdentifier,
                OutPortIdentifier = connection.OutPortIdentifier,
                Color = connection.Color,
                SignalFlagId = connection.SignalFlagId,
                SignalFlagIdSpecified = connection.SignalFlagIdSpecified
            };
        }

        /// <summary>
        /// Copies a persistent model attribute.
        /// </summary>
        /// <param name="attribute">Attribute to copy.</param>
        /// <returns>The copy.</returns>
        public static PersistentWorkflowModelAttribute Clone(PersistentWorkflowModelAttribute attribute)
        {
            // Name and Value are assigned as they are, because an attribute holds no lists that
            // would need rebuilding.
            return new PersistentWorkflowModelAttribute { Name = attribute.Name, Value = attribute.Value };
        }
    }
}
