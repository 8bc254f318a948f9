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
        /// Initializes a new instance of the <see cref="PersistentRuntimePropertyChangedSynchronizationCommandHandler"/> class.
        /// </summary>
        /// <remarks>
        /// Used internally by Sympholight to operate on received synchronisation commands.
        /// </remarks>
        /// <param name="contentEngine">The <see cref="RuntimeContent"/> manager for all known block instances.</param>
        internal PersistentRuntimePropertyChangedSynchronizationCommandHandler(RuntimeContent contentEngine)
            : base()
        {
            // The content engine is stored but not used by any member of this class.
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
            // Always returns false, and the command is not parsed or stored. ApplyCommand and
            // Reset have empty bodies, so a command routed to this handler makes no change.
            return false;
        }

        /// <inheritdoc />
        public override void ApplyCommand()
        {
            
        }

        /// <inheritdoc />
        public override void Reset()
        {
            
        }
    }
}
