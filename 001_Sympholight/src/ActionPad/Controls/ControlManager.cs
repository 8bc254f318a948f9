using Sympholight.ActionPad.Controls.Assimilation;
using Sympholight.ActionPad.EditorLibrary.Event;
using SympholightCore.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.ActionPad.Controls.ViewModel;
using Torverex.Content.Model;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sympholight.ActionPad.Controls
{
    /// <summary>
    /// Keeps the controls and tab pages of one ActionPad of the show's ActionPad model: a view model
    /// and a runtime instance per control, the active tab page, the selection shown in the property
    /// grid and the runtime values the editor page subscribed to. The editor page itself runs in the
    /// browser host and is reached only through <see cref="EditorScriptHandler"/>; the browser host
    /// is outside this class (no page is drawn here).
    /// </summary>
    public class ControlManager : IDisposable
    {
        private readonly GuiEditorCore _core;
        private readonly DesignTimeContentObject _spec;
        private readonly Dictionary<string, ApViewModel> _viewModels = new Dictionary<string, ApViewModel>();
        private readonly Dictionary<string, ApImpl> _runtimes = new Dictionary<string, ApImpl>();
        private readonly List<string> _tabOrder = new List<string>();
        private readonly List<string> _order = new List<string>();
        private readonly List<ApViewModel> _selection = new List<ApViewModel>();
        private readonly List<ApViewModel> _pendingGroup = new List<ApViewModel>();
        private readonly HashSet<string> _subscriptions = new HashSet<string>();
        private string _activeTabId;
        private bool _isEditable;
        private bool _disposed;

        public ControlManager(GuiEditorCore core, bool isEditable, bool isDesigner, DesignTimeContentObject spec)
        {
            _core = core;
            _isEditable = isEditable;
            _spec = spec;
            ControlRuntimeContent.PropertyChanged += OnRuntimePropertyChanged;
        }

        public event EventHandler SelectionChanged;
        public event EventHandler<PageAddedEventArgs> PageAddedHandler;
        public event EventHandler<PageRemovedEventArgs> PageRemovedHandler;
        public event EventHandler<PageOrderedEventArgs> PageOrderedHandler;
        public event EventHandler<PageChangedEventArgs> PageChangedHandler;
        public event EventHandler<PageSelectedEventArgs> PageSelectedHandler;

        public IGuiEditorWebScriptHandler EditorScriptHandler { get; set; }

        public DesignTimeContent ControlDesignTimeContent => _core.ActionPadLibrary.DesignTimeContent;

        public RuntimeContent ControlRuntimeContent => _core.ActionPadLibrary.RunTimeContent;

        public bool IsLoaded { get; set; }

        public bool IsActive { get; private set; }

        public bool SnapToGrid { get; private set; }

        public bool ShowGrid { get; private set; }

        public int GridWidth { get; private set; }

        public int GridHeight { get; private set; }

        /// <summary>
        /// The view models of the controls selected in the editor page (shown in the property grid).
        /// </summary>
        public IList<ApViewModel> SelectedViewModels => _selection.AsReadOnly();

        /// <summary>
        /// Edit mode (true) or run mode; the editor page is told when the mode changes.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                if (_isEditable == value) return;
                _isEditable = value;
                EditorScriptHandler?.ModeChanged();
            }
        }

        /// <summary>
        /// Builds the view models and runtime instances of the ActionPad's tab pages (children of the
        /// ActionPad) and of their controls, and sends them to the editor page.
        /// </summary>
        public void LoadShow()
        {
            var parentIds = new HashSet<string> { _spec.ID.ToString() };
            var elements = ControlDesignTimeContent.Elements.Where(e => _core.ApFactoryManager.IsActionPadControl(e)).ToList();
            bool added = true;
            while (added)
            {
                added = false;
                foreach (var element in elements)
                {
                    string id = element.ID.ToString();
                    if (_viewModels.ContainsKey(id) || !parentIds.Contains(ParentIdOf(element))) continue;
                    ApViewModel viewModel;
                    ApImpl runtime = _core.ApFactoryManager.Create(ControlRuntimeContent, element, out viewModel);
                    if (viewModel == null) continue;
                    viewModel.Initialize(viewModel.Json ?? string.Empty);
                    Register(id, viewModel, runtime);
                    parentIds.Add(id);
                    added = true;
                }
            }

            if (EditorScriptHandler == null) return;
            foreach (var tabId in _tabOrder)
            {
                EditorScriptHandler.CreateTabPage(_viewModels[tabId].Json, true, false);
                foreach (var child in GetChildItems(tabId))
                {
                    EditorScriptHandler.Create(child, tabId);
                }
            }
        }

        public void Activated()
        {
            EditorScriptHandler?.Activated();
        }

        public void SetGrid(bool snapToGrid, bool showGrid, int gridWidth, int gridHeight)
        {
            SnapToGrid = snapToGrid;
            ShowGrid = showGrid;
            GridWidth = gridWidth;
            GridHeight = gridHeight;
        }

        public ApViewModel GetApViewModelControl(string id)
        {
            ApViewModel viewModel;
            return id != null && _viewModels.TryGetValue(id, out viewModel) ? viewModel : null;
        }

        public ApImpl GetRuntimeJson(string id)
        {
            ApImpl runtime;
            return id != null && _runtimes.TryGetValue(id, out runtime) ? runtime : null;
        }

        /// <summary>
        /// Creates the control described by the JSON (its ID and Tag select the object and its
        /// factory) at <paramref name="index"/> of the control order. False when the ID is taken or
        /// no factory knows the tag.
        /// </summary>
        public bool CreateProperty(string json, int index = -1)
        {
            var data = JsonHelper.Deserialize<ApBaseData>(json);
            Guid guid;
            if (data == null || data.Tag == null || !Guid.TryParse(data.ID, out guid) || _viewModels.ContainsKey(data.ID)) return false;

            ApViewModel viewModel;
            ApImpl runtime = _core.ApFactoryManager.Create(data.Tag, ControlRuntimeContent, ControlDesignTimeContent, guid, out viewModel);
            if (viewModel == null) return false;
            viewModel.Initialize(json);
            Register(data.ID, viewModel, runtime);
            if (index >= 0 && index < _order.Count - 1)
            {
                _order.Remove(data.ID);
                _order.Insert(index, data.ID);
            }
            return true;
        }

        /// <summary>
        /// Whether a control with this ID is on the ActionPad.
        /// </summary>
        public bool ContainsControl(string id)
        {
            return id != null && _viewModels.ContainsKey(id);
        }

        /// <summary>
        /// Position in the control order of the first control of <paramref name="jsons"/>; -1 when
        /// none of them is on the ActionPad.
        /// </summary>
        public int IndexOf(List<string> jsons)
        {
            foreach (var json in jsons)
            {
                int index = _order.IndexOf(JsonHelper.Deserialize<ApBaseData>(json)?.ID);
                if (index >= 0) return index;
            }
            return -1;
        }

        /// <summary>
        /// The editor of this manager became (or stopped being) the one shown; the shown editor's
        /// page is told so when it becomes active.
        /// </summary>
        public void SetActive(bool active)
        {
            IsActive = active;
            if (active) Activated();
        }

        /// <summary>
        /// Adds a tab page at <paramref name="index"/> of the page order.
        /// </summary>
        public bool CreateTabPageProperty(string json, int index)
        {
            var data = JsonHelper.Deserialize<ApBaseData>(json);
            if (!CreateProperty(json)) return false;
            _tabOrder.Remove(data.ID);
            _tabOrder.Insert(Math.Max(0, Math.Min(index, _tabOrder.Count)), data.ID);
            PageAddedHandler?.Invoke(this, new PageAddedEventArgs(_viewModels[data.ID].Spec.GetPropertyValue(BaseContentClass.PropertyDisplayName), data.ID, index));
            return true;
        }

        public bool RemoveProperty(string json)
        {
            var data = JsonHelper.Deserialize<ApBaseData>(json);
            return data != null && Remove(data.ID);
        }

        /// <summary>
        /// Removes a tab page and its controls; <paramref name="removeFromPage"/> also removes it from
        /// the editor page.
        /// </summary>
        public void DeleteTabPage(string id, bool removeFromPage)
        {
            if (id == null || !_viewModels.ContainsKey(id)) return;
            foreach (var child in _order.Where(c => ParentIdOf(_viewModels[c].Spec) == id).ToList())
            {
                Remove(child);
            }
            Remove(id);
            if (_activeTabId == id) _activeTabId = null;
            if (removeFromPage) EditorScriptHandler?.RemoveTabPage(id, false);
            PageRemovedHandler?.Invoke(this, new PageRemovedEventArgs(id));
        }

        public string GetActiveTabId()
        {
            return _activeTabId;
        }

        public void SetActiveTabId(string tabId)
        {
            _activeTabId = tabId;
            PageSelectedHandler?.Invoke(this, new PageSelectedEventArgs(tabId));
        }

        /// <summary>
        /// The JSON of the tab page <paramref name="tabId"/>.
        /// </summary>
        public string GetActiveTabJson(string tabId)
        {
            return GetApViewModelControl(tabId)?.Json;
        }

        /// <summary>
        /// The JSON of each control on the tab page <paramref name="tabId"/>.
        /// </summary>
        public IEnumerable<string> GetChildItems(string tabId)
        {
            return _order.Select(id => _viewModels[id]).Where(v => ParentIdOf(v.Spec) == tabId).Select(v => v.Json).ToList();
        }

        public void TabOrderChanged(string[] newTabs)
        {
            var order = newTabs.Where(id => !string.IsNullOrEmpty(id) && _tabOrder.Contains(id)).ToList();
            _tabOrder.RemoveAll(order.Contains);
            _tabOrder.InsertRange(0, order);
            PageOrderedHandler?.Invoke(this, new PageOrderedEventArgs(_tabOrder.ToArray()));
        }

        /// <summary>
        /// Selects the controls of the given JSON objects.
        /// </summary>
        public void ShowProperty(List<string> jsons)
        {
            _selection.Clear();
            _selection.AddRange(jsons.Select(j => GetApViewModelControl(JsonHelper.Deserialize<ApBaseData>(j)?.ID)).Where(v => v != null));
            RefreshProperty();
        }

        public void HideProperty(string json)
        {
            var viewModel = GetApViewModelControl(JsonHelper.Deserialize<ApBaseData>(json)?.ID);
            if (viewModel != null && _selection.Remove(viewModel)) RefreshProperty();
        }

        public void StartProperty()
        {
            _pendingGroup.Clear();
        }

        public void ShowPropertyGroup(string id)
        {
            var viewModel = GetApViewModelControl(id);
            if (viewModel != null && !_pendingGroup.Contains(viewModel)) _pendingGroup.Add(viewModel);
        }

        public void StopProperty()
        {
            _selection.Clear();
            _selection.AddRange(_pendingGroup);
            _pendingGroup.Clear();
            RefreshProperty();
        }

        public void OnApRefreshProperty(object sender, EventArgs e)
        {
            RefreshProperty();
        }

        /// <summary>
        /// The display name of the tab page <paramref name="tabId"/> on this page, or null.
        /// </summary>
        public string OnApTabpageName(string tabId)
        {
            return GetApViewModelControl(tabId)?.Spec.GetPropertyValue(BaseContentClass.PropertyDisplayName);
        }

        public void RefreshProperty()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A property of the selected controls was changed in the designer: the editor page gets
        /// their new JSON, and a changed tab page is reported to the page list.
        /// </summary>
        public void ValueChanged()
        {
            foreach (var viewModel in _selection)
            {
                string id = viewModel.Spec.ID.ToString();
                if (_tabOrder.Contains(id))
                {
                    PageChangedHandler?.Invoke(this, new PageChangedEventArgs(viewModel.Spec.GetPropertyValue(BaseContentClass.PropertyDisplayName), id));
                }
                EditorScriptHandler?.Update(viewModel.Json, ParentIdOf(viewModel.Spec));
            }
        }

        /// <summary>
        /// Opens the dialog that chooses which settings (caption, tooltips) the selected controls of
        /// one type (<paramref name="targets"/>) take over; controls of another type
        /// (<paramref name="differentTypes"/>) take no part. The choice is written back to the
        /// dialog's info; the content model has no caption/tooltip property to copy yet.
        /// </summary>
        public void ShowAssimilationDialog(List<string> targets, List<string> differentTypes)
        {
            var info = new AssimilationInfo();
            info.ControlJsons.AddRange(targets);
            new AssimilationDialog(new AssimilationSettings(info)).ShowDialog();
        }

        /// <summary>
        /// Adds an image file to the images folder of the media library; returns the new item's ID,
        /// or Guid.Empty when the library has no images folder.
        /// </summary>
        public Guid AddImageIntoMediaLibrary(string fileName)
        {
            var mediaManager = _core.MediaManager;
            var folder = mediaManager.Library.Elements.FirstOrDefault(item => item.ItemType == MediaTopologyType.Node && item.Category == MediaFileType.Image);
            if (folder == null || !File.Exists(fileName)) return Guid.Empty;
            var name = Path.GetFileNameWithoutExtension(fileName);
            return mediaManager.Add(this, string.IsNullOrEmpty(name) ? @"temp" : name, fileName, folder.Id, MediaTopologyType.Image, MediaFileType.Image).Id;
        }

        /// <summary>
        /// The editor page asks for the runtime value named by the key ("controlId\tproperty\t...");
        /// its current value is sent now and after each change until <see cref="UnsubscribeAll"/>.
        /// </summary>
        public void BuildSubscribeRequest(string key)
        {
            if (string.IsNullOrEmpty(key) || !_subscriptions.Add(key)) return;
            var values = key.Split('\t');
            Guid id;
            if (values.Length < 2 || !Guid.TryParse(values[0], out id)) return;
            var property = ControlRuntimeContent.GetInstance(id)?.FindPropertyByIdentifier(values[1]);
            if (property != null) EditorScriptHandler?.UpdateSubscribedValueRequest(key, property.GetTextValue());
        }

        public void UnsubscribeAll()
        {
            _subscriptions.Clear();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            ControlRuntimeContent.PropertyChanged -= OnRuntimePropertyChanged;
            foreach (var viewModel in _viewModels.Values) viewModel.Dispose();
            _viewModels.Clear();
            _order.Clear();
            _runtimes.Clear();
            _tabOrder.Clear();
            _selection.Clear();
            _subscriptions.Clear();
        }

        private void Register(string id, ApViewModel viewModel, ApImpl runtime)
        {
            _viewModels[id] = viewModel;
            if (!_order.Contains(id)) _order.Add(id);
            if (runtime != null) _runtimes[id] = runtime;
            if (viewModel.Spec.Type == ApTab.Type && !_tabOrder.Contains(id)) _tabOrder.Add(id);
        }

        private bool Remove(string id)
        {
            ApViewModel viewModel;
            if (id == null || !_viewModels.TryGetValue(id, out viewModel)) return false;
            _viewModels.Remove(id);
            _order.Remove(id);
            _runtimes.Remove(id);
            _tabOrder.Remove(id);
            _selection.Remove(viewModel);
            viewModel.Dispose();
            return true;
        }

        private static string ParentIdOf(DesignTimeContentObject element)
        {
            return element.GetPropertyValue(ApBasic.PropertyParentId);
        }

        private void OnRuntimePropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            if (_subscriptions.Count == 0 || EditorScriptHandler == null) return;
            string prefix = e.Value.OwnerObject.ID + "\t" + e.Value.Description.Identifier + "\t";
            foreach (var key in _subscriptions.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
            {
                EditorScriptHandler.UpdateSubscribedValueRequest(key, e.Value.GetTextValue());
            }
        }
    }
}
