/*
 * Migrates a persistent content model from version 6 to 7 by rebuilding mutex group membership as
 * the previous step does and then repairing each group's stored order. Sequences and groups are
 * collected first, and each grouped sequence is added to its group list once, with new positions
 * defaulting to the end. Every group's members are then reordered by their stored positions and
 * renumbered from 1. Groups whose numbers had to change are logged by mutex id after all groups
 * are done, empty groups are removed, and the model is returned edited in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Controls.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;
using log4net;

namespace SympholightCore.InternalDependencies.PersistentModelUpdate
{
    internal sealed class ContentModelUpdaterV6 : IPersistentModelUpdater
    {
        #region Ctors

        public ContentModelUpdaterV6()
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
            var versions = new List<int> {6};
            return versions.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var persistentContentModel = previousModel as PersistentContentModel;
            if (persistentContentModel == null || previousModel.Version != 6)
            {
                return previousModel;
            }

            persistentContentModel.Version = 7;

            // The key is the mutex id stored on the group, and a duplicate id makes Add throw.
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
                    existingMutexGroups.Add(groupId.Value, contentObject);
                }
            }

            // Corrected groups are collected in a set, so each one is logged once after the repair
            // loop.
            var mutexGroupsWithError = new HashSet<PersistentContentObject>(existingMutexGroups.Count);
            foreach (var sequence in sequences)
            {
                var exclusive = GetContentObjectPropertyByName(sequence, Sequence.PropertyExcludeCollection.Identifier);
                if (exclusive.Value == "None")
                {
                    // Not active in a MutexGroup
                    continue;
                }

                PersistentContentObject mutexGroup;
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
                        Value = Convert.ToString(Int32.MaxValue), // Put this at the end of the group
                    };

                    sequence.Properties.Add(existingSequenceProperty);
                }

                var sequenceInternalId = sequence.ID.ToString();
                // A sequence already listed from the previous version is not added twice, so the
                // group keeps one entry per sequence.
                if (!existingMutexGroupProperty.Values.Contains(sequenceInternalId))
                {
                    existingMutexGroupProperty.Values.Add(sequence.ID.ToString());
                }
            }

            // Make sure the positions are okay. If one group was broken previously, the positions could
            // be off. Sort them first, and then correct final positions.
            foreach (var mutexGroup in existingMutexGroups.Values)
            {
                var group = GetContentObjectPropertyByName(mutexGroup, MutexGroup.PropertySequences.Identifier);
                if (group == null || group.Values.Count == 0)
                {
                    // Discard empty mutex groups
                    persistentContentModel.ContentObjects.Remove(mutexGroup);
                    continue;
                }

                // The rebuild keeps list order but moves a sequence before the last appended one
                // when its stored position is lower. For example, A, B and C listed with positions
                // 2, 1 and 3 give A, then B inserted before A, then C appended, which is B, A, C.
                var sortedSequences = new List<PersistentContentObject>();
                var sequenceId = group.Values[0];
                PersistentContentObject lastSequence = null;
                var existingSequenceProperty = default(PersistentContentObjectProperty);
                var lastPosition = 0;
                // The first listed id is looked up among all sequences, and its stored position
                // starts the comparison.
                for (var i = 0; i < sequences.Count; ++i)
                {
                    if (sequences[i].ID.ToString() == sequenceId)
                    {
                        lastSequence = sequences[i];
                        existingSequenceProperty = GetContentObjectPropertyByName(lastSequence, Sequence.PropertyMutexPosition.Identifier);
                        lastPosition = Convert.ToInt32(existingSequenceProperty.Value);

                        sortedSequences.Add(lastSequence);
                        break;
                    }
                }

                for (var i = 1; i < group.Values.Count; ++i)
                {
                    sequenceId = group.Values[i];
                    for (var j = 0; j < sequences.Count; ++j)
                    {
                        var sequence = sequences[j];
                        if (sequence.ID.ToString() == sequenceId)
                        {
                            existingSequenceProperty = GetContentObjectPropertyByName(sequence, Sequence.PropertyMutexPosition.Identifier);
                            var position = Convert.ToInt32(existingSequenceProperty.Value);
                            // Only the most recently appended sequence is compared, and an
                            // inserted sequence never becomes the comparison point. For example,
                            // positions 3, 1 and 2 give A, then B before A, then C before A, which
                            // is B, C, A.
                            if (position < lastPosition)
                            {
                                sortedSequences.Insert(sortedSequences.IndexOf(lastSequence), sequence);
                            }
                            else
                            {
                                sortedSequences.Add(sequence);
                                lastSequence = sequence;
                                lastPosition = position;
                            }

                            break;
                        }
                    }
                }

                // Positions are rewritten to 1 through n in sorted order, and any missing or
                // differing value marks the group. With B, A and C stored as 1, 2 and 3 nothing
                // changes, while a new member stored as Int32.MaxValue at index 3 becomes 4 and
                // flags the group.
                var sortOrderError = false;
                for (var i = 0; i < sortedSequences.Count; ++i)
                {
                    existingSequenceProperty = GetContentObjectPropertyByName(sortedSequences[i], Sequence.PropertyMutexPosition.Identifier);
                    if (String.IsNullOrEmpty(existingSequenceProperty.Value) ||
                        Convert.ToInt32(existingSequenceProperty.Value) != (i + 1))
                    {
                        sortOrderError = true;
                        existingSequenceProperty.Value = Convert.ToString(i + 1);
                    }
                }

                if (sortOrderError)
                {
                    // Remember the group so the correction can be reported
                    mutexGroupsWithError.Add(mutexGroup);
                }
            }

            foreach (var mutexGroup in mutexGroupsWithError)
            {
                var err = GetContentObjectPropertyByName(mutexGroup, MutexGroup.PropertyDescriptorMutexId.Identifier);
                // The group is identified in the log by its mutex id, read from its descriptor
                // property.
                m_Log.Info("Corrected a faulty state in a mutex group. You might want to store this again for MutexGroup=" + err.Value);
            }


            return persistentContentModel;
        }

        #endregion

        #region Utils

        /// <summary>
        /// Same lookup as in the previous updater: the first exact name match, or null.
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

        #region Data

        /// <summary>
        /// Logger named ShowPersistentUpdate in the Torverex.Sympholight.Show repository.
        /// </summary>
        private readonly ILog m_Log = LogManager.GetLogger("Torverex.Sympholight.Show", "ShowPersistentUpdate");

        #endregion
    }
}
