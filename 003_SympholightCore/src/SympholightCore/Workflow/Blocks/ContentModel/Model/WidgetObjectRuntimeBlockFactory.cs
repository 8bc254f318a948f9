/*
 * Creates WidgetObjectRuntimeBlock instances for the widget object block type, passing each one
 * the RuntimeContent given to the factory.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    internal sealed class WidgetObjectRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;

        public WidgetObjectRuntimeBlockFactory(RuntimeContent content)
            : base(WidgetObjectRuntimeBlockType.BlockType)
        {
            this._content = content;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized owner, Guid id, object? propertiesCookie,
            WorkflowScheduleModes schedulingMode, Guid typeId)
        {
            // All blocks created by one factory share the content passed to its constructor; the
            // other arguments are forwarded unchanged.
            return new WidgetObjectRuntimeBlock(model, owner, id, propertiesCookie, this._content, schedulingMode, typeId);
        }
    }
}
