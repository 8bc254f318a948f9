/*
 * A disposable scope that exposes the multi-command it accumulates and an abort flag.
 */
using System;

namespace Sympholight.Undo.Transaction
{
    public interface ITransaction :IDisposable
    {
        IMultiCommand AccumulatingCommand { get; }
        bool Aborted { get; set; }
    }
}
