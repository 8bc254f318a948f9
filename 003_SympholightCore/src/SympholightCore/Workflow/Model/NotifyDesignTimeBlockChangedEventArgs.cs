/*
 * Carries the design-time block a change notification refers to; the block is set once in the
 * constructor and read-only afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace SympholightCore.Workflow.Model;

[ExcludeFromCodeCoverage]
[PublicAPI]
public sealed class NotifyDesignTimeBlockChangedEventArgs
{
    public NotifyDesignTimeBlockChangedEventArgs(IDesignTimeBlock block)
    {
        Block = block;
    }

    public IDesignTimeBlock Block { get; }
} 
