/*
 * Keeps runtime properties that carry the synchronized attribute equal across cooperating
 * instances. A local change event becomes a single property command sent through PublishChange,
 * except while this thread holds SyncRoot. Received commands are applied by the registered feature
 * handler. CreateModel snapshots every synchronized property, and ApplyModel writes such a
 * snapshot back. Role-dependent events go to the current role.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using log4net;
using MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;

namespace SympholightCore.Cooperation.DataSynchronization.Handler
{
    /// <summary>
    /// Synchronizes the values of runtime properties that are marked as synchronized.
    /// </summary>
    internal class RuntimePropertyDataSynchronizationHandler : ENetSympholightDataSynchronizationHandlerBase
    {
        /// <summary>
        /// The cooperation manager.
        /// </summary>
        private readonly CooperationManager cooperationManager;

        /// <summary>
        /// The content engine.
        /// </summary>
        private readonly RuntimeContent contentEngine;

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimePropertyDataSynchronizationHandler"/> class.
        /// </summary>
        /// <param name="cooperationManager">The cooperation manager this instance belongs to.</param>
        /// <param name="featureHandlerType">The feature handler type of this instance.</param>
        /// <param name="contentEngine">The <see cref="RuntimeContent"/> manager for all known instances.</param>
        public RuntimePropertyDataSynchronizationHandler(CooperationManager cooperationManager, FeatureHandlerType featureHandlerType, RuntimeContent contentEngine)
            : base(cooperationManager, featureHandlerType)
        {
            // Both fields must be set before the subscription below, since the change handler
            // reads them.
            this.cooperationManager = cooperationManager;
            this.contentEngine = contentEngine;
            // The registered feature handles
            // PersistentRuntimePropertyChangedSynchronizationCommand, which is the type this class
            // creates.
            this.RegisterFeature(new PersistentRuntimePropertyChangedSynchronizationCommandHandler(contentEngine));
            this.contentEngine.PropertyChanged += this.OnRuntimePropertyChanged;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Unsubscribing first keeps a late property change from publishing through a disposed
            // handler.
            this.contentEngine.PropertyChanged -= this.OnRuntimePropertyChanged;
            base.Dispose();
        }

        /// <summary>
        /// A synchronized property of this instance took a new value: the change goes to the
        /// other instances. Values the synchronization itself sets (under the handler's lock on
        /// this thread) are not sent back.
        /// </summary>
        private void OnRuntimePropertyChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty> e)
        {
            var property = e.Value;
            // Monitor.IsEntered only tells whether the current thread holds the lock, so a change
            // on another thread during synchronization is still published. Properties without the
            // synchronized attribute are never sent.
            if (System.Threading.Monitor.IsEntered(this.SyncRoot) || !property.Description.HasAttribute(ContentObjectPropertySynchronizedAttribute.AttributeID))
            {
                return;
            }

            // The command names the property by owner object ID and property identifier and
            // carries its text value. The timestamp is the core's position cast to ulong.
            this.PublishChange(new PersistentRuntimePropertyChangedSynchronizationCommand()
            {
                NewValue = property.GetTextValue(),
                Publisher = this.cooperationManager.InstanceUid,
                Version = 0,
                Timestamp = (ulong)this.cooperationManager.Core.Position,
                RuntimeObjectGuid = property.OwnerObject.ID,
                RuntimePropertyIdentifier = property.Description.Identifier
            });
        }

        /// <summary>
        /// The logger.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(RuntimePropertyDataSynchronizationHandler));

        /// <inheritdoc />
        public override void PeerChanged(ListChangedEventArgs<Guid> args)
        {
            // With no current role the event is dropped.
            this.CurrentRole?.PeerChanged(args);
        }

        /// <inheritdoc />
        public override bool ApplyModel(PersistentSynchronizationModel model)
        {
            // Commands are applied in list order without rollback. The first failure returns false
            // and leaves earlier commands applied; an empty model returns true.
            foreach (var command in model.Commands)
            {
                var propertyCommand = command as PersistentRuntimePropertyChangedSynchronizationCommand;
                if (propertyCommand != null)
                {
                    try
                    {
                        // The instance lookup passes true, and the property is not null-checked. A
                        // missing property throws, which the catch turns into false.
                        this.contentEngine.GetInstance(propertyCommand.RuntimeObjectGuid, true).FindPropertyByIdentifier(propertyCommand.RuntimePropertyIdentifier).TryParse(propertyCommand.NewValue);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with its message and the model is reported as
                        // not applied.
                        log.Error("<unreadable>" + ex.Message + "<unreadable>");
                        return false;
                    }
                }

                // Any command of another type makes the whole model fail at that point.
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public override PersistentSynchronizationModel CreateModel()
        {
            // Produces one command per synchronized property across all instances that
            // GetAllInstances returns for a null argument. With none, the model's command list is
            // empty.
            var model = new PersistentSynchronizationModel()
            {
                Commands = new List<PersistentSynchronizationCommand>(),
                Version = 0
            };

            foreach (RuntimeContentObject runtimeObject in this.contentEngine.GetAllInstances(null))
            {
                foreach (RuntimeProperty property in runtimeObject.Properties)
                {
                    if (property.Description.HasAttribute(ContentObjectPropertySynchronizedAttribute.AttributeID))
                    {
                        model.Commands.Add(new PersistentRuntimePropertyChangedSynchronizationCommand()
                        {
                            NewValue = property.GetTextValue(),
                            Publisher = this.cooperationManager.InstanceUid,
                            Version = 0,
                            Timestamp = (ulong)this.cooperationManager.Core.Position,
                            RuntimeObjectGuid = runtimeObject.ID,
                            RuntimePropertyIdentifier = property.Description.Identifier
                        });
                    }
                }
            }

            return model;
        }
    }
}
