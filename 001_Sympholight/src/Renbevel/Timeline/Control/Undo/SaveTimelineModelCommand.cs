/*
 * Undoable checkpoint for the timeline model. Execute changes nothing; it stores a persistent
 * snapshot of the model and the current sequence ID. Undo clears the editor and the model, loads
 * that snapshot and reloads the control. Undo is allowed only once a snapshot exists.
 */
using System;
using Sympholight.Commands;
using TimelineModel = Sympholight.Timeline.Control.TimeLinePersistence;
using Sympholight.Timeline.Control.Model;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

namespace Renbevel.Timeline.Control.Undo
{
	internal class SaveTimelineModelCommand : AbstractCommand
	{
		#region Fields

		private readonly TimelineModel _model;
		private PersistentTimelineLayoutModel _oldPersistentTimelineModel;
		private Guid _layoutRootSequenceGuid;

		#endregion Fields

		#region Constructors

		public SaveTimelineModelCommand(TimelineModel model, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_model = model;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			_layoutRootSequenceGuid = _model.Editor.CurrentSequence.ID;
			_oldPersistentTimelineModel = (PersistentTimelineLayoutModel)_model.SaveToPersistentModel();
		}

		protected override void UnExecuteCore()
		{
			_model.Editor.Clear();
			_model.Clear();
			_model.LoadFromPersistentModel(_oldPersistentTimelineModel);
			// The control reloads last so that it reads the model already restored from the
			// snapshot.
			_model.Control.ReLoad();
		}

		protected override Boolean CoreCanExecute()
		{
			return null != _model;
		}

		protected override Boolean CoreCanUnExecute()
		{
			return null != _oldPersistentTimelineModel;
		}

		#endregion AbstractCommand members
	}
}
