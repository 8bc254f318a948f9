using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Base.SingleInstance
{
    /// <summary>
    /// Keeps the program to one running instance per user: a later start hands its command line
    /// to the running one.
    /// </summary>
    public interface ISingleInstanceControl
    {
        /// <summary>
        /// True when this process is the running instance. False when another instance runs; the
        /// arguments have then been handed to it.
        /// </summary>
        bool RegisterInstance(string name, string[] args);

        /// <summary>
        /// Raised in the running instance with the command line a later start handed over.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> NewCommandArgsReady;
    }
}
