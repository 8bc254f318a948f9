using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
using SympholightCore.Arrangement;
using Torverex.Base.Collections;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Dali.Faders;

namespace Sympholight.ContentTab.Scenes.SceneTree
{
    /// <summary>
    /// The scene tree's data: each layout, under it its groups that hold scenes (DALI ballast
    /// groups with their one scene, colour and intensity groups with any number), under each
    /// group its scenes, sorted by name. Rebuilt when scenes, layouts or groups change; what was
    /// expanded stays expanded. Selecting, creating and removing go to the scene model manager.
    /// </summary>
    internal sealed class SceneTreeData
    {
        private readonly SceneModelManager _sceneEditor;
        private readonly LayoutModel _layoutModel;
        private readonly SceneModel _sceneModel;
        private readonly ICommandManager _commandManager;

        public SceneTreeData(SceneModelManager sceneEditor, LayoutModel layoutModel, SceneModel sceneModel, ICommandManager commandManager)
        {
            _sceneEditor = sceneEditor;
            _layoutModel = layoutModel;
            _sceneModel = sceneModel;
            _commandManager = commandManager;
            ((INotifyCollectionChanged)sceneModel.Scenes).CollectionChanged += OnScenesChanged;
            ((INotifyCollectionChanged)layoutModel.Layouts).CollectionChanged += (s, e) => Rebuild();
            layoutModel.LayoutGroupsListChanged += (s, e) => Rebuild();
            Rebuild();
        }

        public ObservableRangeCollection<LayoutTreeItemVM> Elements { get; } = new ObservableRangeCollection<LayoutTreeItemVM>();

        /// <summary>A scene opens in the scene editor; a group is handed to it as the selected layout group.</summary>
        public void Select(LayoutTreeItemVM element)
        {
            if (element is SceneVM scene)
            {
                _sceneEditor.CurrentScene = scene.Scene;
            }
            else
            {
                _sceneEditor.LayoutGroupSelected((element as LayoutGroupVM)?.Group);
            }
        }

        /// <summary>Creates a new scene for the group of the given row (or the scene's group).</summary>
        public void CreateScene(LayoutTreeItemVM element)
        {
            var group = element as LayoutGroupVM ?? element?.Parent as LayoutGroupVM;
            if (group != null && group.CanHaveMultipleScenes)
            {
                _sceneEditor.AddSceneForLayoutItems(group.Group);
            }
        }

        /// <summary>Removes the scenes of the given rows, as one undoable step.</summary>
        public void RemoveScenes(IEnumerable<LayoutTreeItemVM> elements)
        {
            Scene[] scenes = elements.OfType<SceneVM>().Select(s => s.Scene).ToArray();
            if (scenes.Length > 0)
            {
                _sceneEditor.RemoveScenes(scenes);
            }
        }

        /// <summary>An added or removed scene is added to or removed from its group's row; other changes rebuild the tree.</summary>
        private void OnScenesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add && e.Action != NotifyCollectionChangedAction.Remove)
            {
                Rebuild();
                return;
            }

            foreach (Scene scene in e.NewItems ?? e.OldItems)
            {
                LayoutGroupVM group = Elements.SelectMany(l => l.Children).OfType<LayoutGroupVM>().FirstOrDefault(g => g.Group == scene.TargetGroup);
                SceneVM row = group?.Children.OfType<SceneVM>().FirstOrDefault(s => s.Scene == scene);
                if (e.Action == NotifyCollectionChangedAction.Remove && row != null)
                {
                    row.Dispose();
                    group.RemoveChild(row);
                }
                else if (e.Action == NotifyCollectionChangedAction.Add && group != null && row == null)
                {
                    group.AddChildren(0, new SceneVM(scene, _commandManager));
                    group.Sort();
                }
            }
        }

        private void Rebuild()
        {
            var expanded = new HashSet<object>();
            foreach (LayoutVM layout in Elements.OfType<LayoutVM>())
            {
                if (layout.IsExpanded)
                {
                    expanded.Add(layout.Layout);
                }

                foreach (LayoutGroupVM group in layout.Children.OfType<LayoutGroupVM>())
                {
                    if (group.IsExpanded)
                    {
                        expanded.Add(group.Group);
                    }

                    group.Children.OfType<SceneVM>().ToList().ForEach(s => s.Dispose());
                }
            }

            var elements = new List<LayoutTreeItemVM>();
            foreach (Layout layout in _layoutModel.Layouts)
            {
                var layoutVM = new LayoutVM(layout) { IsExpanded = expanded.Contains(layout) };
                foreach (LayoutGroup group in layout.Groups.Where(g => _sceneModel.CanCreateScene(g.FunctionClass) || g.FunctionClass == DaliBallastFuncSpec.Class))
                {
                    var groupVM = new LayoutGroupVM(group) { IsExpanded = expanded.Contains(group) };
                    layoutVM.AddChildren(layoutVM.Children.Count, groupVM);
                    groupVM.AddChildren(0, _sceneModel.GetScenesForGroup(group.ID).Select(s => (LayoutTreeItemVM)new SceneVM(s, _commandManager)).ToArray());
                    groupVM.Sort();
                }

                layoutVM.Sort();
                elements.Add(layoutVM);
            }

            Elements.ReplaceRange(elements);
        }
    }
}
