using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.OldRenderEngine.Effects;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Scenes;
using Sympholight.Studio;
using SympholightCore.Arrangement;
using SympholightCore.DaliSL;
using System.Windows;
using Sympholight.Properties;

namespace Sympholight.ContentTab.Scenes
{

    /// <summary>
    /// Responsible for keeping track of a collection of scene models: when
    /// to generate the models, which one is selected, what happens if a scene model is modified,
    /// and so forth. It also handles bookkeeping issues for scenes.
    /// </summary>
    sealed class SceneModelManager
    {
        #region Private Fields

        /// <summary>
        /// Map from scene to the scene model created for it.
        /// </summary>
        private readonly Dictionary<object, SceneModelBase> contentObjectToSceneModelMap = new Dictionary<object, SceneModelBase>();

        private readonly Sympholight.Editor.LayoutEditor layoutEditor;
        private readonly ICommandManager commandManager;
        private readonly CommandManager.FocusDelegate focusDelegate;
        private readonly DesignTimeContent previewContent;
        private readonly DesignTimeContent editContent;
        private readonly RuntimeContent runtimeContent;
        private readonly ExternalDaliManager externalDaliManager;
        private readonly LayoutModel layoutModel;
        private Scene currentScene;
        /// <summary>
        /// This may be either a SummarySceneModel created from a scene or a GroupSceneModel
        /// created from a layout group.
        /// </summary>
        private SceneModelBase scenemodel;
        private readonly ILog log = LogManager.GetLogger("SceneComponentsPage", "MainWindow");
        private readonly SceneModel model;
        #endregion

        /// <summary>
        /// The handlers attached here are not detached anywhere in this class, so the manager keeps
        /// receiving layout, scene-collection and layout-change events for as long as those sources
        /// live.
        /// </summary>
        public SceneModelManager(Sympholight.Editor.LayoutEditor layoutEditor, SceneModel model, LayoutModel layoutModel,
            DesignTimeContent previewContent, DesignTimeContent editContent,
            RuntimeContent runtimeContent, ExternalDaliManager externalDaliManager,
            ICommandManager commandManager, CommandManager.FocusDelegate focusDelegate)
        {
            this.layoutEditor = layoutEditor;
            this.commandManager = commandManager;
            this.previewContent = previewContent;
            this.editContent = editContent;
            this.runtimeContent = runtimeContent;
            this.externalDaliManager = externalDaliManager;
            this.model = model;
            this.layoutModel = layoutModel;
            ((INotifyCollectionChanged)layoutModel.Layouts).CollectionChanged += OnLayoutsCollectionChanged;
            this.focusDelegate = focusDelegate;
            ((INotifyCollectionChanged)model.Scenes).CollectionChanged += OnScenesCollectionChanged;
            this.layoutEditor.CurrentLayoutChanged += OnLayoutChanged;
        }

        #region Public Members

        /// <summary>
        /// Gets the currently selected scene model, or <c>null</c> if no scene model is selected.
        /// </summary>
        public SceneModelBase SceneModel => scenemodel;

        /// <summary>
        /// Gets or sets the currently selected scene.
        /// </summary>
        public Scene CurrentScene
        {
            get => currentScene;
            set
            {
                // Reassigning the current scene is ignored. The field changes only when
                // SelectScene approves, so answering Cancel in the save prompt keeps the old
                // selection. SelectScene raises SceneChanged before this field is updated.
                if (value != currentScene)
                {
                    if (SelectScene(value))
                    {
                        currentScene = value;
                    }
                }
            }
        }

        public SceneModel Model => model;

        /// <summary>
        /// Gets or sets the scene created last by a create scene command.
        /// </summary>
        public Scene LastCreatedScene { get; set; }

        /// <summary>
        /// Occurs when the selected scene component is changed.
        /// </summary>
        public event SceneChangedHandler SceneChanged;
        #endregion

        #region Public Methods

