using System.Collections.ObjectModel;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Editing model for one button of a GlassTouch panel block: the output ports the button can
    /// have (AvailablePorts) and those of them shown on the block (VisiblePorts, the ports that
    /// are not hidden). UpdateDesignTime hides and shows the block's ports to match.
    /// </summary>
    public abstract class GlassTouchButton
    {
        protected readonly GlassTouchDesignTimeBlock _block;
        protected bool _designTimeIsToggleButton;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly CommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focus;

        protected GlassTouchButton(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            _block = block;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _undoRedoManager = undoRedoManager;
            _focus = focus;
        }

        public virtual string Name { get; set; }

        public virtual bool IsToggleButton { get; set; }

        public ObservableCollection<NiceGlassTouchPortIdentifier> AvailablePorts { get; } = new ObservableCollection<NiceGlassTouchPortIdentifier>();

        public ObservableCollection<NiceGlassTouchPortIdentifier> VisiblePorts { get; } = new ObservableCollection<NiceGlassTouchPortIdentifier>();

        /// <summary>
        /// Shows the port as visible when the block has it and it is not hidden.
        /// </summary>
        protected void TryAddToVisiblePortsList(NiceGlassTouchPortIdentifier port)
        {
            IDesignTimePort blockPort = _block.FindPortByIdentifier(port.Identifier);
            if (blockPort != null && !(blockPort.GetAttribute(PortHiddenAttribute.AttributeID) is PortHiddenAttribute hidden && hidden.Hidden))
            {
                VisiblePorts.Add(port);
            }
        }

        /// <summary>
        /// A property the block does not have reads as false.
        /// </summary>
        protected bool GetPropertyValueFromBlock(BoolBlockPropertyDescriptor descriptor)
        {
            return _block.FindPropertyByIdentifier(descriptor.Identifier)?.Value is bool value && value;
        }

        protected void UpdateBlockValue(BoolBlockPropertyDescriptor descriptor, bool value)
        {
            if (_block.FindPropertyByIdentifier(descriptor.Identifier) != null && GetPropertyValueFromBlock(descriptor) != value)
            {
                _undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(_designTimeWorkflowModel, _block.Id, descriptor.Identifier, value, _focus));
            }
        }

        /// <summary>
        /// Hides the block's ports of this button that are not in VisiblePorts and shows those that are.
        /// </summary>
        public virtual void UpdateDesignTime()
        {
            foreach (NiceGlassTouchPortIdentifier port in AvailablePorts)
            {
                bool hide = !VisiblePorts.Contains(port);
                if (_block.FindPortByIdentifier(port.Identifier)?.GetAttribute(PortHiddenAttribute.AttributeID) is PortHiddenAttribute hidden && hidden.Hidden != hide)
                {
                    _undoRedoManager.RecordCommand(new ChangePortHiddenCommand(_designTimeWorkflowModel, _block.Id, port.Identifier, hide, _focus));
                }
            }
        }
    }
}
