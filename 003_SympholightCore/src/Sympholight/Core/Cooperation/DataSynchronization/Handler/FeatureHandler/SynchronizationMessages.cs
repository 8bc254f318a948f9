/*
 * Small types used by the feature handlers. Two holder classes each wrap one ulong, and a test
 * handler snapshots and accepts only test commands. OutgoingSynchronizationMessage wraps a queued
 * command, and PersistentTestChangeSynchronizationCommand is the XML-serializable test command.
 * The wrapper pairs a command with the flag that FeatureHandler.AddMessageToQueue reads to decide
 * whether the message may replace the queue's last message.
 */
using System;
using System.Xml.Serialization;
using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace Sympholight.Core.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    internal class TimeOffsetEntry
    {
        public ulong Value;
    }

    internal class TestFeatureHandler : FeatureHandler
    {
        public TestFeatureHandler(SympholightCore.Cooperation.Management.CooperationManager cooperationManager,
                   SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler.FeatureHandlerType featureHandlerType) :
                base(cooperationManager, featureHandlerType)
        {
        }

        public override void OnStaticWorkflowScheduleModelSlaveListChanged(Torverex.Contracts.Internal.EventArgs.ListChangedEventArgs<Guid> eventArgs)
        {
            this.State?.OnStaticWorkflowScheduleModelSlaveListChanged(eventArgs);
        }

        public override bool ProcessSynchronizationModel(SympholightCore.Cooperation.DataSynchronization
                                   .Persistence
                                   .PersistentSynchronizationModel model)
        {
            // Applies nothing to any data. It accepts the model only when every command is a test
            // command, so an empty command list returns true and the first command of another type
            // returns false.
            foreach (var command in model.Commands)
            {
                if (!(command is
                          SympholightCore.Cooperation
                              .DataSynchronization.Handler.Testing
                              .PersistentTestChangeSynchronizationCommand))
                {
                    return false;
                }
            }

            return true;
        }

        public override SympholightCore.Cooperation
                .DataSynchronization.Persistence
                .PersistentSynchronizationModel CreateSynchronizationModel()
        {
            var model =
                    new
                            SympholightCore
                                .Cooperation.DataSynchronization.Persistence
                                .PersistentSynchronizationModel
                            {
                                Commands =
                                        new
                                                System.Collections.Generic.
                                                List<SympholightCore.
                                                     Cooperation.
                                                     DataSynchronization.
                                                     Persistence.
                                                     PersistentSynchronizationCommand>
                                                (),
                                Version = 0
                            };
            // Each snapshot holds exactly one command, with a newly generated Guid.
            var command =
                    new
                            SympholightCore.Cooperation
                                .DataSynchronization.Handler.Testing
                                .PersistentTestChangeSynchronizationCommand
                            {
                                Guid = Guid.NewGuid()
                            };

            Guid emptyGuid = Guid.Empty;

            command.NewValue = emptyGuid.ToString();

            model.Commands.Add(command);
            return model;
        }
    }

    internal class RevisionEntry
    {
        public ulong Value;
    }

    /// <summary>
    /// Immutable pairing of a command with whether it may replace an equal-hash tail message in the
    /// outgoing queue.
    /// </summary>
    internal class OutgoingSynchronizationMessage
    {
        private readonly bool _supportOptimization;

        private readonly
                SympholightCore.Cooperation.DataSynchronization
                               .Persistence
                               .PersistentSynchronizationCommand _command;

        internal OutgoingSynchronizationMessage(SympholightCore.Cooperation.DataSynchronization
                                    .Persistence
                                    .PersistentSynchronizationCommand command,
                     bool supportOptimization)
        {
            _command = command;
            _supportOptimization = supportOptimization;
        }

        internal bool SupportOptimization => _supportOptimization;

        internal SympholightCore.Cooperation
                .DataSynchronization.Persistence
                .PersistentSynchronizationCommand Command => _command;
    }
}

namespace SympholightCore.Cooperation.DataSynchronization.Handler.Testing
{
    [Serializable]
    public class
            PersistentTestChangeSynchronizationCommand : SympholightCore.
                    Cooperation.DataSynchronization.Persistence.
                    PersistentSynchronizationCommand
    {
        /// <summary>
        /// XmlAttribute makes both fields serialize as attributes of the command element instead of
        /// child elements.
        /// </summary>
        [XmlAttribute] public Guid Guid;

        [XmlAttribute] public string NewValue;

        /// <inheritdoc />
        public override int GetHashValue()
        {
            // The hash depends only on Guid, so two commands with the same Guid but a different
            // NewValue hash alike.
            return Guid.GetHashCode();
        }
    }
}
