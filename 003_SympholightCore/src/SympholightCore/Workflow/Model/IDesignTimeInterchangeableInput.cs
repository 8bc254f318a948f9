using System;
using log4net;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A block input that the user can switch between a property and a port.
    /// </summary>
    public interface IDesignTimeInterchangeableInput
    {
        string Identifier { get; }
        string Displayname { get; }
        InterchangeableInputDescriptor InputDescriptor { get; }
        IInterchangeableInputContent CurrentContent { get; }
        InterchangeableInputType CurrentContentType { get; set; }
        IDesignTimeBlock Owner { get; }
        event EventHandler<ValueChangedEventArgs<InterchangeableInputType>> CurrentContentTypeChanged;
        event EventHandler<ValueChangedEventArgs<IInterchangeableInputContent>> CurrentContentChanged;
        IInterchangeableInputContent ChangeContent(IInterchangeableInputContent newContent);
        bool LoadPersistentInput(IPersistentWorkflowInterchangeableInput source, IDesignTimeBlock owner, ILog logTarget = null);
    }
}
