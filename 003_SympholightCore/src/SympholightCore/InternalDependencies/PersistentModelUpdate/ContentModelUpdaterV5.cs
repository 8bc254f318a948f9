/*
 * Migrates a persistent content model from version 5 to 6 by turning each sequence's exclusion
 * setting into explicit mutex group membership. A first pass splits content objects into sequences
 * and existing mutex groups keyed by their mutex id. A second pass gives every grouped sequence a
 * place in its group's ordered sequence list, creating any missing group, and records that 1-based
 * place on the sequence. A last pass removes groups that ended up with no sequences, and the model
 * is returned edited in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Controls.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.InternalDependencies.PersistentModelUpdate
{
    internal sealed class ContentModelUpdaterV5 : IPersistentModelUpdater
    {
        #region Ctors

        public ContentModelUpdaterV5()
        {
        }

        #endregion

        #region IPersistentModelUpdater members

        public Type GetPersistentModelType()
        {
            return typeof (PersistentContentModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            var versions = new List<int> {5};
            return versions.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var persistentContentModel = previousModel as PersistentContentModel;
            if (persistentContentModel == null || previousModel.Version != 5)
            {
                return previousModel;
            }

            persistentContentModel.Version = 6;

            // The key is the mutex id, the same string a sequence stores in its exclusion
            // property, so a sequence finds its group by that value.
            var existingMutexGroups = new Dictionary<string, PersistentContentObject>();
            var sequences = new List<PersistentContentObject>();
            foreach (var contentObject in persistentContentModel.ContentObjects)
            {
                if (contentObject.Type == Sequence.Type.Identifier)
                {
                    sequences.Add(contentObject);
                }
                else if (contentObject.Type == MutexGroup.Type.Identifier)
                {
                    var groupId = GetContentObjectPropertyByName(contentObject,
                        MutexGroup.PropertyDescriptorMutexId.Identifier);
                    // Dictionary.Add throws when a second group carries the same mutex id, which
                    // stops the update.
                    existingMutexGroups.Add(groupId.Value, contentObject);
                }
            }

            foreach (var sequence in sequences)
            {
                var exclusive = GetContentObjectPropertyByName(sequence, Sequence.PropertyExcludeCollection.Identifier);
                // None is the value for a sequence outside any group, and such a sequence gets no
                // position.
                if (exclusive.Value == "None")
                {
                    // Not active in a MutexGroup
                    continue;
                }

                PersistentContentObject mutexGroup;
                // A sequence naming an id with no group gets a new group, named Mutex Group plus
                // the id. The group is added to both the lookup and the model, so later sequences
                // with the same id join it.
                if (!existingMutexGroups.TryGetValue(exclusive.Value, out mutexGroup))
                {
                    // Create a MutexGroup
                    mutexGroup = new PersistentContentObject()
                    {
                        ID = Guid.NewGuid(),
                        Type = MutexGroup.Type.Identifier,
                        Properties = new List<PersistentContentObjectProperty>()
                        {
                            new PersistentContentObjectProperty()
                            {
                                Name = BaseContentClass.PropertyDisplayName.Identifier,
                                Value = "Mutex Group " + exclusive.Value,
                            },
                            new PersistentContentObjectProperty()
                            {
                                Name = MutexGroup.PropertyDescriptorMutexId.Identifier,
                                Value = exclusive.Value,
                            },
                        },
                    };
                    existingMutexGroups[exclusive.Value] = mutexGroup;
                    persistentContentModel.ContentObjects.Add(mutexGroup);
                }

                // A group found in the first pass may lack the ordered list, so the list is
                // created on first use.
                var existingMutexGroupProperty = GetContentObjectPropertyByName(mutexGroup, MutexGroup.PropertySequences.Identifier);
                if (existingMutexGroupProperty == null)
                {
                    // Previously IDs were stored in a dictionary. Now we keep a separate list
                    // of sequences to enforce order.
                    existingMutexGroupProperty = new PersistentContentObjectProperty()
                    {
                        Name = MutexGroup.PropertySequences.Identifier,
                        Values = new List<string>(),
                    };

                    mutexGroup.Properties.Add(existingMutexGroupProperty);
                }

                var existingSequenceProperty = GetContentObjectPropertyByName(sequence, Sequence.PropertyMutexPosition.Identifier);
                if (existingSequenceProperty == null)
                {
                    // Property didn't exist before since it was redundant, but we need to keep track of
                    // the position
                    existingSequenceProperty = new PersistentContentObjectProperty()
                    {
                        Name = Sequence.PropertyMutexPosition.Identifier,
                    };

                    sequence.Properties.Add(existingSequenceProperty);
                }

                // Sequences are appended in model order, and the position is the list count after
                // appending. For example, sequences X, Y and Z that all name group A get positions
                // 1, 2 and 3.
                existingMutexGroupProperty.Values.Add(sequence.ID.ToString());
                existingSequenceProperty.Value = existingMutexGroupProperty.Values.Count.ToString();
            }

            // Discard empty mutex groups
            foreach (var mutexGroup in existingMutexGroups.Values)
            {
                var group = GetContentObjectPropertyByName(mutexGroup, MutexGroup.PropertySequences.Identifier);
                if (group == null || group.Values.Count == 0)
                {
                    persistentContentModel.ContentObjects.Remove(mutexGroup);
                }
            }

            return previousModel;
        }

        #endregion

        #region Utils

        /// <summary>
        /// Linear search that returns the first property with exactly this name, or null. Callers
        /// that use the result directly rely on the property being present.
        /// </summary>
        private static PersistentContentObjectProperty GetContentObjectPropertyByName(PersistentContentObject contentObject, string name)
        {
            foreach (var property in contentObject.Properties)
            {
                if (property.Name == name)
                {
                    return property;
                }
            }

            return null;
        }

        #endregion
    }
}
