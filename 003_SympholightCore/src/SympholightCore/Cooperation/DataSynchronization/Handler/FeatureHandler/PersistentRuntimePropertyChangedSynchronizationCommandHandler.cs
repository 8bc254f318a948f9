using System;
using Torverex.Content.Model;
// using Torverex.Scripting.Blocks; -- no file of the tree holds this namespace; nothing here uses it (only the doc comment names WorkflowRuntimeParameterProperty)

namespace SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    /// <summary>
    /// Processes <see cref="WorkflowRuntimeParameterProperty"/> changed synchronisation commands.
    /// </summary>
    /// <remarks>
    /// This class only operates on synchronisation commands, making fore a particularly simple handler. 
    /// </remarks>
    internal sealed class PersistentRuntimePropertyChangedSynchronizationCommandHandler : PersistentSynchronizationCommandHandler
    {
        /// <summary>
        /// The content engine.
        /// </summary>
        private readonly RuntimeContent contentEngine;

        /// <summary>
        /// The command parsed last, applied by <see cref="ApplyCommand"/>.
        /// </summary>
        private Persistence.PersistentRuntimePropertyChangedSynchronizationCommand command;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentRuntimePropertyChangedSynchronizationCommandHandler"/> class.
        /// </summary>
        /// <remarks>
        /// Used internally by Sympholight to operate on received synchronisation commands.
        /// </remarks>
        /// <param name="contentEngine">The <see cref="RuntimeContent"/> manager for all known block instances.</param>
        internal PersistentRuntimePropertyChangedSynchronizationCommandHandler(RuntimeContent contentEngine)
            : base()
        {
            this.contentEngine = contentEngine;
        }

        /// <summary>
        /// The type returned here is what the handler is registered under for lookup by command
        /// type.
        /// </summary>
        public override Type SupportedCommandType()
        {
            return typeof(Persistence.PersistentRuntimePropertyChangedSynchronizationCommand);
        }

        /// <inheritdoc />
        public override bool ParseCommand(Persistence.PersistentSynchronizationCommand command)
        {
            this.command = command as Persistence.PersistentRuntimePropertyChangedSynchronizationCommand;
            return this.command != null;
        }

        /// <inheritdoc />
        public override void ApplyCommand()
        {
            // the property of the addressed object takes the synchronized value
            this.contentEngine.GetInstance(this.command.RuntimeObjectGuid, true).FindPropertyByIdentifier(this.command.RuntimePropertyIdentifier)?.TryParse(this.command.NewValue);
        }

        /// <inheritdoc />
        public override void Reset()
        {
            this.command = null;
        }
    }
}
