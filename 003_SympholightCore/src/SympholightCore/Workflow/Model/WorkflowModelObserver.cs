using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Responsible for subscribing workflow model to persistence events. Handles persistence events of the workflow model.
    /// </summary>
    internal class WorkflowModelObserver : IModelObserver
    {
        private readonly IDesignTimeWorkflowModel m_designTimeModel;
        private readonly WorkflowScheduler m_scheduler;

        /// <summary>
        /// event to be raised while PrepareModelChange
        /// </summary>
        public event EventHandler PrepareAction;

        public event EventHandler ResynchronizeAction;

        public WorkflowModelObserver(IDesignTimeWorkflowModel designTimeModel, WorkflowScheduler scheduler)
        {
            m_designTimeModel = designTimeModel;
            m_scheduler = scheduler;
        }

        public void BeforePrepareModelChange() {
        }

        /// <summary>
        /// Triggers PrepareAction
        /// </summary>
        public void PrepareModelChange()
        {
            // The flag stays set from here until Resynchronize clears it, so model code can tell a
            // show load is in progress.
            m_designTimeModel.NewShowIsLoading = true;
            PrepareAction?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when modelchange is completed
        /// Resynchronizes the workflowmodel, and triggers ResynchronizeAction
        /// </summary>
        public bool Resynchronize()
        {
            m_designTimeModel.NewShowIsLoading = false;
            // A loaded show with no tabs gets one default tab made current, so the editor always
            // has a tab to show. The tab is found again by the same name after it is created.
            if (m_designTimeModel.TabList.Count == 0)
            {
                m_designTimeModel.CreateTab(A.OPS.K(5122));
                m_designTimeModel.CurrentTab = m_designTimeModel.GetTab(A.OPS.K(5122));
            }
            // Raised after the default tab exists, so handlers can rely on there being at least
            // one tab.
            ResynchronizeAction?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool PrepareSaveToStream() {
            return true;
        }

        public void NotifySaveToStreamCompleted() {
        }

        public void NotifyResynchronizeCompleted() {
        }
    }
}
