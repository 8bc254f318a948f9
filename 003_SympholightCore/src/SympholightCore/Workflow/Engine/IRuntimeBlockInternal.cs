/*
 * Minimal runtime block view: Guid id, settable display name and block type.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    public interface IRuntimeBlockInternal
    {
        Guid Id { get; }
        string DisplayName { get; set; }
        IBlockType Type { get; }
    }
}
