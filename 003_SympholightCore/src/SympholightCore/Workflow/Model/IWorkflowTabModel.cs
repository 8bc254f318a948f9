using System;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A workflow tab: a named page that blocks are placed on.
    /// </summary>
    public interface IWorkflowTabModel
    {
        string TabName { get; set; }
        Guid TabIdentifier { get; }
        event EventHandler<ValueChangedEventArgs<string>> TabNameChanged;
    }
}
