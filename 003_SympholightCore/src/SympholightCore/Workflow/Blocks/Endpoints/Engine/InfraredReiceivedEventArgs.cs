/*
 * Immutable event payload holding one InfraredCommand, set once by the constructor and read back
 * through Command.
 */
using System;

namespace SympholightCore.Workflow.Blocks.Endpoints.Engine
{
    public class InfraredReiceivedEventArgs : EventArgs
    {
        private readonly InfraredCommand command;

        public InfraredReiceivedEventArgs(InfraredCommand command)
        {
            this.command = command;
        }

        public InfraredCommand Command
        {
            get
            {
                return command;
            }
        }
    }
}