        public bool IsGroupAddableToScene(IDeviceFunctionClass fc)
        {
            return Model.CanCreateScene(fc);
        }
        /// <summary>
        /// The first item decides both the layout and the function class. An empty
        /// ConnectedFunctionClasses, or an item that is not a LayoutElement, throws here rather
        /// than inside the logged try block below.
        /// </summary>
        public void AddSceneForLayoutItems(LayoutItem[] layoutItems)
        {
            // Are there any layout items?
            if (layoutItems.Length == 0)
            {
                return;
            }

            // Are the layout items part of a layout?
            Layout from = ((LayoutElement)layoutItems[0]).Layout;

            // Is there a wildcard layout group?
            IDeviceFunctionClass functionClass = layoutItems[0].Device.Type.ConnectedFunctionClasses[0];
            LayoutGroup wildcardGroup = null;
            // Check if it's addable before looking for wildcard
            if (!IsGroupAddableToScene(functionClass))
            {
                return;
            }
            // The first wildcard group of the matching class wins. If there is none, no scene is
            // created and nothing is reported.
            foreach (LayoutGroup group in from.Groups)
            {
                if (group.FunctionClass == functionClass && group.IsWildcardGroup)
                {
                    wildcardGroup = group;
                    break;
                }
            }
            if (wildcardGroup == null)
            {
                return;
            }

            // A set, so the same device selected twice is passed only once.
            var serialNumbers = new HashSet<Guid>();
            foreach (LayoutItem item in layoutItems)
            {
                serialNumbers.Add(((IAttributedElement)item.Device).ID);
            }

            // Create scene
            try
            {
                // The transaction makes the creation a single undoable step. Failures are only
                // logged and are never rethrown to the caller.
                using (commandManager.CreateTransaction("Create Scene", "Create {0}."))
                {
                    commandManager.RecordCommand(new CreateSceneCommand(previewContent, Model,
                        this, wildcardGroup, CreateSceneName(),
                        focusDelegate, serialNumbers));
                }
            }
            catch (Exception error)
            {
                log.Error("Error creating scene", error);
            }
        }
        /// <summary>
        /// Add a scene for a wildcard group.
        /// </summary>
        /// <param name="wildcardGroup">The selected layout group</param>
        public void AddSceneForLayoutItems(LayoutGroup wildcardGroup)
        {
            try
            {
                // Recorded without a transaction, and with no serial-number set.
                commandManager.RecordCommand(new CreateSceneCommand(previewContent, Model,
                    this, wildcardGroup, CreateSceneName(),
                    focusDelegate, null));
            }
            catch (Exception error)
            {
                log.Error("Error creating scene", error);
            }
        }
        /// <summary>
        /// For each group in the layout, check which scenes contain one or
        /// more of the (layout) devices in "serialNumbers" and remove those
        /// devices from that subscene.
        /// </summary>
        /// <param name="serialNumbers"></param>
        /// <param name="layout"></param>
        public void UpdateScenesReferencingDevices(HashSet<int> serialNumbers, Layout layout)
        {
            // Groups fully covered by the serial numbers, or sharing none of them, are skipped.
            // Only partial overlaps are trimmed. Example: serials {1,2,3} and group {2,3,4} remove
            // {2,3}; group {1,2} is covered and left alone.
            foreach (LayoutGroup otherGroup in layout.Groups)
            {
                // If all of the devices are inside one group, no action required
                // Check if any devices in these layout items exist in the scene group's device collection
                if (!serialNumbers.IsSupersetOf(otherGroup.Items) && serialNumbers.Overlaps(otherGroup.Items))
                {
                    // Keep only the devices that are part of the group's device collection
                    // These are the devices we must remove from the scene
                    var devicesToRemove = new HashSet<int>(otherGroup.Items);
                    devicesToRemove.IntersectWith(serialNumbers);

                    // Remove devices from sub scenes referencing the group
                    foreach (Scene subScene in Model.GetScenesForGroup(otherGroup.ID))
                    {
                        try
                        {
                            // Each sub-scene gets its own command, so a failure on one scene is
                            // logged and the others are still processed.
                            commandManager.RecordCommand(new RemoveSceneDevicesCommand(subScene, new List<int>(devicesToRemove), this));
                        }
                        catch (Exception error)
                        {
                            log.Error("Error removing device(s) from scene " + subScene.Name + ".", error);
                        }
                    }
                }
            }
        }

