using System;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Feedback;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    /// <summary>
    /// Designer factory of the DALI observer block (<see cref="DaliOutputBlock"/>, type
    /// <see cref="DaliObserverBlockType.BlockDefinition"/>): its blocks offer the DALI devices of the
    /// DALI manager and the DALI groups of the layouts to observe.
    /// </summary>
    internal sealed class DaliObserverDesignTimeBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "DALI",
            "DaliObserver",
            95, 40,
            string.Empty, "DaliObserver",
            true, true, false);

        private readonly LayoutModel _layoutModel;
        private readonly ExternalDaliManager _daliManager;
        private readonly MonitorManagerDevice _monitorManager;

        public DaliObserverDesignTimeBlockFactory(LayoutModel layoutModel, ISystemModel systemModel, ExternalDaliManager daliManager)
            : base(DaliObserverBlockType.BlockDefinition, hierarchy)
        {
            _layoutModel = layoutModel ?? throw new ArgumentNullException(nameof(layoutModel));
            _daliManager = daliManager ?? throw new ArgumentNullException(nameof(daliManager));
            _monitorManager = new MonitorManagerDevice(daliManager, systemModel);
        }

        public override bool CreatesInstanceBasedBlocks => false;

        public void Dispose()
        {
            _monitorManager.Dispose();
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new DaliOutputBlock(designTimeModel, x, y, tabView, blockId, scheduleMode, scheduleInstance, _layoutModel, _daliManager, _monitorManager);
        }
    }
}
