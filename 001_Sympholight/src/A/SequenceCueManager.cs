/*
 * Keeps a timeline view and a sequence's design-time content in step in both directions.
 * LoadSequence stores the sequence, loads its trigger points into the shared
 * TimelineTriggerCollection, and draws cue segments, loop markers and trigger markers on the view.
 * After Attach, marker and section edits made in the view are turned into undoable commands on the
 * editor's UndoRedoManager. Property changes coming back from the content trigger a redraw.
 * Content stores times at 100 times the view's units, so values are divided by 100 on the way in
 * and multiplied by 100 on the way out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Sympholight.Commands.Content;
using Sympholight.Commands.Timeline;
using Sympholight.Commands.Transaction;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using log4net;

namespace A
{
	internal sealed class SequenceCueManager
	{
		private readonly ILog log;
		private readonly TimeLineEditor timeLineEditor;
		private readonly RuntimeContent content;
		private readonly UniqueNameComponent nameComponent;
		private readonly TimeLine timeLineView;
		/// <summary>
		/// Set only by LoadSequence; redraws and most command builders dereference it, so a
		/// sequence must be loaded before those run.
		/// </summary>
		private DesignTimeContentObject sequenceObject;
		private ExclusiveStopPosition loopEndMarker;
		private ExclusiveStopPosition loopStartMarker;
		private bool isAttached;
		private bool isSuspended;
		/// <summary>
		/// Properties whose change makes the drawn segments or markers stale and forces a full
		/// redraw.
		/// </summary>
		private readonly HashSet<ContentObjectPropertyDescriptor> refreshProperties;
		public DesignTimeContentObject CurrentSequence => sequenceObject;
		private ExclusiveStopPosition LoopStartMarker
		{
			get
			{
				return loopStartMarker;
			}
			// Moves the PropertyChanged subscription from the old marker to the new one, so only
			// the current loop markers report drags; assigning the same marker again changes
			// nothing.
			set
			{
				if (!object.Equals(loopStartMarker, value))
				{
					if (loopStartMarker != null)
					{
						loopStartMarker.PropertyChanged -= OnLoopMarkerPropertyChanged;
					}
					loopStartMarker = value;
					if (loopStartMarker != null)
					{
						loopStartMarker.PropertyChanged += OnLoopMarkerPropertyChanged;
					}
				}
			}
		}
		private ExclusiveStopPosition LoopEndMarker
		{
			get
			{
				return loopEndMarker;
			}
			set
			{
				if (!object.Equals(loopEndMarker, value))
				{
					if (loopEndMarker != null)
					{
						loopEndMarker.PropertyChanged -= OnLoopMarkerPropertyChanged;
					}
					loopEndMarker = value;
					if (loopEndMarker != null)
					{
						loopEndMarker.PropertyChanged += OnLoopMarkerPropertyChanged;
					}
				}
			}
		}
		public SequenceCueManager(TimeLineEditor editor, TimeLine timeline, RuntimeContent runtimeContent)
		{
			log = LogManager.GetLogger(MF.IQ(4123), MF.IQ(88557));
			refreshProperties = new HashSet<ContentObjectPropertyDescriptor>
			{
				BaseContentClass.PropertyDisplayName,
				SequenceCue.PropertyLength,
				SequenceCue.PropertySkipFadeOutMode,
				SequenceTriggerPoint.PropertyPosition,
				Sequence.PropertyLoopSegmentBegin,
				Sequence.PropertyLoopSegmentEnd
			};
			timeLineEditor = editor;
			content = runtimeContent;
			timeLineView = timeline;
			nameComponent = new UniqueNameComponent(MF.IQ(64750), null, OF.IQ(49558) != 0, OF.IQ(49562) != 0);
		}
		public void Attach()
		{
			// Attaching twice is ignored, so handlers are never subscribed more than once; Detach
			// undoes this symmetrically.
			if (!isAttached)
			{
				isAttached = true;
				timeLineView.CreateTimeMarker += OnCreateTimeMarker;
				timeLineView.DeleteTimeMarker += OnDeleteTimeMarker;
				timeLineView.CreateNewSectionEvent += OnCreateNewSection;
				timeLineView.SectionDeletedEvent += OnSectionDeleted;
				timeLineView.SegmentLengthChangedEvent += OnSegmentLengthChanged;
				timeLineView.MarkerPositionChanged += OnMarkerPositionChanged;
				timeLineEditor.GetCurrentDesignTimeContent().PropertyChanged += OnDesignTimePropertyChanged;
			}
		}
		/// <summary>
		/// The flag only silences OnDesignTimePropertyChanged; timeline events keep recording
		/// commands while suspended.
		/// </summary>
		internal void Suspend()
		{
			isSuspended = true;
		}
		internal void Resume()
		{
			isSuspended = false;
		}
		private void OnDesignTimePropertyChanged(object sender, DesignTimePropertyEventArgs e)
		{
			if (isSuspended)
			{
				return;
			}
			DesignTimeContentObject ownerObject = e.Property.OwnerObject;
			ContentObjectPropertyDescriptor description = e.Property.Description;
			// Cues and trigger points of any sequence pass this filter, but a Sequence object
			// passes only when it is the one currently loaded.
			if (!(ownerObject.Type == SequenceCue.Type || ownerObject.Type == SequenceTriggerPoint.Type || (ownerObject.Type == Sequence.Type && ownerObject == CurrentSequence)))
			{
				return;
			}
			if (refreshProperties.Contains(description))
			{
				RedrawSectionsAndMarkers();
			}
			// Only a fade-in or fade-out edit goes on to the step below; every other property
			// stops here.
			if (!(description == SequenceCue.PropertyFadeInTime || description == SequenceCue.PropertyFadeOutTime))
			{
				return;
			}
			// An explicit fade time on a cue turns off its use of the sequence-wide fade times.
			// The change event this raises is neither in refreshProperties nor a fade time, so it
			// ends at the checks above without recursing.
			ownerObject.SetPropertyValue<bool, bool>(SequenceCue.PropertyUseSequenceFadeTimes, value: false);
		}
		internal string SuggestName(IEnumerable<DesignTimeContentObject> elements)
		{
			// The registry is rebuilt from the given elements on each call, so names from earlier
			// calls or sequences do not affect the suggestion.
			nameComponent.Clear();
			foreach (DesignTimeContentObject element in elements)
			{
				nameComponent.RegisterNameWithoutCheck(element.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName));
			}
			return nameComponent.SuggestName(MF.IQ(97815), OF.IQ(49470) != 0);
		}
		internal void ReleaseName(DesignTimeContentObject groupElement)
		{
			nameComponent.ReleaseName(groupElement.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName));
		}
		public void Detach()
		{
			if (isAttached)
			{
				isAttached = false;
				timeLineView.CreateTimeMarker -= OnCreateTimeMarker;
				timeLineView.DeleteTimeMarker -= OnDeleteTimeMarker;
				timeLineView.CreateNewSectionEvent -= OnCreateNewSection;
				timeLineView.SectionDeletedEvent -= OnSectionDeleted;
				timeLineView.SegmentLengthChangedEvent -= OnSegmentLengthChanged;
				timeLineView.MarkerPositionChanged -= OnMarkerPositionChanged;
				timeLineEditor.GetCurrentDesignTimeContent().PropertyChanged -= OnDesignTimePropertyChanged;
			}
		}
		public void LoadSequence(DesignTimeContentObject seqeuncObject)
		{
			// Clears names registered for the previous sequence before switching.
			nameComponent.Clear();
			sequenceObject = seqeuncObject;
			CollectionPropertyValue<DesignTimeContentObject> propertyValue = seqeuncObject.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(Sequence.PropertyTriggerPoints);
			// A sequence without a trigger-point collection leaves TimelineTriggerCollection
			// untouched.
			if (propertyValue != null)
			{
				TimelineTriggerCollection.Instance.Load(propertyValue.ToArray(), seqeuncObject);
			}
			RedrawSectionsAndMarkers();
		}
		internal void RedrawSectionsAndMarkers()
		{
			// Redraws from scratch, discarding every segment and marker before rebuilding them
			// from the content.
			timeLineView.ClearSectionsAndMarkers();
			CollectionPropertyValue<DesignTimeContentObject> property = sequenceObject.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(Sequence.PropertyCues);
			if (property != null)
			{
				IList<DesignTimeContentObject> elements = property.Elements;
				long num = 0L;
				// Cues are laid end to end in collection order. Lengths 2500 and 4000 become
				// segments starting at 0 with length 25, and at 25 with length 40.
				for (int i = 0; i < elements.Count; i++)
				{
					DesignTimeContentObject designTimeContentObject = elements[i];
					long num2 = designTimeContentObject.GetPropertyValue<long, long>(SequenceCue.PropertyLength) / 100;
					string propertyValue = designTimeContentObject.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName);
					bool propertyValue2 = designTimeContentObject.GetPropertyValue<bool, bool>(SequenceCue.PropertyIsSkipStopPosition);
					timeLineView.AddSegmentStop(num, num2, propertyValue, propertyValue2, designTimeContentObject);
					num += num2;
				}
			}
			InsertLoopMarkers();
			// Each trigger is refreshed from its content, then gets a new view marker that
			// replaces the one cleared above.
			foreach (TimelineTriggerItem trigger in TimelineTriggerCollection.Instance.Triggers)
			{
				trigger.Refresh();
				trigger.Marker = timeLineView.InsertMarker(trigger.PositionInMs / 100, trigger.Name);
			}
		}
		internal void InsertLoopMarkers()
		{
			long propertyValue = sequenceObject.GetPropertyValue<long, long>(Sequence.PropertyLoopSegmentBegin);
			long propertyValue2 = sequenceObject.GetPropertyValue<long, long>(Sequence.PropertyLoopSegmentEnd);
			// A stored value of 0 or below means no loop point, matching the 0 written when a loop
			// marker is deleted.
			if (propertyValue > 0)
			{
				LoopStartMarker = timeLineView.InsertStart(propertyValue / 100);
			}
			if (propertyValue2 > 0)
			{
				LoopEndMarker = timeLineView.InsertEnd(propertyValue2 / 100);
			}
		}
		private void OnLoopMarkerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reacts only to the one property name compared here; any other marker property change
			// is ignored.
			if (e.PropertyName == MF.IQ(81348))
			{
				// Whichever loop marker moved, its new position is scaled by 100 and recorded as a
				// property change on the sequence, so dragging is undoable.
				if (object.Equals(sender, LoopStartMarker))
				{
					timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentBegin.Identifier, LoopStartMarker.Position * 100, timeLineEditor.SetFocus));
				}
				else if (object.Equals(sender, LoopEndMarker))
				{
					timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentEnd.Identifier, LoopEndMarker.Position * 100, timeLineEditor.SetFocus));
				}
			}
		}
		private void OnCreateTimeMarker(ExclusiveStopPosition positionMarker)
		{
			if (positionMarker == null)
			{
				return;
			}
			long num = positionMarker.Position * 100;
			// The caption decides the marker's role: one fixed caption marks the loop start,
			// another the loop end, and anything else creates a trigger point.
			if (positionMarker.Caption == MF.IQ(89663))
			{
				LoopStartMarker = positionMarker;
				timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentBegin.Identifier, num, timeLineEditor.SetFocus));
			}
			else if (positionMarker.Caption == MF.IQ(89882))
			{
				LoopEndMarker = positionMarker;
				timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentEnd.Identifier, num, timeLineEditor.SetFocus));
			}
			else
			{
				timeLineEditor.UndoRedoManager.RecordCommand(new CreateTriggerPointCommand(num, sequenceObject, timeLineEditor, timeLineEditor.SetFocus));
			}
		}
		private void OnDeleteTimeMarker(ExclusiveStopPosition positionMarker)
		{
			if (positionMarker == null)
			{
				return;
			}
			// Deleting a loop marker writes 0, which InsertLoopMarkers reads as no marker on the
			// next redraw.
			if (positionMarker.Caption == MF.IQ(89663))
			{
				LoopStartMarker = null;
				timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentBegin.Identifier, 0L, timeLineEditor.SetFocus));
				return;
			}
			if (positionMarker.Caption == MF.IQ(89882))
			{
				LoopEndMarker = null;
				timeLineEditor.UndoRedoManager.RecordCommand(new ChangeContentObjectPropertyCommand(sequenceObject.Owner, sequenceObject.ID, Sequence.PropertyLoopSegmentEnd.Identifier, 0L, timeLineEditor.SetFocus));
				return;
			}
			// Markers whose Content is not a TimelineTriggerItem are ignored.
			TimelineTriggerItem triggerItem = positionMarker.Content as TimelineTriggerItem;
			if (triggerItem == null)
			{
				return;
			}
			try
			{
				// Removing the trigger point and releasing its object are grouped in one
				// transaction so they undo as a unit; an exception is logged here and not passed
				// to the view.
				ITransaction transaction = timeLineEditor.UndoRedoManager.StartTransaction();
				timeLineEditor.UndoRedoManager.RecordCommand(new RemoveTriggerPointCommand(triggerItem.TriggerPoint, timeLineEditor, timeLineEditor.SetFocus));
				timeLineEditor.UndoRedoManager.RecordCommand(new ReleaseDesignTimeObjectCommand(sequenceObject.Owner, content, triggerItem.TriggerPoint.ID, timeLineEditor.SetFocus));
				timeLineEditor.UndoRedoManager.CommitTransaction(transaction);
			}
			catch (Exception ex)
			{
				log.Error(MF.IQ(97826), ex);
			}
		}
		private void OnCreateNewSection(long insertedAt)
		{
			// A new section is ignored when no sequence is loaded; otherwise its insert position
			// is scaled by 100 into content units.
			if (sequenceObject != null)
			{
				timeLineEditor.UndoRedoManager.RecordCommand(new CreateCueCommand(insertedAt * 100, timeLineEditor, sequenceObject.Owner, timeLineEditor.SetFocus));
			}
		}
		private void OnSectionDeleted(object section)
		{
			if (!(section is DesignTimeContentObject designTimeContentObject) || sequenceObject == null)
			{
				return;
			}
			// A reference is added to the cue before the commands below record its release.
			designTimeContentObject.AddReference();
			// Four commands are recorded in this order: RemoveCueCommand with true, removal of the
			// cue from the sequence's Cues collection, release of the cue object, and
			// RemoveCueCommand with false.
			timeLineEditor.UndoRedoManager.RecordCommand(new RemoveCueCommand(true, timeLineEditor, timeLineEditor.SetFocus));
			timeLineEditor.UndoRedoManager.RecordCommand(new ObjectRefCollectionDesignTimePropertyRemoveValueCommand(designTimeContentObject.Owner, sequenceObject.ID, Sequence.PropertyCues, designTimeContentObject.ID, timeLineEditor.SetFocus));
			timeLineEditor.UndoRedoManager.RecordCommand(new ReleaseDesignTimeObjectCommand(designTimeContentObject.Owner, content, designTimeContentObject.ID, timeLineEditor.SetFocus));
			timeLineEditor.UndoRedoManager.RecordCommand(new RemoveCueCommand(false, timeLineEditor, timeLineEditor.SetFocus));
		}
		private void OnSegmentLengthChanged(object section, long newLength)
		{
			// Sections not backed by a design-time object are ignored; for the rest the new length
			// is scaled by 100 and recorded as a move.
			if (!(section is DesignTimeContentObject designTimeContentObject))
			{
				return;
			}
			timeLineEditor.UndoRedoManager.RecordCommand(new MoveCueCommand(designTimeContentObject, newLength * 100, timeLineEditor, timeLineEditor.SetFocus));
		}
		internal TimelineTriggerItem GetTrigger(DesignTimeContentObject dto)
		{
			// Reads from the shared collection that LoadSequence fills, so it reflects the most
			// recently loaded sequence.
			return TimelineTriggerCollection.Instance.GetTrigger(dto);
		}
		private void OnMarkerPositionChanged(ExclusiveStopPosition positionMarker)
		{
			if (!(positionMarker?.Content is TimelineTriggerItem triggerPoint))
			{
				return;
			}
			// A marker dragged before the start is clamped to 0 before its position is recorded; a
			// drag to -3 is saved as 0.
			if (positionMarker.Position < 0)
			{
				positionMarker.Position = 0L;
			}
			timeLineEditor.UndoRedoManager.RecordCommand(new MoveTriggerPointCommand(triggerPoint.TriggerPoint, positionMarker.Position * 100, new TriggerPointEditor(timeLineView), timeLineEditor.SetFocus));
		}
		public void SelectSection(int index)
		{
			timeLineEditor.SelectSection(index);
		}
	}
}