        public void RemoveScenes(Scene[] scenes)
        {
            try
            {
                // All removals form one transaction. An exception stops the loop, so the remaining
                // scenes are not removed, and the error is only logged.
                using (commandManager.CreateTransaction("Remove Scene", "Remove {0}."))
                {
                    foreach (Scene scene in scenes)
                    {
                        commandManager.RecordCommand(new RemoveSceneCommand(runtimeContent, this, layoutModel, scene, focusDelegate));
                    }
                }
            }
            catch (Exception error)
            {
                log.Error("Error while removing subscene", error);
            }
        }

        public void PreviewOfflineScene(byte level)
        {
            // Only group scene models with at least one device function are previewed; summary
            // models are ignored.
            if (SceneModel is GroupSceneModel && SceneModel.DeviceFunctions.Count > 0)
            {
                externalDaliManager.StartPreviewOfflineScene(SceneModel.DeviceFunctions, level);
            }
        }
        public void PlayOfflineScene(byte level)
        {
            if (SceneModel is GroupSceneModel)
            {
                // With live preview enabled, any running offline preview is stopped and the whole
                // group plays. Otherwise only the device functions are previewed, with no
                // empty-list check as in PreviewOfflineScene.
                if (IsLivePreviewEnabled())
                {
                    externalDaliManager.StopOfflinePreview();

                    externalDaliManager.PlayScene(SceneModel.Group, level);
                }
                else
                {
                    externalDaliManager.StartPreviewOfflineScene(SceneModel.DeviceFunctions, level);
                }
            }
        }
 

        private bool IsLivePreviewEnabled()
        {
            ReadOnlyCollection<DesignTimeContentObject> objects = previewContent.GetElementsByClass(ShowInformation.Class);
            // Exactly one show-information object is expected. Zero or several are treated as live
            // preview disabled.
            if (objects.Count == 1)
            {
                return objects[0].GetPropertyValue<bool, bool>(ShowInformation.PropertyIsLivePreviewEnabled);
            }
            return false;
        }

        /// <summary>
        /// Selects a scene model for the given layout group.
        /// If the selected group is not a DALI ballast group, the scene model selection is cleared.
        /// Nothing happens if the user declines to leave the current scene configuration.
        /// </summary>
        /// <param name="selectedGroup">The selected group</param>
        internal void LayoutGroupSelected(LayoutGroup selectedGroup)
        {
            // The save prompt runs first. On Cancel, neither the selection nor SceneChanged
            // changes.
            if (ApproveCurrentSceneConfiguration())
            {
                // Only accept layout group selection for the correct function class
                if (selectedGroup != null && selectedGroup.FunctionClass == Torverex.Devices.Interfaces.Dali.Faders.DaliBallastFuncSpec.Class)
                {

                    var group = new GroupSceneModel(Model, selectedGroup, this);
                    // The hydrator's resolver supplies the model that is stored, not the instance
                    // built on the line above.
                    SceneModelReferenceResolver referenceResolver = new SceneModelHydrator(commandManager, editContent).Hydrate(group);
                    scenemodel = referenceResolver.SceneModel;
                    SceneChanged?.Invoke(this, new SceneChangedEventArgs(referenceResolver));
                }
                else
                {
                    // A null group, or any non-DALI-ballast group, clears the selection and
                    // notifies subscribers with a null resolver.
                    scenemodel = null;
                    SceneChanged?.Invoke(this, new SceneChangedEventArgs(null));
                }
            }
        }
        /// <summary>
        /// Applies the current model to the scene.
        /// </summary>
        internal void ApplySceneChanges()
        {
            // Does nothing when no model is selected or it is clean.
            if (SceneModel != null && SceneModel.IsDirty)
            {
                if (CurrentScene != null)
                {
                    // Save the clone to the original and take over the touched devices
                    CurrentScene.SaveCloneToOriginal();
                    // The old set instance is emptied before being replaced, so anyone still
                    // holding it sees it empty. The new set is a copy, so later edits to the
                    // model's set do not reach the scene.
                    CurrentScene.TouchedDevices.Clear();
                    CurrentScene.TouchedDevices = new HashSet<IDeviceFunction>(SceneModel.TouchedDevices);
                }
                SceneModel.IsDirty = false;
                // The data model is marked dirty even when no scene is current, for example for a
                // group selection.
                Model.IsDirty = true;
            }
        }

