using System;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
	/// <summary>
	/// Model observer that flags show loading and makes sure a reloaded show has at least one tab.
	/// </summary>
	internal class ShowLoadingModelObserver : IModelObserver
	{
		private readonly IDesignTimeWorkflowModel model;

		private readonly WorkflowScheduler scheduler;

		public event EventHandler ShowLoading;

		public event EventHandler ShowLoaded;

		public ShowLoadingModelObserver(IDesignTimeWorkflowModel model, WorkflowScheduler scheduler)
		{
			this.model = model;
			this.scheduler = scheduler;
		}

		public void BeforePrepareModelChange()
		{
		}

		/// <summary>
		/// The loading flag is set before subscribers are notified, so handlers of ShowLoading already see it
		/// as true.
		/// </summary>
		public void PrepareModelChange()
		{
			model.NewShowIsLoading = true;
			ShowLoading?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// After a reload with no tabs, one default tab is created and selected before ShowLoaded is raised.
		/// The return value is always true.
		/// </summary>
		public bool Resynchronize()
		{
			model.NewShowIsLoading = false;
			if (model.TabList.Count == 0)
			{
				model.CreateTab(UPJ.E(5057));
				model.CurrentTab = model.GetTab(UPJ.E(5057));
			}
			ShowLoaded?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public bool PrepareSaveToStream()
		{
			return true;
		}

		public void NotifySaveToStreamCompleted()
		{
		}

		public void NotifyResynchronizeCompleted()
		{
		}
	}
}
