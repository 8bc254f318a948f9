using System.Collections.Generic;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Editing model for the time settings (the spec) of a time trigger or time condition block:
    /// reads them from the block and writes back those that changed, each as an undoable property
    /// change.
    /// </summary>
    public sealed class TimeConfigurationViewModel
    {
        private static readonly BlockPropertyDescriptor[] SpecProperties =
        {
            TimeConfigurableBlock.PropertyPeriod, TimeConfigurableBlock.PropertySpecificDate,
            TimeConfigurableBlock.PropertyDayPeriod, TimeConfigurableBlock.PropertyDayPeriodStart,
            TimeConfigurableBlock.PropertyWeekPeriod, TimeConfigurableBlock.PropertySpecificWeekdays,
            TimeConfigurableBlock.PropertySpecificMonths, TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays,
            TimeConfigurableBlock.PropertyMonthOrdinal, TimeConfigurableBlock.PropertySpecificDays,
            TimeConfigurableBlock.PropertyMonthSpecificWeekdays,
            TimeConfigurableBlock.PropertyStartTime, TimeConfigurableBlock.PropertyEndTime
        };

        private readonly CommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focus;
        private readonly IDesignTimeBlock _block;
        private readonly IDesignTimeWorkflowModel _model;
        private readonly Dictionary<string, object> _spec = new Dictionary<string, object>();

        public TimeConfigurationViewModel(CommandManager undoRedoManager, CommandManager.FocusDelegate focus, IDesignTimeBlock block, IDesignTimeWorkflowModel model)
        {
            _undoRedoManager = undoRedoManager;
            _focus = focus;
            _block = block;
            _model = model;
        }

        public void InitializeFromSpec()
        {
            _spec.Clear();
            foreach (BlockPropertyDescriptor descriptor in SpecProperties)
            {
                IDesignTimeBlockProperty property = _block.FindPropertyByIdentifier(descriptor.Identifier);
                if (property != null)
                {
                    _spec[descriptor.Identifier] = property.Value;
                }
            }
        }

        public void UpdateBlock()
        {
            foreach (KeyValuePair<string, object> setting in _spec)
            {
                IDesignTimeBlockProperty property = _block.FindPropertyByIdentifier(setting.Key);
                if (property != null && !Equals(property.Value, setting.Value))
                {
                    _undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(_model, _block.Id, setting.Key, setting.Value, _focus));
                }
            }
        }
    }
}
