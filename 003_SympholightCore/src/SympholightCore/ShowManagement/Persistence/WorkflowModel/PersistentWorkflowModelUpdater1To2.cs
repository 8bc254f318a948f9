/*
 * Migrates a persisted workflow model from version 1 to version 2 in place, adding LED-state
 * properties to blocks of the three listed button-panel types. UpdateModel filters by model type
 * and version, stamps the new version, then hands each matching block to
 * AddLedRepresentsInternalButtonStateProperty. That method builds its property records through
 * UpdateProperty, so each one carries the descriptor's identifier, its type and a default of
 * false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    public sealed class PersistentWorkflowModelUpdater1To2 : IPersistentModelUpdater
    {
        // The set of already existing block types that have new properties and, therefore, need a modification to their persisted model.
        private readonly HashSet<string> _modelTypesWithNewProperties = new HashSet<string>
        {
            GlassTouchT6Block.Type.Identifier,
            GlassTouchT6RBlock.Type.Identifier,
            GlassTouchT12Block.Type.Identifier,
        };

        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only version 1 input is accepted here, and UpdateModel repeats the same check, so a
            // mismatched call returns the model untouched.
            return new List<int> { 1 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            if (!(previousModel is PersistentWorkflowModel model) || previousModel.Version != 1)
                return previousModel;

            // The version is set before any block changes, and the same model object is mutated
            // and returned rather than copied.
            model.Version = 2;
            foreach (var block in model.Blocks)
            {
                if (_modelTypesWithNewProperties.Contains(block.Type))
                    AddLedRepresentsInternalButtonStateProperty(block);
            }

            return model;
        }

        private static void AddLedRepresentsInternalButtonStateProperty(PersistentWorkflowBlock block)
        {
            var newProperty = new PersistentWorkflowProperty();
            UpdateProperty(newProperty, GlassTouchBlock.LedOnOffRepresentsInternalButtonState, false);
            block.Properties.Add(newProperty);

            // New per-button properties are collected in a separate list and appended after the
            // loop, because adding to block.Properties while enumerating it would throw.
            List<PersistentWorkflowProperty> newProperties = new List<PersistentWorkflowProperty>();
            foreach (var prop in block.Properties)
            {
                var identifier = prop.Identifier;
                // Each button display-name property yields one LED property for that button, but
                // the play/pause toggle identifier is excluded from this match.
                if (identifier != GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton.Identifier && GlassTouchBlock.IsButtonDisplayNameIdentifier(identifier))
                {
                    var buttonId = GlassTouchBlock.GetButtonIdFromDisplayNameIdentifier(identifier);
                    BoolBlockPropertyDescriptor propertyDescriptor = GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(buttonId, null);
                    newProperty = new PersistentWorkflowProperty();
                    UpdateProperty(newProperty, propertyDescriptor, false);
                    newProperties.Add(newProperty);
                }
            }
            block.Properties.AddRange(newProperties);
        }

        private static void UpdateProperty(PersistentWorkflowProperty prop, BlockPropertyDescriptor descriptor, object defaultValue)
        {
            prop.Identifier = descriptor.Identifier;
            prop.DisplayName = null;
            prop.ValueType = descriptor.Type.ToString();
            // The value is stored as the text of the default converted to the descriptor's
            // design-time type, so for a bool descriptor false becomes "False", and DisplayName is
            // left null.
            prop.Value = Convert.ChangeType(defaultValue, descriptor.Type.DesignTimeValueType).ToString();
        }
    }
}