        /// <summary>
        /// Reverts changes made to the scene.
        /// </summary>
        internal void RevertSceneChanges()
        {
            // Do nothing if we've not yet selected a scene
            if (CurrentScene?.GetCloneForEdit(editContent) != null)
            {
                // Discard edits made to the design-time content
                CurrentScene.RevertChangesToClone();

                // Use the scenemodel created by SelectScene initially
                if (!(GetModelFor(CurrentScene) is SummarySceneModel sceneModel))
                {
                    // The clone has already been reverted at this point, but the model is not
                    // rehydrated and stays dirty.
                    log.Debug("Failed to cast GroupSceneModel instance to SummarySceneModel");
                    return;
                }
                // Touched devices are restored from the last applied state held by the scene.
                sceneModel.TouchedDevices = new HashSet<IDeviceFunction>(CurrentScene.TouchedDevices);

                // Rebuild the content based on the new scenemodel (retrieved from the design-time content)
                SceneModelReferenceResolver referenceResolver = new SceneModelHydrator(commandManager, editContent).Hydrate(sceneModel);
                scenemodel = referenceResolver.SceneModel;
                SceneModel.IsDirty = false;
                SceneChanged?.Invoke(this, new SceneChangedEventArgs(referenceResolver));
            }
        }

        /// <summary>
        /// Check if the scene model is dirty and, if so, ask the user if s/he wants to
        /// save the changes before changing scene.
        /// 
        /// This protocol is required because we want to keep the initial 
        /// selection until the user has told us whether to change the selection.
        /// </summary>
        /// <returns>true if the selection may be changed. This includes cases when there is no active scene and
        /// when the scene model is clean.</returns>
        internal bool ApproveCurrentSceneConfiguration()
        {
            // Returns true when there is no model or it is clean. Yes applies, No reverts, Cancel
            // returns false. With the ask setting off, changes are applied without prompting.
            if (scenemodel != null && scenemodel.IsDirty)
            {
                if (Settings.Default.Content_AskToSaveChanges)
                {
                    // Show Active confirmation dialog
                    MessageBoxResult result = Sympholight.MessageBoxThemed.MessageBox.Show("Apply changes to scene before changing layout?",
                        "MainWindow", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Update the values in the content
                        ApplySceneChanges();
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                    // Discard changes to the scene, rebuilding the scenemodel from updated content (see RevertSceneChanges() for explanation)
                    else if (result == MessageBoxResult.No)
                    {
                        RevertSceneChanges();
                    }
                }
                else
                {
                    // Update the values in the content
                    ApplySceneChanges();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the scene model associated with the given scene, or null if no such scene model exists.
        /// This method never creates new scene models.
        /// </summary>
        /// <param name="contentObject">The scene in question.</param>
        /// <returns>The corresponding scene model or <code>null</code>.</returns>
        internal SceneModelBase GetModelFor(object contentObject)
        {
            // Required because Dictionary lookups throw on a null key.
            if (contentObject == null)
            {
                return null;
            }

            SceneModelBase sceneModel;
            contentObjectToSceneModelMap.TryGetValue(contentObject, out sceneModel);
            return sceneModel;
        }

        /// <summary>
        /// Returns the logical content object corresponding to the given scene, or <code>null</code> if
        /// no such logical content object exists.
        /// </summary>
        /// <param name="scene">The scene in question.</param>
        /// <param name="editMode">Whether to return the clone for editing</param>
        /// <returns>The corresponding logical object or <code>null</code>.</returns>
        internal DesignTimeContentObject GetContentObjectFor(Scene scene, bool editMode)
        {
            // Edit mode returns the working clone; otherwise the persisted clone is looked up by
            // its id in the same edit content.
            if (editMode)
            {
                return scene.GetCloneForEdit(editContent);
            }

            return editContent.Find(scene.PersistentCloneId);
        }

        /// <summary>
        /// Recreate and notify the current model's user of the change. 
        /// This method has no effect unless a scene model is currently selected.
        /// </summary>
        internal void ReappointCurrentSceneModel()
        {
            // Any other model type, or no model, leaves the selection unchanged and raises no
            // event.
            if (scenemodel is GroupSceneModel groupModel)
            {
                SceneModelReferenceResolver hydrator = new SceneModelHydrator(commandManager, editContent).Hydrate(groupModel);
                scenemodel = hydrator.SceneModel;
                SceneChanged?.Invoke(this, new SceneChangedEventArgs(hydrator));
            }
            else if (scenemodel is SummarySceneModel summaryModel)
            {
                SceneModelReferenceResolver hydrator = new SceneModelHydrator(commandManager, editContent).Hydrate(summaryModel);
                scenemodel = hydrator.SceneModel;
                SceneChanged?.Invoke(this, new SceneChangedEventArgs(hydrator));
            }
        }

        /// <summary>
        /// Drops the scene model of the given scene and, if the scene is selected,
        /// selects it again so that a new scene model is created.
        /// </summary>
        /// <param name="scene"></param>
        internal void NotifyUserOfSceneChange(Scene scene)
        {
            // Dropping the cached model forces SelectScene to build a fresh one. Clearing
            // scenemodel first skips the save prompt, so pending edits are lost. currentScene
            // stays the same, since SelectScene does not set it.
            RemoveSceneModel(scene);
            if (CurrentScene == scene)
            {
                // Ask that the current selection be checked again.
                scenemodel = null;
                SelectScene(scene);
            }
        }

        #endregion

        #region Private Methods

        private void OnLayoutsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any layout removal clears the selection, even if an unrelated layout was removed.
            // currentScene is not cleared here.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Reset the current scene model
                scenemodel = null;
                // Notify user of a selection change
                SceneChanged?.Invoke(this, new SceneChangedEventArgs(null));
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                Layout currentLayout = SceneModel?.Group.Layout;
                if (currentLayout != null && e.OldItems != null)
                {
                    foreach (object layout in e.OldItems)
                    {
                        if (!(layout is Layout replacedLayout))
                        {
                            continue;
                        }

                        // Only the replacement of the layout owning the selected group clears the
                        // selection.
                        if (currentLayout == replacedLayout)
                        {
                            // Reset the current scene model
                            scenemodel = null;
                            // Notify user of a selection change
                            SceneChanged?.Invoke(this, new SceneChangedEventArgs(null));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Selects a new scene in UI.
        /// </summary>
        /// <param name="scene">The scene to select, or <c>null</c> to select nothing.</param>
        /// <returns><c>true</c> if the selection was changed, <c>false</c> if not.</returns>
        private bool SelectScene(Scene scene)
        {
            if (ApproveCurrentSceneConfiguration())
            {
                SceneModelReferenceResolver referenceResolver = null;

                if (scene != null)
                {
                    // A cached SummarySceneModel is reused; otherwise a new one is created and
                    // cached.
                    if (!(contentObjectToSceneModelMap.TryGetValue(scene, out SceneModelBase sceneModel) && sceneModel is SummarySceneModel summarySceneModel))
                    {
                        summarySceneModel = new SummarySceneModel(Model, scene, this, editContent);
                        AddSceneModel(scene, summarySceneModel);
                    }

                    referenceResolver = new SceneModelHydrator(commandManager, editContent).Hydrate(summarySceneModel);
                    scenemodel = referenceResolver.SceneModel;
             
                    // Change the selected layout as well
                    if (layoutEditor.CurrentLayout.ID != scene.TargetGroup.Layout.ID)
                    {
                        layoutEditor.CurrentLayout = scene.TargetGroup.Layout;
                    }
                }
                // No scene selected
                else
                {
                    scenemodel = null;
                }

                // Notify user of the new component selection
                SceneChanged?.Invoke(this, new SceneChangedEventArgs(referenceResolver));

                return true;
            }

            return false;
        }

        private void OnLayoutChanged(object sender, EventArgs e)
        {
            if (SceneModel != null)
            {
                if (layoutEditor.CurrentLayout.ID != SceneModel.Group.Layout.ID)
                {
                    // Deselect the current scene, or the selected layout group
                    if (SelectScene(null))
                    {
                        currentScene = null;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the scene models in step with the scene collection and
        /// resets the selection if the selected scene is no longer part of it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScenesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move have no case and fall through to the selection check only.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    foreach (Scene scene in e.OldItems)
                    {
                        RemoveSceneModel(scene);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearSceneModels();
                    break;
                // These operations are inconsequential for the way scenes are handled. We don't retain any state. 
                case NotifyCollectionChangedAction.Add:
                    break;
            }
            // Reset the scene list selection
            if (!model.Scenes.Contains(currentScene))
            {
                CurrentScene = null;
            }
        }

        private void AddSceneModel(Scene scene, SceneModelBase model)
        {
            // Add throws on a duplicate scene. Every subscription here is paired with the
            // unsubscription in RemoveSceneModel and ClearSceneModels.
            contentObjectToSceneModelMap.Add(scene, model);
            scene.SceneDevicesChanged += OnScenePointChanged;
        }

        private void RemoveSceneModel(Scene scene)
        {
            // This method is designed to handle cases when scene models have not been generated for all scenes, so
            // a failed removal is not an error.
            if (contentObjectToSceneModelMap.ContainsKey(scene))
            {
                contentObjectToSceneModelMap.Remove(scene);
                scene.SceneDevicesChanged -= OnScenePointChanged;
            }
        }

        private void ClearSceneModels()
        {
            // Remove event handlers on all scene models before clearing the dictionary
            foreach (object scene in contentObjectToSceneModelMap.Keys)
            {
                ((Scene)scene).SceneDevicesChanged -= OnScenePointChanged;
            }
            contentObjectToSceneModelMap.Clear();
        }

        /// <summary>
        /// Occurs when one or a few devices in a scene has changed device function.
        /// </summary>
        private void OnScenePointChanged(object sender, EventArgs e)
        {
            if (sender is Scene scene)
            {
                NotifyUserOfSceneChange(scene);
            }
        }

        private string CreateSceneName()
        {
            string result;
            // Numbering starts one past the scene count and steps up until the name is unused.
            // Example: with 3 scenes and "New Scene 4" taken, the result is "New Scene 5".
            int id = Model.Scenes.Count;
            do
            {
                result = "New Scene " + (++id);
            } while (!IsSceneNameValid(result));
            return result;
        }

        /// <summary>
        /// Checks that no scene with the given name exists in the collection.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsSceneNameValid(string name)
        {
            foreach (Scene scene in Model.Scenes)
            {
                // Ordinal, case-sensitive comparison, so "new scene 4" does not block "New Scene
                // 4".
                if (scene.Name == name)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
