/*
 * Lets the timeline edit a working copy of a sequence template instead of the template itself.
 * SetEditedSequence deep-clones the original sequence together with the scenes' content objects
 * into a separate clone content, keeps an original-to-clone map and hands the clone to the editor.
 * Property changes in the clone content mark the model dirty when they touch something reachable
 * from the cloned sequence, and a content change in the info control runs SaveEdits before the
 * next sequence is loaded. InternalSave writes the clone graph back into the original content and
 * records original-to-clone ID pairs per sequence, which the next clone of that sequence reuses as
 * its GUID map. SaveContent and the SaveInCurrent overloads then record undoable commands that
 * remove unused trigger items and move the saved sequence into its scene.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Content;
using Sympholight.Commands.Timeline;
using Sympholight.ContentTab;
using Sympholight.Internal;
using Sympholight.Properties;
using Torverex.Content;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using SympholightCore.Arrangement;

namespace Sympholight.Timeline.Control
{
	/// <summary>
	/// Bearbeitung einer Sequence-Vorlage über einen Clone, dessen Änderungen mit InternalSave() in das Original übernommen werden.
	/// </summary>
	public partial class TimelineCloneEditor : IDisposable
	{
		/// <summary>
		/// Set only while SaveContent runs InternalSave and SaveInCurrent, so that SaveEdits
		/// neither prompts nor saves a second time during that save.
		/// </summary>
		private bool _cloningInProgress;
		private DesignTimeContentObject _clone = null;		// Hilfs-Instanz, die für die Bearbeitung "geklont" wird
		private DesignTimeContentObject _originalSequence = null;		// Diese Instanz wird in Kopie mit _clone bearbeitet

		private readonly RuntimeContent _runtimeContent;
		private readonly InfoControlHolder _infoControlHolder;
		private readonly ICommandManager _commandManager;

		private readonly SequenceNamePropagator _propagator;
		private readonly FadeTimeValidator _validator;

		/// <summary>
		/// Maps each original object to its clone in CloneContent. It stays null until the first
		/// SetEditedSequence with a sequence, and most helpers fall back to a no-op or to the
		/// object itself while it is null.
		/// </summary>
		private Dictionary<DesignTimeContentObject, DesignTimeContentObject> _originalToCloneDictionary;
		/// <summary>
		/// Keyed by original sequence ID; each value maps original object IDs to the clone object
		/// IDs they were saved from, filled by InternalSave and read back by FindOrCreateGuidMap.
		/// </summary>
		private readonly Dictionary<Guid, Dictionary<Guid, Guid>> _guidsForUndo = new Dictionary<Guid, Dictionary<Guid, Guid>>();
		/// <summary>
		/// When false, InfoControlHolder_ContentChanged ignores content changes; EnableCloning sets
		/// it back and rebinds to the current sequence.
		/// </summary>
		private bool _cloningEnabled = true;
		private volatile bool _disposed;

		/// <summary>
		/// Modell, in dem die Bearbeitung stattfindet.
		/// </summary>
		internal TimeLinePersistence Model { get; set; }

		/// <summary>
		/// Editor für die Anpassung der Sequence-Einträge in der Timeline
		/// </summary>
		internal TimeLineEditor Editor { get; }

		/// <summary>
		/// PreviewPlayer für Start und Stopp des Timelines
		/// </summary>
		internal PreviewPlayer Player { get; }

		/// <summary>
		/// Das Modell für die Level-Übersicht
		/// </summary>
		internal SceneModel SceneModel { get; }

		/// <summary>
		/// Der CopyPasteManager für den Editor
		/// </summary>
		public CopyPasteManager CopyPasteManager { get; }

		internal TimelineCloneEditor(TimeLineEditor editor, TimeLinePersistence model, DesignTimeContent originalContent, DesignTimeContent runtimeContent,
			RuntimeContent runtimeContent2, PreviewPlayer player, ICommandManager commandManager, SceneModel sceneModel, InfoControlHolder infoControlHolder)
		{
			this.Editor = editor;
			this.Model = model;
			this.Player = player;
			this._originalContent = originalContent;
			this._cloneContent = runtimeContent;
			// Every property change in the clone content goes through this handler, which drives
			// the dirty flag and mirrors name and identifier changes to the original.
			this.CloneContent.PropertyChanged += this.contentDesignTimeContainer_PropertyChanged;
			this._runtimeContent = runtimeContent2;
			this.SceneModel = sceneModel;
			((INotifyCollectionChanged)this.SceneModel.Scenes).CollectionChanged += this.Scenes_CollectionChanged;
			this._infoControlHolder = infoControlHolder;
			this._infoControlHolder.ContentChanged += this.InfoControlHolder_ContentChanged;
			this._commandManager = commandManager;

			// The propagator and validator work on the clone content, so they see the edits before
			// anything is written back to the original.
			this._propagator = new SequenceNamePropagator(this.CloneContent);
			this._propagator.Activate();
			this._validator = new FadeTimeValidator(this.CloneContent);

			// Copy and paste also operate on the clone content, not on the original.
			this.CopyPasteManager = new CopyPasteManager(this.CloneContent, this._runtimeContent, this.Editor, sceneModel);
		}

		/// <summary>
		/// Die Original-Content-objekt der Timeline; wird mit InternalSave() zurückgeschrieben;
		/// </summary>
		internal DesignTimeContentObject OriginalSequence
		{
			get { return this._originalSequence; }
			private set { this._originalSequence = value; }
		}

		/// <summary>
		/// Das Clone-Objekt für die Bearbeitung; wird mit InternalSave() in das Original-Content-Objekt geschrieben.
		/// </summary>
		internal DesignTimeContentObject CloneSequence
		{
			get { return this._clone; }
		}

		/// <summary>
		/// Das Original-Content-Objekt
		/// </summary>
		internal DesignTimeContent OriginalContent
		{
			get { return this._originalContent; }
		}

		private readonly DesignTimeContent _originalContent;

		/// <summary>
		/// Das Clone-Content-Objekt für die Bearbeitung, wo "CloneSequence" in diesem Clone liegt.
		/// </summary>
		internal DesignTimeContent CloneContent
		{
			get { return this._cloneContent; }
		}

		private readonly DesignTimeContent _cloneContent;

		/// <summary>
		/// Registriert eine Callback-Methode, die die Edit-Einträge initialisiert. 
		/// </summary>
		/// <param name="initializer">Delegate zur Initialisierung eines Edit-Elements</param>
		public void RegisterEffectInitializer(DesignTimeContentObjectInitializer initializer)
		{
			// Initializers are registered on the clone content, so they take effect for objects
			// created while editing.
			this.CloneContent.RegisterInitializer(initializer);
		}

		/// <summary>
		/// Returns the pair (original, clone) for an object from either side. An original owned by
		/// OriginalContent is looked up directly; a clone owned by CloneContent is found by a
		/// linear search over the map values, by reference. Any object that cannot be paired, or
		/// any call before the map exists, yields (obj, obj), so callers always get a usable pair.
		/// </summary>
		internal Tuple<DesignTimeContentObject, DesignTimeContentObject> FindCloneFromOriginal(DesignTimeContentObject obj)
		{
			if (this._originalToCloneDictionary == null)
				return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(obj, obj);
			
			// Es handelt sich um ein Originalobjekt
			if (obj.Owner == this.OriginalContent)
			{
				if (this._originalToCloneDictionary.TryGetValue(obj, out var target))
					return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(obj, target);
				return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(obj, obj);
			}
			
			// Es handelt sich um ein Cloneobjekt
			if (obj.Owner == this.CloneContent)
			{
				foreach (var kvp in this._originalToCloneDictionary)
				{
					if (ReferenceEquals(obj, kvp.Value))
					{
						return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(kvp.Key, obj);
					}
				}
				return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(obj, obj);
			}

			return new Tuple<DesignTimeContentObject, DesignTimeContentObject>(obj, obj);
		}

		/// <summary>
		/// Schreibt den Inhalt der bearbeiteten Clone Instanz zurück in die Original-Sequenz
		/// </summary>
		internal void SaveEdits()
		{
			// Nothing is written back unless the model is dirty; during SaveContent the save is
			// already being done explicitly, so this path is skipped.
			if (this.Model.IsDirty && !this._cloningInProgress)
			{
				// The user setting decides whether to ask first; answering Cancel discards nothing
				// here, the clone simply stays unsaved.
				if (Settings.Default.Content_AskToSaveChanges)
				{
					if (MessageBox.Show("Änderungen wurden vorgenommen. Sollen diese gespeichert werden?", "Sympholight", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK)
					{
						this.InternalSave();
					}
				}
				else
				{
					this.InternalSave();
				}
			}
		}

		/// <summary>
		/// Writes the clone graph back and returns the IDs of all originals that were mapped before
		/// the save plus those created during it; SaveContent passes this list on as the trigger
		/// IDs for SaveInCurrent. Without a clone or original sequence it returns an empty list.
		/// </summary>
		internal List<Guid> InternalSave()
		{
			var deletedGuids = new List<Guid>();
			var unusedChildTriggerMap = new Dictionary<Guid, Guid>();
			if (this._clone != null && this.OriginalSequence != null)
			{
				// Inverse of the stored map, clone to original; it is extended with originals
				// created below and finally given to Editor.Save.
				var clonedCloneSequenceDictionary = new Dictionary<DesignTimeContentObject, DesignTimeContentObject>();
				foreach (var kvp in _originalToCloneDictionary)
				{
					clonedCloneSequenceDictionary[kvp.Value] = kvp.Key;
					deletedGuids.Add(kvp.Key.ID);
				}

				// Only objects the editor can still reach from the edited timeline take part;
				// clones that were cut loose are treated as removed.
				var cloneObjectsInSequence = this.Editor.GetCurrentReachableObjects();
				var deletedObjectIdList = TimelineTriggerCollection.Instance.GetDeletedTriggerPoints();

				//1.) Zu jedem Clone-Objekt der Sequenz das Originalobjekt zuordnen bzw. neu anlegen
				var addedObjectsInSequence = new Collection<DesignTimeContentObject>();

				foreach (var current in cloneObjectsInSequence)
				{
					// A clone without an original was added during editing, so an original of the
					// same type is created in OriginalContent. If CreateObject returns null, that
					// clone is left out of the ID map.
					if (!clonedCloneSequenceDictionary.TryGetValue(current, out var originalClone))
					{
						originalClone = this.OriginalContent.CreateObject(current.Type);
						if (originalClone != null)
						{
							clonedCloneSequenceDictionary[current] = originalClone;
							deletedGuids.Add(originalClone.ID);
							addedObjectsInSequence.Add(originalClone);
						}
					}

					if (originalClone != null)
						unusedChildTriggerMap.Add(originalClone.ID, current.ID);
				}

				_guidsForUndo[this.OriginalSequence.ID] = unusedChildTriggerMap;
				//2.) Properties der Originalobjekte aus den Clone-Objekten updaten
				foreach (var current in cloneObjectsInSequence)
				{
					// Properties are copied only after every reachable clone has an original, so
					// references between objects can be resolved through the map by reference.
					DesignTimeContentHelper.UpdateObjectProperties(ref clonedCloneSequenceDictionary, current);
				}

				//3.) Änderungen in das Original-Content-Objekt übernehmen
				foreach (var id in deletedObjectIdList)
				{
					if (clonedCloneSequenceDictionary.TryGetValue(id, out var obj))
					{
						this.OriginalContent.Remove(obj);
					}
				}

				foreach (var current in addedObjectsInSequence)
				{
					current.Release();
					current.Owner.SuggestReleaseObject(current);
				}
				// Originals whose clone is no longer reachable are only offered for release; the
				// Cleanup call that follows finishes the removal in OriginalContent.
				foreach (var current in this._originalToCloneDictionary)
				{
					if (cloneObjectsInSequence.Contains(current.Value)) continue;
					this.OriginalContent.SuggestReleaseObject(current.Key);
				}

				this.OriginalContent.Cleanup();
				// The map is rebuilt from the inverse map, keeping only reachable clones, so after
				// a save it also holds the newly created originals and no longer holds dropped
				// ones.
				this._originalToCloneDictionary.Clear();
				foreach (var current in clonedCloneSequenceDictionary)
				{
					if (cloneObjectsInSequence.Contains(current.Key))
						this._originalToCloneDictionary[current.Value] = current.Key;
				}
				this.Editor.Save(clonedCloneSequenceDictionary);
				// Cleared last, after the editor has taken the mapping, so a later SaveEdits does
				// not write the same state again.
				this.Model.IsDirty = false;
			}

			return deletedGuids;
		}

		/// <summary>
		/// Setzt auf diese Sequence-Vorlage scharf.
		/// </summary>
		/// <param name="sequence"></param>
		internal void SetEditedSequence(DesignTimeContentObject sequence)
		{
			// Playback is stopped first because the clone it may be playing is released below.
			this.Player.Stop();
			this.OriginalSequence = sequence;
			this.Editor.UpdateCurrentSelectedItems(null, false);
			this._infoControlHolder.ContentClicked(this.OriginalSequence);
			if (this._clone != null)
			{
				this._clone.Release();
				// An earlier clone is torn down completely, including the runtime content built
				// from it, before a new one is made; a null sequence just leaves the editor
				// without a clone.
				this.CloneContent.Clear();
				this._runtimeContent.Cleanup();
				this._clone = null;
			}
			if (this.OriginalSequence != null)
			{
				// Monitoring is off while cloning, so building the clone graph is not reported as
				// a user edit.
				this.Editor.DisableModifiedFlagMonitoring();
				var clonedObjects = this.CreateClonedObjectsList();
				// The scenes' content objects are cloned in the same call as the sequence, so
				// references from the sequence to scenes point at the scene clones.
				clonedObjects.Add(this.OriginalSequence);
				var guidMap = this.FindOrCreateGuidMap();
				//SceneModel Guids vorher in das Setup übernehmen, so dass diese bei der Übernahme der Clones in den Editor auch gemappt werden
				foreach (var voScene in SceneModel.Scenes) 
				{
					voScene.GetCloneForEdit(CloneContent);
				}
				// CreateDeepClones returns the new original-to-clone map and receives the GUID map
				// from FindOrCreateGuidMap.
				this.CloneContent.CreateDeepClones(clonedObjects, out this._originalToCloneDictionary, guidMap);
				clonedObjects.Remove(this.OriginalSequence);
				// The clone of the sequence itself is taken from the map; if it is missing, _clone
				// stays null and the editor is not switched.
				this._originalToCloneDictionary.TryGetValue(this.OriginalSequence, out this._clone);
				this.Editor.EnableModifiedFlagMonitoring();
			}
			// Reset after cloning, so the freshly built clone does not count as unsaved work.
			this.Model.IsDirty = false;
			if (this._clone != null && this.OriginalSequence != null)
			{
				// Neue Clone-Liste setzen
				this.Editor.UpdateCurrentSelectedItems(new List<object> { this._clone }, false);
				this.Editor.MakeObjectCurrentTimeline(this.OriginalSequence.ID, this._clone, this._originalToCloneDictionary);
			}
		}

		/// <summary>
		/// Löst die Bindung zur Sequence-Vorlage wieder auf. Sollte beim Verlassen des TimelineEditors gerufen werden, um z.B. den Device-Player freizugeben.
		/// </summary>
		internal void RemoveEditedSequence()
		{
			// Same teardown as in SetEditedSequence, but OriginalSequence and the map are kept.
			this.Player.Stop();
			if (this._clone != null)
			{
				this._clone.Release();
				this.CloneContent.Clear();
				this._runtimeContent.Cleanup();
				this._clone = null;
			}
		}

		/// <summary>
		/// Starts from the ID pairs the last InternalSave stored for this sequence, or from an
		/// empty map. When a stored map exists, the scene entries are added to that stored instance
		/// itself. Each scene adds the ID of its content scene mapped to its persistent clone ID.
		/// </summary>
		private IDictionary<Guid, Guid> FindOrCreateGuidMap()
		{
			if (!this._guidsForUndo.TryGetValue(this.OriginalSequence.ID, out var guidMap))
			{
				guidMap = new Dictionary<Guid, Guid>();
			}

			//MappingDictionary für temporäre Scene.ContentScene GUIDs (Clone)
			foreach (Scene scene in this.SceneModel.Scenes)
			{
				guidMap[scene.ContentScene.ID] = scene.PersistentCloneId;
			}
			return guidMap;
		}

		private List<DesignTimeContentObject> CreateClonedObjectsList()
		{
			var clonedObjects = new List<DesignTimeContentObject>();
			for (var i = 0; i < this.SceneModel.Scenes.Count; i++)
			{
				clonedObjects.Add(this.SceneModel.Scenes[i].ContentScene);
			}
			return clonedObjects;
		}

		public void CreateSequence()
		{
			try
			{
				var newSequenceId = Guid.NewGuid();
				// Both commands run in one transaction: the sequence is created 200 units past the
				// free drop position and then loaded, with the current sequence ID, or Guid.Empty
				// when there is none, as the one it replaces.
				this._commandManager.CreateTransaction(Strings.SequenceManager_CreateSequenceAt, Strings.SequenceManager_PositionDescription)
					.Add(new CreateSequenceCommand(this.OriginalContent, this._infoControlHolder.GetPositionForNewEmptyDropInWorkArea() + 200, A.RibbonTabSwitcher.FocusContent, newSequenceId))
					.Add(new LoadSequenceFromDatabaseCommand(newSequenceId, this._infoControlHolder.CurrentSequence?.ID ?? Guid.Empty, this, A.RibbonTabSwitcher.FocusContent));
				this._commandManager.CommitTransaction();
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown, so a failed creation leaves the editor as
				// it was.
				_Log.Error(Strings.SequenceManager_CreateSequenceError, ex);
			}
		}

		internal void SaveContent(DesignTimeContentObject sequence)
		{
			if (sequence != null)
			{
				this._cloningInProgress = true;
				// The returned IDs are the original side of the last save and are filtered and
				// used as trigger IDs by SaveInCurrent.
				var guidsForUndo = this.InternalSave();
				this.SaveInCurrent(sequence, guidsForUndo);
				this._cloningInProgress = false;
			}
		}

		/// <summary>
		/// Records undoable commands that remove every sequence item in the original content whose
		/// target trigger ID is in the given list and release that item. Returns true if any item
		/// was removed or the editor reported changes. The target property must hold a GUID string,
		/// since Guid.Parse throws FormatException otherwise.
		/// </summary>
		internal bool SaveInCurrent(IList<Guid> UnusedChildTriggerGuids)
		{
			// Recorded before the removals, so it precedes them in the command history.
			this._commandManager.RecordCommand(new RemoveTriggerDelegateCommand(this, this.OriginalContent, this._runtimeContent));

			var res = false;

			// Alle Sequenzen im Original-Content abarbeiten.
			var originalObjectGroups = this.OriginalContent.GetElementsByClass(Sequence.Class);

			for (var i = 0; i < originalObjectGroups.Count; i++)
			{
				var originalObjectGroup = originalObjectGroups[i];
				var sequenceItemGuids = originalObjectGroup.GetPropertyValue(Sequence.PropertyItems);

				if (sequenceItemGuids == null)
				{
					continue;
				}

				// alle Trigger, deren ID in der unusedChildTriggerGuids collection stehen, sind nicht verwendet
				for (var idx = 0; idx < sequenceItemGuids.Elements.Count; idx++)
				{
					var guid = sequenceItemGuids.Elements[idx];
					var currentTriggerId = Guid.Parse(guid.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget));

					if (!UnusedChildTriggerGuids.Contains(currentTriggerId))
					{
						continue;
					}
					this._commandManager.RecordCommand(new ObjectRefCollectionDesignTimePropertyRemoveValueCommand(this.OriginalContent,
						originalObjectGroup.ID, Sequence.PropertyItems, guid.ID, A.RibbonTabSwitcher.FocusContent));

					this._commandManager.RecordCommand(new ReleaseDesignTimeObjectCommand(this.OriginalContent, this._runtimeContent,
						guid.ID, A.RibbonTabSwitcher.FocusContent));
					res = true;
				}
			}

			if (this.Editor.SaveContent(UnusedChildTriggerGuids))
				res = true;

			return res;
		}

		internal void SetSelectedSceneVisualizationGuids(HashSet<int> selectedRowGuids, Layout layout)
		{
			this.Editor.Model.GetSelectedSceneVisualizationGuids(selectedRowGuids, layout);
		}

		/// <summary>
		/// Removes scene objects from the caller's ID list, then records one transaction that
		/// either places the sequence in its existing scene or, when no scene holds it, moves it
		/// out and puts a newly created sequence in its place.
		/// </summary>
		private void SaveInCurrent(DesignTimeContentObject saveSequence, IList<Guid> UnusedChildTriggerGuids)
		{
			if (saveSequence != null)
			{
				var scene = this._infoControlHolder.GetSceneForSequence(saveSequence);

				// Iterates backwards so RemoveAt does not shift entries that have not been checked
				// yet.
				for (var i = UnusedChildTriggerGuids.Count - 1; i >= 0; i--)
				{
					var guid = UnusedChildTriggerGuids[i];
					var UnusedChildTriggerObject = this.OriginalContent.Find(guid);
					if (UnusedChildTriggerObject != null && UnusedChildTriggerObject.Type.ContentClass.IsKindOf(Torverex.Content.Model.Scenes.ContentScene.Class))
						UnusedChildTriggerGuids.RemoveAt(i);
				}

				try
				{
					if (scene != null)
					{
						var position = saveSequence.GetPropertyValue(Sequence.PropertyMutexPosition);
						this._commandManager.CreateTransaction(Strings.SequenceManager_ExchangeSequence, Strings.SequenceManager_ExchangeSequenceFromController);
						// A mutex position above zero is carried over using the clone's ID, with
						// the element count of the original content as the upper limit.
						if (position > 0)
						{
							var cur = this.FindCloneFromOriginal(saveSequence);
							this._commandManager.RecordCommand(new Sympholight.Commands.Content.ChangePositionInMutexGroupCommand(this, cur.Item2.ID, position, System.Linq.Enumerable.Count(this.OriginalContent.Elements), A.RibbonTabSwitcher.FocusContent));
						}
						this._commandManager.RecordCommand(new MoveToSelectionCommand(scene.ID, saveSequence.ID, this, A.RibbonTabSwitcher.FocusContent));
						this._commandManager.RecordCommand(new SelectContainerCommand(this.OriginalContent, saveSequence.ID, UnusedChildTriggerGuids, this.Editor, A.RibbonTabSwitcher.FocusContent));
						this._commandManager.CommitTransaction();
					}
					else
					{
						var newSequenceId = Guid.NewGuid();
						// Without a scene, the saved sequence is moved with an empty scene ID and
						// a new sequence is created at the free drop position plus 200 and moved
						// with an empty sequence ID.
						this._commandManager.CreateTransaction(Strings.SequenceManager_ExchangeSequence, Strings.SequenceManager_ExchangeSequenceFromController)
							.Add(new MoveToSelectionCommand(Guid.Empty, saveSequence.ID, this, A.RibbonTabSwitcher.FocusContent))
							.Add(new SelectContainerCommand(this.OriginalContent, saveSequence.ID, UnusedChildTriggerGuids, this.Editor, A.RibbonTabSwitcher.FocusContent))
							// Neue Sequenz erstellen
							.Add(new CreateSequenceCommand(this.OriginalContent, this._infoControlHolder.GetPositionForNewEmptyDropInWorkArea() + 200, A.RibbonTabSwitcher.FocusContent, newSequenceId))
							.Add(new MoveToSelectionCommand(newSequenceId, Guid.Empty, this, A.RibbonTabSwitcher.FocusContent));
						this._commandManager.CommitTransaction();
					}
				}
				catch (Exception ex)
				{
					// Errors are logged, not rethrown; a transaction left open here is not
					// committed.
					_Log.Error(Strings.SequenceManager_ExchangeSequenceFromControllerError, ex);
				}
			}
		}

		private void InfoControlHolder_ContentChanged(object sender, EventArgs e)
		{
			// Content changes caused by a running command are ignored, so loading a sequence
			// through LoadSequenceFromDatabaseCommand does not start another load.
			if (!this._cloningEnabled || this._commandManager.CommandIsExecuting)
				return;

			// Pending edits of the current clone are saved or discarded before the edited sequence
			// changes.
			this.SaveEdits();

			var sequence = this._infoControlHolder.CurrentSequence;
			if (this.OriginalSequence != null && sequence != null)
			{
				// A sequence with an empty ID is not loaded, so the current clone stays in place.
				if (!sequence.ID.Equals(Guid.Empty))
				{
					var command = new LoadSequenceFromDatabaseCommand(sequence.ID, this.OriginalSequence.ID, this, TimelineCommandHelper.TabSelector);
					this._commandManager.RecordCommand(command);
				}
			}
		}

		private void contentDesignTimeContainer_PropertyChanged(object sender, DesignTimePropertyEventArgs evt)
		{
			var property = evt.Property;
			var designTimeContentObject = property.OwnerObject;
			var visited = new HashSet<DesignTimeContentObject>();
			// Only the first relevant change sets the flag; changes to objects not reachable from
			// the clone, such as unrelated scene clones, leave the model clean.
			if (this._clone != null && !this.Model.IsDirty && IsCloneModified(this._clone, designTimeContentObject, visited))
			{
				this.Model.IsDirty = true;
			}
			if (property.OwnerObject == this._clone)
			{
				// Name and identifier of the clone are copied to the original at once, without
				// waiting for InternalSave, so the original shows the new name while editing goes
				// on.
				if (property.Description == BaseContentClass.PropertyDisplayName)
				{
					this.OriginalSequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, (string)property.Value);
					return;
				}
				if (property.Description == BaseContentClass.PropertyIdentifier)
				{
					this.OriginalSequence.SetPropertyValue(BaseContentClass.PropertyIdentifier, (string)property.Value);
				}
			}
		}

		/// <summary>
		/// Depth-first search from the clone over property values, single objects and object
		/// collections, returning true when contentObject is found. Example: clone holds item A, A
		/// holds B, B changed gives true through two recursive steps. The visited set stops cycles
		/// and repeated subgraphs, and a null start returns false.
		/// </summary>
		private static bool IsCloneModified(DesignTimeContentObject designTimeContentObject, DesignTimeContentObject contentObject, HashSet<DesignTimeContentObject> visited)
		{
			if (visited.Contains(designTimeContentObject))
			{
				return false;
			}
			if (designTimeContentObject != null)
			{
				if (designTimeContentObject == contentObject)
				{
					return true;
				}
				visited.Add(designTimeContentObject);
				foreach (var designTimeProperty in designTimeContentObject.Properties)
				{
					var value = designTimeProperty.Value;
					if (value != null)
					{
						if (value == contentObject)
						{
							return true;
						}
						if (value is DesignTimeContentObject timeContentObject)
						{
							if (IsCloneModified(timeContentObject, contentObject, visited))
							{
								return true;
							}
						}
						else if (value is CollectionPropertyValue<DesignTimeContentObject> objects)
						{
							foreach (var current in objects)
							{
								if (IsCloneModified(current, contentObject, visited))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Ignored before the first clone exists; otherwise adds or replaces the clone for that
		/// original.
		/// </summary>
		internal void SetCloneElement(DesignTimeContentObject originalObj, DesignTimeContentObject cloneObj)
		{
			if (this._originalToCloneDictionary != null)
			{
				this._originalToCloneDictionary[originalObj] = cloneObj;
			}
		}

		/// <summary>
		/// Entfernt das Clone-Element eines Originals aus dem Clone-Content
		/// </summary>
		/// <param name="obj"></param>
		internal void RemoveClonedElement(DesignTimeContentObject obj)
		{
			// Only the clone is removed from CloneContent; without a map or a known clone nothing
			// happens.
			if (this._originalToCloneDictionary != null)
			{
				if (this._originalToCloneDictionary.TryGetValue(obj, out var removeObj))
				{
					this.CloneContent.Remove(removeObj);
				}
			}
		}

		private void Scenes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// New scenes get a clone in CloneContent, so the map covers them before the
					// next save.
					foreach (Scene scene in e.NewItems)
					{
						SetCloneElement(scene.ContentScene, scene.GetCloneForEdit(this.CloneContent));
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (Scene scene in e.OldItems)
					{
						RemoveClonedElement(scene.ContentScene);
					}
					break;
				// Replace, Move and Reset are ignored, so after them the map can hold entries for
				// scenes that are gone or lack entries for new ones.
				default:
					break;
			}
		}

		private static readonly ILog _Log = LogManager.GetLogger(PropertyEditor.SystemModel.DataAccessors.Reflection.RealDeclaringType);

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Undoes the constructor's subscriptions and activations; the clone and the runtime
		/// content are not released here, RemoveEditedSequence does that.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Dispose can be called more than once, and later calls do nothing.
			if (this._disposed)
			{
				return;
			}
			// The flag is set before unsubscribing, so a call from a handler during disposal
			// returns at once.
			this._disposed = true;
			if (disposing)
			{
				this._propagator.Deactivate();
				this._validator.Cleanup();
				((INotifyCollectionChanged)this.SceneModel.Scenes).CollectionChanged -= this.Scenes_CollectionChanged;
				this.CloneContent.PropertyChanged -= this.contentDesignTimeContainer_PropertyChanged;
				this._infoControlHolder.ContentChanged -= this.InfoControlHolder_ContentChanged;
			}
		}

		#endregion
		
		/// <summary>
		/// Öffentliche Funktion zum Deaktivieren des Cloning-Prozesses.
		/// </summary>
		public void DisableCloning()
		{
			this._cloningEnabled = false;
		}

		/// <summary>
		/// Öffentliche Funktion zum Aktivieren des Cloning-Prozesses.
		/// </summary>
		public void EnableCloning()
		{
			this._cloningEnabled = true;
			// Rebinds to whatever sequence the info control now shows; if that is null, the old
			// clone is released and no new one is made.
			this.SetEditedSequence(this._infoControlHolder.CurrentSequence);
		}
	}
}
