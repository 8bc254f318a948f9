/*
 * A command that is also an ordered list of commands, with a delay flag.
 */
using System.Collections.Generic;

namespace Sympholight.Undo.Transaction
{
    public interface IMultiCommand : IList<ICommand>, ICommand
    {
        bool IsDelayed { get; set; }
    }
}
