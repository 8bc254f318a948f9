/*
 * Undoable command that inserts a new cue into a sequence's cue list at a given end time. Execute
 * adds up the cue lengths to find the cue that spans the requested end. That cue is shortened and
 * the new cue is inserted in front of it; if the end lies past every cue, the new cue is appended
 * instead. Undo removes the new cue, gives the shortened cue back its old length and removes the
 * cue object from the content model. The new cue's GUID is fixed in the constructor, so every
 * execute and undo refers to the same cue.
 */
using System;
using System.Collections.Generic;
using RenbevelCore.ContentModel;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	public class CreateCueCommand : AbstractCommand
	{
		#region Fields

		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _baseContentModel;
		private readonly Guid _contentModelObject;
		private readonly Guid _newCueIdentifier;
		private readonly Int64 _cueEnd;
		/// <summary>
		/// Set only when an existing cue was shortened; it stays Guid.Empty when the new cue was
		/// appended, and undo then skips the length restore.
		/// </summary>
		private Guid _adaptedCueIdentifier;
		private Int64 _adaptedCueLength;

		#endregion Fields

		#region Constructors

		public CreateCueCommand(Int64 cueEnd, Guid sequenceID, TimeLineEditor editor, DesignTimeContent dtContent, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_baseContentModel = dtContent;
			_contentModelObject = sequenceID;
			_newCueIdentifier = Guid.NewGuid();
			_cueEnd = cueEnd;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			// find the sequence that represents this cue set in the content model
			var seq = _baseContentModel.Find(_contentModelObject);
			if (seq != null)
			{
				_editor.SelectionUpdateProcessing();

				var setPropertyDesc = (ObjectRefCollectionDesignTimeProperty)seq.GetProperty<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(RenbevelCore.Sequencer.ContentModel.Sequence.PropertyCues);

				if (setPropertyDesc != null)
				{
					// browse through the cues to find the cue that contains the requested cue end time
					var cuesLst = setPropertyDesc.Value.Elements;

					Int64 cueBegin = 0;
					// The requested end is scaled by SamplesPerSecond so that it is in the same
					// units as the stored cue lengths.
					Int64 cueEnd = _cueEnd * RenbevelCore.Sequencer.ContentModel.Sequence.SamplesPerSecond;
					Int32 tmpVarSetIndex = -1;
					Int64 cueLength = 0;

					for (Int32 i = 0; i < cuesLst.Count; i++)
					{
						var c = cuesLst[i] as DesignTimeContentObject;

						Int64 cueLengthCheck = c.GetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength);

						Int64 cueEndCheck = cueBegin + cueLengthCheck;

						// Example: cue lengths 100 and 200 with an end of 150. The first cue ends
						// at 100, which is not past 150, so the search moves on. The second cue
						// ends at 300, so it is cut to 300-150=150, and the new cue gets
						// 150-100=50 and is inserted at index 1. Because the comparison is strict,
						// an end that falls exactly on a boundary gives a zero-length new cue in
						// front of the following cue.
						if (cueEndCheck > cueEnd)
						{
							_adaptedCueIdentifier = c.ID;

							_adaptedCueLength = c.GetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength);
							// adapt the length
							c.SetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength, cueEndCheck - cueEnd);

							cueLength = cueEnd - cueBegin;
							tmpVarSetIndex = i;
							break;
						}

						cueBegin = cueEndCheck;
					}

					// The number in the name comes from the count before the cue is added, so with
					// two existing cues the new one is named Cue 3.
					String cueDisplayName = "Cue " + (cuesLst.Count + 1);
					String cueIdentifier = seq.GetPropertyValue<String, String>(BaseContentClass.PropertyIdentifier) + "." + RenbevelCore.Sequencer.ContentModel.SequenceCue.Type.Identifier + "_";

					// build the cue object.
					if (tmpVarSetIndex < 0)
					{
						// at the end
						cueLength = cueEnd - cueBegin;
						var newCue = _baseContentModel.CreateObject(RenbevelCore.Sequencer.ContentModel.SequenceCue.Type, _newCueIdentifier);
						newCue.SetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength, cueLength);
						newCue.SetPropertyValue(BaseContentClass.PropertyDisplayName, cueDisplayName);
						newCue.SetPropertyValue(BaseContentClass.PropertyIdentifier, _baseContentModel.GetUniqueIdentifier(newCue.Type, cueIdentifier));
						setPropertyDesc.AddCollectionValue(newCue);
						newCue.Release();
						tmpVarSetIndex = cuesLst.Count;
					}
					else
					{
						// before the end
						var newCue = _baseContentModel.CreateObject(RenbevelCore.Sequencer.ContentModel.SequenceCue.Type, _newCueIdentifier);
						newCue.SetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength, cueLength);
						newCue.SetPropertyValue<String, String>(BaseContentClass.PropertyDisplayName, cueDisplayName);
						newCue.SetPropertyValue<String, String>(BaseContentClass.PropertyIdentifier, _baseContentModel.GetUniqueIdentifier(newCue.Type, cueIdentifier));
						setPropertyDesc.InsertCollectionValue(tmpVarSetIndex, newCue);
						newCue.Release();
					}

					_editor.NotifyCuesChanged();
					_editor.NotifyChange(tmpVarSetIndex);
				}
			}
			_editor.NotifyUpdateEnd();
		}

		protected override void UnExecuteCore()
		{
			var seq = _baseContentModel.Find(_contentModelObject);
			var cue = _baseContentModel.Find(_newCueIdentifier);

			if (seq != null && cue != null)
			{
				_editor.SelectionUpdateProcessing();
				var cuesDesc = (ObjectRefCollectionDesignTimeProperty)seq.GetProperty<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(RenbevelCore.Sequencer.ContentModel.Sequence.PropertyCues);

				if (cuesDesc != null)
				{
					cuesDesc.RemoveCollectionValue(cue);
					// The shortened cue gets back the length captured on execute, before the new
					// cue leaves the content model.
					if (_adaptedCueIdentifier != Guid.Empty)
					{
						_baseContentModel.Find(_adaptedCueIdentifier).SetPropertyValue<Int64, Int64>(RenbevelCore.Sequencer.ContentModel.SequenceCue.PropertyLength, _adaptedCueLength);
					}
					_baseContentModel.Remove(cue);
				}
			}
			_editor.NotifyUpdateEnd();
			_editor.NotifyCuesChanged();
		}

		#endregion AbstractCommand members
	}
}
