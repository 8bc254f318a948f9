/*
 * Ties the timeline editor to model changes. Before a change the editor is cleared and its layout
 * saved, and resynchronizing reloads that layout. The save hooks do nothing, and both bool methods
 * always report true.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace Sympholight.Timeline.Control.Model
{
	public sealed class TimelineModelObserver: IModelObserver
	{
		private readonly TimeLineEditor editor;

		public TimelineModelObserver(TimeLineEditor editor)
		{
			this.editor = editor;
		}
		public void BeforePrepareModelChange()
		{
		}

		public void PrepareModelChange()
		{
			this.editor.Clear();
			this.editor.SaveLayout();
		}

		public bool Resynchronize()
		{
			this.editor.LoadLayout();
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
