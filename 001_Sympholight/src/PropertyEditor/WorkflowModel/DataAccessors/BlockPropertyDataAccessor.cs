using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Model;

namespace Sympholight.PropertyEditor.WorkflowModel.DataAccessors
{
    /// <summary>
    /// Data accessor of one property of a workflow block for the property editor. A value the
    /// editor sets is handed to the undo/redo manager as a block property change.
    /// </summary>
    public class BlockPropertyDataAccessor : PropertyDataAccessorBase
    {
        private readonly IDesignTimeBlockProperty _targetProperty;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focus;
        private readonly BlockPropertyDisplayNameMode _valueDisplayName;
        private readonly string _category;
        private readonly TypeConverter _converter;
        private readonly string _individualDisplayName;

        public BlockPropertyDataAccessor(IDesignTimeBlockProperty targetProperty, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, BlockPropertyDisplayNameMode valueDisplayName, string category = null, TypeConverter converter = null, string individualDisplayName = null)
        {
            _targetProperty = targetProperty ?? throw new ArgumentNullException(nameof(targetProperty));
            _undoRedoManager = undoRedoManager;
            _focus = focus;
            _valueDisplayName = valueDisplayName;
            _category = category;
            _converter = converter;
            _individualDisplayName = individualDisplayName;
        }

        public IDesignTimeBlockProperty TargetProperty => _targetProperty;

        public override object Target => _targetProperty;

        public override TypeConverter Converter => _converter ?? base.Converter;

        protected override string DisplayNameInternal
        {
            get
            {
                switch (_valueDisplayName)
                {
                    case BlockPropertyDisplayNameMode.NameIsPropertyDisplayName:
                        return _targetProperty.DisplayName;
                    case BlockPropertyDisplayNameMode.NameIsPropertyDescriptorDisplayName:
                        return _targetProperty.Descriptor.DisplayName;
                    case BlockPropertyDisplayNameMode.NameIsIndividual:
                        return _individualDisplayName ?? _targetProperty.DisplayName;
                    default:
                        return _targetProperty.GetTextValue();
                }
            }
        }

        protected override string CategoryInternal => _category ?? _targetProperty.Descriptor.Category;

        protected override Type ValueTypeInternal => _targetProperty.Value?.GetType() ?? typeof(object);

        protected override object ValueInternal
        {
            get => _targetProperty.Value;
            set
            {
                if (Equals(_targetProperty.Value, value))
                    return;

                if (_undoRedoManager == null)
                    _targetProperty.Value = value;
                else
                    _undoRedoManager.RecordCommand(new ChangeBlockPropertyStandardValueCommand(_targetProperty.Owner.Owner, _targetProperty, value, _focus));
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
