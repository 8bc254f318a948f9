using System;
using Torverex.Base.Utils;
using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    /// <summary>
    /// A base implementation of a handler for persistent synchronization commands.
    /// </summary>
    internal abstract class PersistentSynchronizationCommandHandler
    {
        #region +++++ Constructor +++++

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentSynchronizationCommandHandler"/> class.
        /// </summary>
        protected PersistentSynchronizationCommandHandler()
        {
        }

        #endregion

        #region +++++ Public +++++

        /// <summary>
        /// Gets the type of command this handler supports.
        /// </summary>
        public abstract Type SupportedCommandType();

        /// <summary>
        /// Parses the given command.
        /// </summary>
        public abstract bool ParseCommand(PersistentSynchronizationCommand command);

        /// <summary>
        /// Applies the parsed commands.
        /// </summary>
        public abstract void ApplyCommand();

        /// <summary>
        /// Resets the handler.
        /// </summary>
        public abstract void Reset();

        #endregion
    }
}
