/*
 * Holds the design-time state of a workflow editor: its blocks, its tabs and template editing
 * tabs, the loaded templates, signal flags, registered child models, one block factory per block
 * type, and the target instances that blocks can bind to. Public methods change the private lists
 * and dictionaries and then raise change events. Most of those events, and most IsDirty marking,
 * are held back while SilentUpdate is set between BeginSilentUpdate and EndSilentUpdate. A new
 * block is built by its registered DesignTimeBlockFactory and then recorded by OnBlocksChanged,
 * which keeps the per-target sibling lists, the used-target sets and the created-template ids up
 * to date. Removing a block undoes those records and also disconnects its ports, and adding or
 * removing target instances switches blocks' IsTargetValid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Utils;
using Torverex.Content;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;
using log4net;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Each collection this class exposes is a read-only wrapper built once over a private list or
    /// dictionary. Callers therefore see live contents, but they can change them only through the
    /// model's methods, which also raise the matching events.
    /// </summary>
    public sealed class DesignTimeWorkflowModel : IDesignTimeWorkflowModel, IEditableModel
    {
        #region Public properties

        /// <summary>
        /// Name for a default first tab. RemoveTab creates a tab with the same literal text when
        /// the last tab is gone.
        /// </summary>
        public static string InitialTabName = "INICIAL";

        /// <summary>
        /// Built lazily by the Blocks getter through AsReadOnly. It wraps the blocks list itself,
        /// so it stays current after adds and removes.
        /// </summary>
        private ReadOnlyCollection<IDesignTimeBlock> blocksReadOnly;
        private ReadOnlyCollection<ISignalFlag> signalFlagsReadOnly;

        #endregion

        #region Private fields
        /// <summary>
        /// Uses BlockTypeEqualityComparer, so two IBlockType objects with the same Identifier find
        /// the same factory. RegisterBlockFactory rejects a second factory for an identifier
        /// already present.
        /// </summary>
        private readonly Dictionary<IBlockType, DesignTimeBlockFactory> blockFactoryCollection = new Dictionary<IBlockType, DesignTimeBlockFactory>(new BlockTypeEqualityComparer());
        /// <summary>
        /// For each block type, the target ids bound by at least one block. Being a HashSet, it
        /// holds an id once per type even when the type allows several blocks per target. An entry
        /// is dropped when its set becomes empty. Unlike blockFactoryCollection, this dictionary
        /// and availableTargetInstances compare IBlockType keys with the default comparer.
        /// </summary>
        private readonly Dictionary<IBlockType, HashSet<string>> usedTargetInstances = new Dictionary<IBlockType, HashSet<string>>();
        private readonly ReadOnlyCollection<IWorkflowTabModel> tabListReadOnly;
        private readonly ReadOnlyCollection<WorkflowTemplateModel> templateEditListReadOnly;
        private readonly ReadOnlyDictionary<Guid, IPersistentWorkflowTemplate> templateListReadOnly;
        private readonly ReadOnlyCollection<Guid> createdTemplatesReadOnly;
        private readonly ReadOnlyDictionary<Guid, IDesignTimeWorkflowModel> workflowModelsReadOnly;
        /// <summary>
        /// For each block type, the target instances announced through AddTargetInstance.
        /// AddTargetInstance keeps instance ids unique within each list, and RemoveTargetInstance
        /// drops the key once its list is empty.
        /// </summary>
        private readonly Dictionary<IBlockType, List<TargetInstance>> availableTargetInstances = new Dictionary<IBlockType, List<TargetInstance>>();
        private readonly ReadOnlyDictionary<IBlockType, DesignTimeBlockFactory> blockDictionaryReadOnly;
        private readonly ReadOnlyDictionary<IBlockType, List<TargetInstance>> availableTargetInstancesReadOnly;
        private readonly List<IDesignTimeBlock> blocks = new List<IDesignTimeBlock>();
        private readonly List<ISignalFlag> signalFlags = new List<ISignalFlag>();
        /// <summary>
        /// Maps a target id to the blocks created with that id, in the order they were added.
        /// RemoveDesignTimeBlock(s) takes blocks out of a list but leaves the key even when its
        /// list becomes empty.
        /// </summary>
        private readonly Dictionary<string, List<IDesignTimeBlock>> siblingsForTarget = new Dictionary<string, List<IDesignTimeBlock>>();
        private readonly ReadOnlyDictionary<string, List<IDesignTimeBlock>> siblingsForTargetReadOnly;
        private readonly ReadOnlyDictionary<IBlockType, HashSet<string>> usedTargetInstancesReadOnly;
        private readonly List<IWorkflowTabModel> tabList = new List<IWorkflowTabModel>();
        private readonly List<WorkflowTemplateModel> templateEditList = new List<WorkflowTemplateModel>();
        /// <summary>
        /// General logger for warnings and errors. The notify logger below reports the blocks that
        /// EndSilentUpdate drops because they failed to load.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(Constants.DataWarehouseRepositoryLogger, Constants.TorverexLoggingRepositoryName);
        private readonly ILog notify = LogManager.GetLogger(Constants.NotifyLogger, Constants.TorverexLoggingRepositoryName);
        /// <summary>
        /// Ids of template blocks created in this model, filled by OnBlocksChanged and pruned by
        /// OnBlockCloseSignalFlags. IsBlockOnTemplate and AreBlocksOnSameTemplate compare a block's
        /// ShowTab against these ids.
        /// </summary>
        private readonly List<Guid> createdTemplates = new List<Guid>();
        /// <summary>
        /// Persistent templates loaded into the model, keyed by template id. AddTemplate,
        /// RemoveTemplate and AddOrReplaceTemplate change it. Clear and Reset leave it untouched.
        /// </summary>
        private readonly Dictionary<Guid, IPersistentWorkflowTemplate> templateList = new Dictionary<Guid, IPersistentWorkflowTemplate>();
        /// <summary>
        /// Child models registered by id. Clear empties this dictionary and then clears each child
        /// in turn.
        /// </summary>
        private readonly Dictionary<Guid, IDesignTimeWorkflowModel> workflowModels = new Dictionary<Guid, IDesignTimeWorkflowModel>();

        private bool isDirty;
        /// <summary>
        /// Microsecond clock value of the most recent time IsDirty was set to true.
        /// </summary>
        private long lastChange;

        /// <summary>
        /// Set by EndSilentUpdate to say whether any block was dropped during the last load.
        /// </summary>
        private bool modifiedDuringLoad;
        private WorkflowScheduler scheduler;
        /// <summary>
        /// True between BeginSilentUpdate and EndSilentUpdate. While it is set, most list events
        /// are suppressed and tab, flag and block-removal methods do not mark the model dirty.
        /// </summary>
        private bool silentUpdate;
        private IWorkflowTabModel currentTab;

        #endregion

        #region Public constructor

        /// <summary>
        /// Creates every read-only wrapper once, over the collections made by the field
        /// initializers. Replacing any of those collections later would leave its wrapper pointing
        /// at the old one.
        /// </summary>
        public DesignTimeWorkflowModel()
        {
            blockDictionaryReadOnly = new ReadOnlyDictionary<IBlockType, DesignTimeBlockFactory>(blockFactoryCollection);
            tabListReadOnly = new ReadOnlyCollection<IWorkflowTabModel>(tabList);
            templateEditListReadOnly = new ReadOnlyCollection<WorkflowTemplateModel>(templateEditList);
            templateListReadOnly = new ReadOnlyDictionary<Guid, IPersistentWorkflowTemplate>(templateList);
            createdTemplatesReadOnly = new ReadOnlyCollection<Guid>(createdTemplates);
            workflowModelsReadOnly = new ReadOnlyDictionary<Guid, IDesignTimeWorkflowModel>(workflowModels);
            usedTargetInstancesReadOnly = new ReadOnlyDictionary<IBlockType, HashSet<string>>(usedTargetInstances);
            availableTargetInstancesReadOnly = new ReadOnlyDictionary<IBlockType, List<TargetInstance>>(availableTargetInstances);
            siblingsForTargetReadOnly = new ReadOnlyDictionary<string, List<IDesignTimeBlock>>(siblingsForTarget);
        }

        #endregion

        #region Private constructor

        /// <summary>
        /// Builds a child model for CreateModel and CreateAndRegisterModel. Field initializers
        /// still run, so every other collection starts empty and no scheduler is set. The factory
        /// dictionary is a separate copy: factories registered on the parent afterwards do not
        /// reach the child, and Reset on the parent does not empty it.
        /// </summary>
        private DesignTimeWorkflowModel(DesignTimeWorkflowModel parent)
        {
            // This copy keeps the parent's BlockTypeEqualityComparer, so keys here are matched by
            // Identifier.
            blockFactoryCollection = new Dictionary<IBlockType, DesignTimeBlockFactory>(parent.blockFactoryCollection, parent.blockFactoryCollection.Comparer);
            blockDictionaryReadOnly = new ReadOnlyDictionary<IBlockType, DesignTimeBlockFactory>(blockFactoryCollection);
            tabListReadOnly = new ReadOnlyCollection<IWorkflowTabModel>(tabList);
            templateEditListReadOnly = new ReadOnlyCollection<WorkflowTemplateModel>(templateEditList);
            templateListReadOnly = new ReadOnlyDictionary<Guid, IPersistentWorkflowTemplate>(templateList);
            createdTemplatesReadOnly = new ReadOnlyCollection<Guid>(createdTemplates);
            workflowModelsReadOnly = new ReadOnlyDictionary<Guid, IDesignTimeWorkflowModel>(workflowModels);
            usedTargetInstancesReadOnly = new ReadOnlyDictionary<IBlockType, HashSet<string>>(usedTargetInstances);
            availableTargetInstancesReadOnly = new ReadOnlyDictionary<IBlockType, List<TargetInstance>>(availableTargetInstances);
            siblingsForTargetReadOnly = new ReadOnlyDictionary<string, List<IDesignTimeBlock>>(siblingsForTarget);
        }

        #endregion

        #region Public properties

        public bool NewShowIsLoading { get; set; }

        public ILog Log
        {
            get { return log; }
        }

        public ILog Notify
        {
            get { return notify; }
        }

        /// <summary>
        /// The setter raises CurrentTabChanged even when the value has not changed. The event
        /// sender is the new tab, not the model, and no event is raised during a silent update.
        /// </summary>
        public IWorkflowTabModel CurrentTab
        {
            get { return currentTab; }
            set
            {
                currentTab = value;
                if (!SilentUpdate)
                    CurrentTabChanged?.Invoke(CurrentTab, new ValueEventArgs<IWorkflowTabModel>(value));
            }
        }

        public ReadOnlyCollection<IWorkflowTabModel> TabList
        {
            get { return tabListReadOnly; }
        }

        public ReadOnlyCollection<WorkflowTemplateModel> TemplateEditList
        {
            get { return templateEditListReadOnly; }
        }

        public ReadOnlyDictionary<Guid, IPersistentWorkflowTemplate> TemplateList
        {
            get { return templateListReadOnly; }
        }

        public ReadOnlyCollection<Guid> CreatedTemplates
        {
            get { return createdTemplatesReadOnly; }
        }

        public ReadOnlyDictionary<Guid, IDesignTimeWorkflowModel> WorkflowModels
        {
            get { return workflowModelsReadOnly; }
        }

        /// <summary>
        /// Most methods index through this wrapper while they change block flags. It reads the same
        /// list as the private blocks field.
        /// </summary>
        public ReadOnlyCollection<IDesignTimeBlock> Blocks
        {
            get { return blocksReadOnly ?? (blocksReadOnly = blocks.AsReadOnly()); }
        }

        public ReadOnlyCollection<ISignalFlag> SignalFlags
        {
            get { return signalFlagsReadOnly ?? (signalFlagsReadOnly = signalFlags.AsReadOnly()); }
        }

        /// <summary>
        /// Live key and value views of the factory dictionary. Registering a factory while a caller
        /// is enumerating them throws the usual collection-modified exception.
        /// </summary>
        public IEnumerable<IBlockType> BlockTypes
        {
            get { return blockFactoryCollection.Keys; }
        }

        public IEnumerable<DesignTimeBlockFactory> BlockFactories
        {
            get { return blockFactoryCollection.Values; }
        }

        public ReadOnlyDictionary<IBlockType, DesignTimeBlockFactory> BlockDictionary
        {
            get { return blockDictionaryReadOnly; }
        }

        public ReadOnlyDictionary<string, List<IDesignTimeBlock>> SiblingsForTarget
        {
            get { return siblingsForTargetReadOnly; }
        }

        public ReadOnlyDictionary<IBlockType, HashSet<string>> UsedTargetInstances
        {
            get { return usedTargetInstancesReadOnly; }
        }

        public ReadOnlyDictionary<IBlockType, List<TargetInstance>> AvailableTargetInstances
        {
            get { return availableTargetInstancesReadOnly; }
        }

        /// <summary>
        /// Setting true stamps LastChange first, so the shared timestamp moves before listeners
        /// run. IsDirtyChanged fires on every assignment, whether or not the value changed and even
        /// during a silent update. Callers that want quiet loading check SilentUpdate themselves
        /// before setting it.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                if (value)
                    LastChange = HighResolutionCounter.ClockMicroseconds;
                isDirty = value;
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Also raises the shared EditableModelCommon.LastChange to the larger of its current value
        /// and this one, so the shared value never goes backwards. Example: shared 500 and value
        /// 300 leave shared at 500 and this model at 300. A value of 800 moves both to 800.
        /// </summary>
        public long LastChange
        {
            get { return lastChange; }
            set
            {
                lastChange = value;
                EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
            }
        }

        public bool ModifiedDuringLoad
        {
            get { return modifiedDuringLoad; }
            set { modifiedDuringLoad = value; }
        }

        /// <summary>
        /// Reads false when no scheduler is attached.
        /// </summary>
        public bool SchedulerIsActive
        {
            get
            {
                var isActive = false;
                if (Scheduler != null)
                    isActive = Scheduler.IsActive;
                return isActive;
            }
        }

        public bool SilentUpdate
        {
            get { return silentUpdate; }
            private set { silentUpdate = value; }
        }

        /// <summary>
        /// Same flag as SilentUpdate, exposed under the IEditableModel-facing name.
        /// </summary>
        public bool IsModelLoading
        {
            get { return SilentUpdate; }
        }

        #endregion

        /// <summary>
        /// The setter moves the IsActiveChanged subscription from the old scheduler to the new one.
        /// Only the current scheduler is relayed through SchedulerIsActiveChanged, and assigning
        /// null just unsubscribes.
        /// </summary>
        internal WorkflowScheduler Scheduler
        {
            get
            {
                return scheduler;
            }
            set
            {
                if (scheduler != null)
                    scheduler.IsActiveChanged -= OnSchedulerIsActiveChanged;
                scheduler = value;
                if (scheduler != null)
                    scheduler.IsActiveChanged += OnSchedulerIsActiveChanged;
            }
        }

        #region Events

        /// <summary>
        /// Some events ignore SilentUpdate and fire during loading too: ModelsListChanged,
        /// TemplateListChanged, UsedTargetInstancesChanged, SiblingsForTargetChanged,
        /// IsDirtyChanged, PreModelCleared, and TemplateEditListChanged when it comes from closing
        /// templates. The others are raised only when SilentUpdate is false.
        /// </summary>
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler TabListChanged;
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler TemplateEditListChanged;
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler TemplateListChanged;
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler ModelsListChanged;
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler SignalFlagListChanged;
        public event EventHandler<TargetInstanceCollectionChangedEventArgs> TargetInstancesChanged;
        public event EventHandler<TargetInstanceCollectionChangedEventArgs> UsedTargetInstancesChanged;
        public event EventHandler<ValueEventArgs<IWorkflowTabModel>> CurrentTabChanged;
        public event EventHandler<ListChangedEventArgs<IDesignTimeBlock>> BlocksChanged;
        public event EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> SiblingsForTargetChanged;
        public event EventHandler PreModelCleared;
        public event EventHandler ModelCleared;
        public event EventHandler SilentUpdateEnded;
        public event EventHandler IsDirtyChanged;
        public event EventHandler SchedulerIsActiveChanged;

        #endregion

        #region Model Operations

        /// <summary>
        /// Both scheduling calls do nothing when no scheduler is attached.
        /// </summary>
        public void PauseScheduling()
        {
            Scheduler?.Pause();
        }

        public void ResumeScheduling()
        {
            Scheduler?.Resume();
        }

        /// <summary>
        /// The CurrentTabChanged and TemplateEditListChanged subscribers are dropped before Clear
        /// runs, so Clear's template-tab removal reaches no one. isDirty is reset through the
        /// field, so IsDirtyChanged is not raised. The factories are removed last, so
        /// CreateDesignTimeBlock returns null until they are registered again. Loaded templates,
        /// created-template ids and available target instances are kept.
        /// </summary>
        public void Reset()
        {
            CurrentTabChanged = null;
            TemplateEditListChanged = null;
            Clear();
            isDirty = false;
            blockFactoryCollection.Clear();
        }

        public void Clear()
        {
            // Raised before anything is removed, so listeners still see the full model.
            PreModelCleared?.Invoke(this, EventArgs.Empty);
            // A snapshot is taken before clearing so that the BlocksChanged removal and
            // NotifyDestroy still receive every block. These blocks do not go through
            // RemoveDesignTimeBlock, so their connections are not disconnected and their signal
            // flags are not deleted one by one. Every block must be a DesignTimeBlock, or the cast
            // below throws.
            var removedBlocks = new List<IDesignTimeBlock>(blocks);
            blocks.Clear();
            usedTargetInstances.Clear();
            siblingsForTarget.Clear();
            signalFlags.Clear();
            // One Reset event covers all flags. Delete is not called on the flags here, unlike in
            // RemoveSignalFlag.
            if (!SilentUpdate) SignalFlagListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            OnBlocksChanged(removedBlocks, null, ListAction.Remove);
            // NotifyDestroy runs even during a silent update, although the BlocksChanged event
            // above is suppressed then.
            foreach (var block in removedBlocks)
            {
                ((DesignTimeBlock) block).NotifyDestroy();
            }

            // Children are detached from the dictionary before being cleared, and
            // ModelsListChanged is not raised for them.
            var removedModels = new List<IDesignTimeWorkflowModel>(workflowModels.Values);
            workflowModels.Clear();
            foreach (var model in removedModels)
            {
                model.Clear();
            }
            // A Reset with no block type tells listeners that every used-target set is gone. It is
            // raised even during a silent update.
            OnUsedTargetInstancesChanged(new TargetInstanceCollectionChangedEventArgs(null, System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            var removedTabs = new List<IWorkflowTabModel>(tabList);
            var removedTemplates = new List<WorkflowTemplateModel>(templateEditList);
            tabList.Clear();
            templateEditList.Clear();
            // Cleared through the field, so CurrentTabChanged does not fire. TabList and
            // TemplateEditList are both empty after this, so callers must create a tab again.
            currentTab = null;
            if (!SilentUpdate)
            {
                TabListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, removedTabs));
                TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, removedTemplates));
                ModelCleared?.Invoke(this, EventArgs.Empty);
            }
        }
        
        #endregion
        #region Public methods

        #region Models

        /// <summary>
        /// The child is not registered, so Clear on this model does not reach it and
        /// FindRegisteredModel cannot find it.
        /// </summary>
        public IDesignTimeWorkflowModel CreateModel()
        {
            return new DesignTimeWorkflowModel(this);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for an id already registered, before any event.
        /// In that case the new child is built but discarded. ModelsListChanged is raised even
        /// during a silent update.
        /// </summary>
        public IDesignTimeWorkflowModel CreateAndRegisterModel(Guid id)
        {
            IDesignTimeWorkflowModel workflowModel = new DesignTimeWorkflowModel(this);
            workflowModels.Add(id, workflowModel);
            ModelsListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IDesignTimeWorkflowModel> { workflowModel }));
            return workflowModel;
        }

        /// <summary>
        /// Same rules as CreateAndRegisterModel for an existing model: a duplicate id throws, and
        /// the event ignores SilentUpdate.
        /// </summary>
        public void RegisterModel(Guid id, IDesignTimeWorkflowModel model)
        {
            workflowModels.Add(id, model);
            ModelsListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IDesignTimeWorkflowModel> { model}));
        }

        /// <summary>
        /// Returns false and raises nothing when the id is unknown. Otherwise it removes the model
        /// and reports it as removed.
        /// </summary>
        public bool UnregisterModel(Guid id)
        {
            var result = false;
            IDesignTimeWorkflowModel model;
            if (workflowModels.TryGetValue(id, out model))
            {
                result = workflowModels.Remove(id);
                ModelsListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<IDesignTimeWorkflowModel> { model}));
            }
            return result;
        }

        /// <summary>
        /// Returns null when no model is registered under the id.
        /// </summary>
        public IDesignTimeWorkflowModel FindRegisteredModel(Guid id)
        {
            IDesignTimeWorkflowModel result;
            workflowModels.TryGetValue(id, out result);
            return result;
        }

        #endregion

        #region Tabs

        /// <summary>
        /// Create a new workflow tab.
        /// </summary>
        /// <returns></returns>
        public IWorkflowTabModel CreateTab(string tabName)
        {
            // Appends the tab at the end without checking that its name is unique, so
            // GetTab(string) returns the first tab with that name. The new tab does not become
            // CurrentTab.
            IWorkflowTabModel model = new WorkflowTabModel(tabName);
            tabList.Add(model);
            if (!SilentUpdate)
            {
                IsDirty = true;
                TabListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IWorkflowTabModel> { model }));
            }
            return model;
        }

        /// <summary>
        /// Remove a workflow tab by id.
        /// </summary>
        /// <param name="tabId">TabIdentifier of the tab to remove.</param>
        public void RemoveTab(Guid tabId)
        {
            // Uses the first tab whose TabIdentifier matches, or -1 when none does.
            var removeIndex = -1;
            for (var i = 0; i < tabList.Count; ++i)
            {
                if (tabList[i].TabIdentifier == tabId)
                {
                    removeIndex = i;
                    break;
                }
            }

            if (removeIndex >= 0)
            {
                var removeTab = tabList[removeIndex];
                // Matching blocks are gathered first because RemoveDesignTimeBlock changes the
                // blocks list. Removing them inside this loop would skip entries.
                var blocksToDelete = new List<IDesignTimeBlock>();
                for (int i = 0; i < blocks.Count; i++)
                {
                    if (blocks[i].ShowTab == removeTab.TabIdentifier)
                    {
                        blocksToDelete.Add(blocks[i]);
                    }
                }

                for (int i = 0; i < blocksToDelete.Count; i++)
                {
                    RemoveDesignTimeBlock(blocksToDelete[i]);
                }

                // The tab leaves the list only after its blocks are gone. If it was current, the
                // first remaining tab becomes current, or null, and CurrentTabChanged is raised
                // unless silent.
                tabList.RemoveAt(removeIndex);
                if (removeTab == CurrentTab)
                    CurrentTab = tabList.Count > 0 ? tabList[0] : null;
                if (!SilentUpdate)
                {
                    IsDirty = true;
                    TabListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<IWorkflowTabModel> { removeTab }));
                }
            }
            // Keeps at least one tab in the model. This runs even when the id was not found, so
            // RemoveTab on a model with no tabs adds a tab with the default name, marked dirty and
            // announced unless silent.
            if (tabList.Count == 0)
                CreateTab("INICIAL");
        }

        /// <summary>
        /// A position at or past the end appends. Example: with 2 tabs, position 5 puts the tab at
        /// index 2. The event does not carry the index, and CurrentTab is not changed. A null tab
        /// or a negative position throws before the list changes.
        /// </summary>
        public void InsertTabAt(int position, IWorkflowTabModel tab)
        {
            if (tab == null)
                throw new ArgumentNullException("tab");
            if (position < 0)
                throw new ArgumentOutOfRangeException("position");

            if (position >= tabList.Count)
                tabList.Add(tab);
            else
                tabList.Insert(position, tab);

            if (!SilentUpdate)
            {
                IsDirty = true;
                TabListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IWorkflowTabModel> { tab }));
            }
        }

        /// <summary>
        /// Gets a workflow tab by name, how the renderer knows the tab object to use.
        /// </summary>
        /// <param name="name">Name of the tab to retrieve</param>
        /// <returns>The tab object with the given name or null if not found.</returns>
        public IWorkflowTabModel GetTab(string name)
        {
            // Compares names with string equality and returns the first match. It does not search
            // template editing tabs, unlike GetTab(Guid).
            IWorkflowTabModel result = null;
            for (var i = 0; i < tabList.Count; ++i)
            {
                if (tabList[i].TabName == name)
                {
                    result = tabList[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Searches ordinary tabs first and then template editing tabs. A template tab is therefore
        /// found only when no ordinary tab has the same identifier.
        /// </summary>
        public IWorkflowTabModel GetTab(Guid id)
        {
            IWorkflowTabModel result = null;
            for (var i = 0; i < tabList.Count; ++i)
            {
                if (tabList[i].TabIdentifier == id)
                {
                    result = tabList[i];
                    break;
                }
            }
            if (result == null)
            {
                for (var i = 0; i < templateEditList.Count; ++i)
                {
                    if (templateEditList[i].TabIdentifier == id)
                    {
                        result = templateEditList[i];
                        break;
                    }
                }
            }
            return result;
        }

        #endregion

        #region Templates

        /// <summary>
        /// The template model receives this model and exposes a TemplateBlock. That block is
        /// recorded through OnBlocksChanged with no target id, so it has no sibling entry but its
        /// id goes into createdTemplates. OnBlocksChanged sets IsDirty even during a silent update.
        /// The new tab becomes current before TemplateEditListChanged is raised.
        /// </summary>
        public WorkflowTemplateModel CreateTemplate(String templateName, Guid id)
        {
            var model = new WorkflowTemplateModel(this, templateName,  id);
            templateEditList.Add(model);
            OnBlocksChanged(TemplateBlock.Type, null, model.TemplateBlock);
            CurrentTab = model;

            if (!SilentUpdate)
            {
                IsDirty = true;
                TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<WorkflowTemplateModel> {model}));
            }
            return model;
        }

        /// <summary>
        /// Finds the editing tab whose TemplateBlock.Id equals templateId. Blocks shown on that tab
        /// are removed from the end of the list backwards, because each removal shifts the indices
        /// after it. The tab's entry leaves templateEditList before the template block itself is
        /// removed. OnBlockCloseSignalFlags, reached through RemoveDesignTimeBlock, also looks in
        /// templateEditList for an entry with that block id. CurrentTab is not changed here.
        /// </summary>
        public void CloseTemplate(Guid templateId)
        {
            for (var i = 0; i < templateEditList.Count; ++i)
            {
                var templateBlock = templateEditList[i].TemplateBlock;
                if (templateBlock.Id == templateId)
                {
                    for (var j = blocks.Count - 1; j >= 0; --j)
                    {
                        if (blocks[j].ShowTab == templateBlock.Id)
                            RemoveDesignTimeBlock(blocks[j]);
                    }
                    var model = templateEditList[i];
                    templateEditList.RemoveAt(i);
                    RemoveDesignTimeBlock(templateBlock);
                    TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<WorkflowTemplateModel> {model}));
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only when the id names a DesignTimeBlockTemplateModel. It closes the first editing
        /// tab bound to that block, while the block and the blocks on its tab stay in the model.
        /// The removal event ignores SilentUpdate.
        /// </summary>
        public void CloseTemplateInstance(Guid templateBlockId)
        {
            IDesignTimeBlock block = FindBlockByBlockId(templateBlockId);
            DesignTimeBlockTemplateModel templateBlock = block as DesignTimeBlockTemplateModel;
            if (templateBlock != null)
            {
                for (var i = 0; i < templateEditList.Count; ++i)
                {
                    if (templateEditList[i].TemplateBlockId == templateBlockId)
                    {
                        WorkflowTemplateModel model = templateEditList[i];
                        templateEditList.RemoveAt(i);
                        TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<WorkflowTemplateModel> { model }));
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Adds a new editing tab and makes it current each time it is called, even if a tab for
        /// the same block is already open. OpenTemplateInstanceForEditing reuses an open tab
        /// instead.
        /// </summary>
        public void OpenTemplateForEditing(Guid templateBlockId)
        {
            IDesignTimeBlock block = FindBlockByBlockId(templateBlockId);
            DesignTimeBlockTemplateModel templateBlock = block as DesignTimeBlockTemplateModel;
            if (templateBlock != null)
            {
                var model = new WorkflowTemplateModel(templateBlock);
                OnTemplateEditListChanged(model);
            }
        }

        /// <summary>
        /// Makes an already open tab current, raising CurrentTabChanged unless silent. Only when no
        /// such tab exists does it build one through OnTemplateEditListChanged.
        /// </summary>
        public void OpenTemplateInstanceForEditing(Guid templateBlockId)
        {
            IDesignTimeBlock block = FindBlockByBlockId(templateBlockId);
            DesignTimeBlockTemplateModel templateBlock = block as DesignTimeBlockTemplateModel;
            if (templateBlock != null)
            {
                // If the template corresponding to this block has not been opened for editing, then
                // we open the related template
                bool hasTemplateBeenOpened = false;
                for (var i = 0; i < templateEditList.Count; ++i)
                {
                    if (templateEditList[i].TemplateBlockId == templateBlockId)
                    {
                        CurrentTab = templateEditList[i];
                        hasTemplateBeenOpened = true;
                        break;
                    }
                }
                if (!hasTemplateBeenOpened)
                {
                    var model = new WorkflowTemplateModel(templateBlock);
                    OnTemplateEditListChanged(model);
                }
            }
        }

        /// <summary>
        /// A duplicate id logs a warning and keeps the template loaded first. TemplateListChanged
        /// is raised even during a silent update.
        /// </summary>
        public void AddTemplate(Guid templateId, IPersistentWorkflowTemplate template)
        {
            if (templateList.ContainsKey(templateId))
            {
                Log.Warn("Não foi possível carregar o template: " + template.Name + ", pois ele já foi carregado");
                return;
            }
            templateList.Add(templateId, template);
            TemplateListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IPersistentWorkflowTemplate> { template }));
        }

        /// <summary>
        /// Does nothing when the id is not loaded.
        /// </summary>
        public void RemoveTemplate(Guid templateId)
        {
            IPersistentWorkflowTemplate template;
            if (templateList.TryGetValue(templateId, out template))
            {
                templateList.Remove(templateId);
                TemplateListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<IPersistentWorkflowTemplate> { template }));
            }
        }

        /// <summary>
        /// On replace, the event carries the new template as both the new and the old item, so
        /// listeners do not receive the instance that was replaced.
        /// </summary>
        public void AddOrReplaceTemplate(Guid templateId, IPersistentWorkflowTemplate template)
        {
            var containsKey = templateList.ContainsKey(templateId);
            templateList[templateId] = template;
            if (containsKey)
                TemplateListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, new List<IPersistentWorkflowTemplate> { template }, new List<IPersistentWorkflowTemplate> { template}));
            else
                TemplateListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<IPersistentWorkflowTemplate> { template }));
        }

        /// <summary>
        /// True only when both blocks are non-null, the first block's ShowTab is a loaded template
        /// id or a created template block id, and both blocks share that ShowTab. Example: two
        /// blocks on tab G give true when G is in TemplateList or CreatedTemplates, and false when
        /// G is an ordinary tab.
        /// </summary>
        public bool AreBlocksOnSameTemplate(IDesignTimeBlock firstBlock, IDesignTimeBlock secondBlock)
        {
            bool isOnTemplate = false;
            if (firstBlock != null)
            {
                if (TemplateList.ContainsKey(firstBlock.ShowTab) || CreatedTemplates.Contains(firstBlock.ShowTab))
                {
                    if (secondBlock != null)
                    {
                        isOnTemplate = (firstBlock.ShowTab == secondBlock.ShowTab);
                    }
                }
            }

            return isOnTemplate;
        }

        /// <summary>
        /// Checks only createdTemplates, not TemplateList, so blocks on a loaded but uncreated
        /// template tab give false. A null block throws.
        /// </summary>
        public bool IsBlockOnTemplate(IDesignTimeBlock block)
        {
            return CreatedTemplates.Contains(block.ShowTab);
        }


        #endregion

        #region SignalFlag

        /// <summary>
        /// Appends the flag without checking that its name is unique. Marks the model dirty and
        /// announces the flag unless silent.
        /// </summary>
        public ISignalFlag CreateSignalFlag(string name)
        {
            ISignalFlag signalFlag = new SignalFlag(this, name);
            signalFlags.Add(signalFlag);
            if (!SilentUpdate)
            {
                IsDirty = true;
                SignalFlagListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<ISignalFlag> { signalFlag }));
            }
            return signalFlag;
        }

        /// <summary>
        /// Removes the first flag with the id, then calls Delete on it. Delete runs even during a
        /// silent update, while the dirty mark and the event do not. Returns false when no flag has
        /// the id.
        /// </summary>
        public bool RemoveSignalFlag(Guid id)
        {
            var result = false;
            for (var i = 0; i < this.signalFlags.Count; ++i)
            {
                var signalFlag = this.signalFlags[i];
                if (signalFlag.Id == id)
                {
                    this.signalFlags.RemoveAt(i);
                    signalFlag.Delete();
                    result = true;
                    if (!SilentUpdate)
                    {
                        IsDirty = true;
                        SignalFlagListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<ISignalFlag> { signalFlag }));
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search by id that returns null when the id is not found.
        /// </summary>
        public ISignalFlag GetSignalFlag(Guid id)
        {
            ISignalFlag result = null;
            for(var i = 0; i < this.signalFlags.Count; ++i)
            {
                if(this.signalFlags[i].Id == id)
                {
                    result = this.signalFlags[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces a flag with the same id in place, keeping its position, or appends it. It never
        /// marks the model dirty or raises SignalFlagListChanged, even outside a silent update.
        /// </summary>
        public void AddSignalFlag(ISignalFlag flag)
        {
            var found = false;
            for (var i = 0; i < signalFlags.Count; ++i)
            {
                if (signalFlags[i].Id == flag.Id)
                {
                    signalFlags[i] = flag;
                    found = true;
                    break;
                }
            }

            if (!found)
                signalFlags.Add(flag);
        }

        #endregion

        #region Block Factory and Target Instances

        /// <summary>
        /// A duplicate is found by Identifier through BlockTypeEqualityComparer, and the identifier
        /// is passed as the exception's parameter name. Only this model's dictionary changes; child
        /// models created earlier keep their own copy.
        /// </summary>
        public void RegisterBlockFactory(DesignTimeBlockFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            if (blockFactoryCollection.ContainsKey(factory.ManufacturedType))
                throw new ArgumentException("Uma factory relativa a este tipo já está registrada.", factory.ManufacturedType.Identifier);

            blockFactoryCollection.Add(factory.ManufacturedType, factory);
        }

        /// <summary>
        /// The first instance of a type creates that type's list. An instance whose Id is already
        /// listed is not added again, but TargetInstancesChanged still reports it as added unless
        /// silent. The loop then rebinds at most one block whose target is invalid.
        /// </summary>
        public void AddTargetInstance(IBlockType blockType, TargetInstance targetInstance)
        {
            List<TargetInstance> targetInstances;
            if (!availableTargetInstances.TryGetValue(blockType, out targetInstances))
            {
                targetInstances = new List<TargetInstance> { targetInstance };
                availableTargetInstances.Add(blockType, targetInstances);
            }
            else if (!targetInstances.Exists(item => item.Id.Equals(targetInstance.Id)))
                targetInstances.Add(targetInstance);

            if (!SilentUpdate)
                TargetInstancesChanged?.Invoke(this, new TargetInstanceCollectionChangedEventArgs(blockType, System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<TargetInstance> { targetInstance }));

            // if the target is invalid, use this instance as the new one
            for (var i = 0; i < Blocks.Count; ++i)
            {
                var block = Blocks[i];
                // A block whose TargetId equals the new Id is matched on the id alone, without
                // comparing block types. Otherwise the types must match and the instance's
                // HardwareIdentifier must be non-empty and equal to the block's HardwareId.
                // Example: an invalid block with TargetId "A" and HardwareId "hw1", and a new
                // instance "B" with "hw1", gets TargetId "B".
                if (!block.IsTargetValid)
                {
                    if (targetInstance.Id.Equals(block.TargetId))
                    {
                        // Existing ids take precedence. If the block's current targetId is equal to 
                        // the new target's Id then just make make sure that it is valid.
                        block.IsTargetValid = true;
                        OnTargetInstanceUsed(blockType, block.TargetId);
                        break;
                    }
                    if (targetInstance.BlockType == block.Type &&
                        !string.IsNullOrEmpty(targetInstance.HardwareIdentifier) &&
                        targetInstance.HardwareIdentifier == block.HardwareId)
                    {
                        block.TargetId = targetInstance.Id;
                        block.IsTargetValid = true;
                        OnTargetInstanceUsed(blockType, block.TargetId);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the removed instance, or null when the type or id is not listed. Before the
        /// instance leaves the list its display-name delegates are removed, and the type's list is
        /// dropped once it is empty. The id then leaves the used set without raising
        /// UsedTargetInstancesChanged. Only the first block with this type and target id is marked
        /// invalid.
        /// </summary>
        public TargetInstance RemoveTargetInstance(IBlockType blockType, string targetId)
        {
            TargetInstance result = null;

            List<TargetInstance> targetInstances;
            if (availableTargetInstances.TryGetValue(blockType, out targetInstances))
            {
                var index = -1;
                for (var i = 0; i < targetInstances.Count; ++i)
                {
                    if (targetInstances[i].Id.Equals(targetId))
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                {
                    result = targetInstances[index];
                    // Because these host objects belong to the target controller object
                    // we need to remove any delegates here in case it is never unloaded
                    // until the next show loads.
                    result.DeleteAllDisplayNameChangedDelegates();

                    targetInstances.RemoveAt(index);
                    if (!SilentUpdate)
                        TargetInstancesChanged?.Invoke(this, new TargetInstanceCollectionChangedEventArgs(blockType, System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<TargetInstance> { result }));
                }
                if (targetInstances.Count == 0)
                    availableTargetInstances.Remove(blockType);
            }


            HashSet<string> usedInstances;
            if (usedTargetInstances.TryGetValue(blockType, out usedInstances))
            {
                usedInstances.Remove(targetId);
                if (usedInstances.Count == 0)
                    usedTargetInstances.Remove(blockType);
            }

            // Make sure that blocks using this code now have valid == false.
            for (var i = 0; i < Blocks.Count; ++i)
            {
                var block = Blocks[i];
                if (block.Type.Equals(blockType) && targetId.Equals(block.TargetId))
                {
                    block.IsTargetValid = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// For each listed instance, the first block whose TargetId equals the instance id is
        /// marked invalid, whatever that block's type, and the instance's delegates are removed.
        /// Both dictionary entries for the type are then dropped, and the event carries the list
        /// that was just taken out. No UsedTargetInstancesChanged is raised.
        /// </summary>
        public void ClearAllTargetInstances(IBlockType blockType)
        {
            List<TargetInstance> targetInstances;
            if (availableTargetInstances.TryGetValue(blockType, out targetInstances))
            {
                for (var index = 0; index < targetInstances.Count; ++index)
                {
                    // make sure that blocks using this code now have valid == false
                    for (int i = 0; i < Blocks.Count; ++i)
                    {
                        if (targetInstances[index].Id.Equals(Blocks[i].TargetId))
                        {
                            Blocks[i].IsTargetValid = false;
                            break;
                        }
                    }

                    // Because these host objects belong to the target controller object
                    // we need to remove any delegates here in case it is never unloaded
                    // until the next show loads.
                    targetInstances[index].DeleteAllDisplayNameChangedDelegates();
                }
                availableTargetInstances.Remove(blockType);
                usedTargetInstances.Remove(blockType);
                if (!SilentUpdate)
                    TargetInstancesChanged?.Invoke(this, new TargetInstanceCollectionChangedEventArgs(blockType, System.Collections.Specialized.NotifyCollectionChangedAction.Remove, targetInstances));
            }
        }

        /// <summary>
        /// These public wrappers update the used set without checking that the target instance
        /// exists.
        /// </summary>
        public void UseTargetInstance(IBlockType blockType, string targetId)
        {
            OnTargetInstanceUsed(blockType, targetId);
        }

        public void UnuseTargetInstance(IBlockType blockType, string targetId)
        {
            OnTargetInstanceUnused(blockType, targetId);
        }

        /// <summary>
        /// - If there are target instances of the given target type, and one of them matches targetId, and it is 
        ///   either not in use by a block, or is but the block type allows multiple instances per target, then
        ///   true is returned.
        /// 
        /// - If no target instances exist of the given type, and the block type allows nonexisting targets, then
        ///   True is returned because the user wants to be able to preconfigure blocks and the targets will be resolved
        ///   or created later.
        /// </summary>
        /// <param name="blockType">The block type to create</param>
        /// <param name="targetId">The target id of the instance this block will try to bind to (may be empty)</param>
        /// <param name="allowNonexistingTargets">True if the consumer wishes to be able to create a block/target id that does not exist already</param>
        /// <returns>True or false</returns>
        public bool CanCreateBlockForTarget(IBlockType blockType, string targetId, bool allowNonexistingTargets)
        {
            // A null or empty target id is always accepted. With instances [A, B], used {A}, and a
            // type that allows one block per target: A gives false, B gives true, and C, or any id
            // when the type has no instances, gives allowNonexistingTargets.
            var result = true;
            if (!string.IsNullOrEmpty(targetId))
            {
                result = false;
                List<TargetInstance> allTargetInstances;
                if (AvailableTargetInstances.TryGetValue(blockType, out allTargetInstances))
                {
                    if (allTargetInstances.Exists(entry => entry.Id == targetId))
                    {
                        HashSet<string> usedInstances;
                        if(!usedTargetInstances.TryGetValue(blockType, out usedInstances))
                        {
                            result = true;
                        }
                        else if (blockType.AllowsMultipleInstancesPerTarget)
                        {
                            result = true;
                        }
                        else if (!usedInstances.Contains(targetId))
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = allowNonexistingTargets;
                    }
                }
                else
                {
                    return allowNonexistingTargets;
                }
            }
            return result;
        }

        #endregion

        #region Block Instances



        /// <summary>
        /// Use a factory to obtain the proper type of block to return based on block type.
        /// </summary>
        /// <param name="blockType">the block type to create</param>
        /// <param name="posX">Initial x position on the display.</param>
        /// <param name="posY">Initial y position on the display.</param>
        /// <param name="tabView">The tab view in which this block will appear.</param>
        /// <param name="targetId">The key to use in finding and setting target instances (may be null).</param>
        /// <param name="blockId">Assigned block id.</param>
        /// <param name="scheduleMode">Schedule mode</param>
        /// <param name="scheduleInstance">Schedule instnace id.</param>
        /// <returns>A block of the desired type.</returns>
        public IDesignTimeBlock CreateDesignTimeBlock(IBlockType blockType, double posX, double posY, Guid tabView, string targetId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            // A null type is logged and gives null instead of throwing.
            if (blockType == null)
            {
                Log.Error("Block Type invalido.");
                return null;
            }

            DesignTimeBlockFactory factory;
            // The factory is found by Identifier. An unregistered type gives null without a log
            // entry.
            if (!blockFactoryCollection.TryGetValue(blockType, out factory))
            {
                return null;
            }

            IDesignTimeBlock block = null;
            // Passing true for nonexisting targets means the only refusal is a target id that is
            // already used by a type that allows one block per target.
            if (CanCreateBlockForTarget(blockType, targetId, true))
            {
                // An empty blockId is replaced with a fresh Guid, so every block gets a non-empty
                // id.
                block = factory.CreateBlockCore(this, targetId, posX, posY, tabView, blockId != Guid.Empty ? blockId : Guid.NewGuid(), scheduleMode, scheduleInstance);
                // Records the block: sibling list, used-target set, created-template ids for
                // template blocks, the Insert event, and IsDirty.
                OnBlocksChanged(blockType, targetId, block);
            }

            return block;
        }

        /// <summary>
        /// Linear search that returns the first block with the id, or null.
        /// </summary>
        public IDesignTimeBlock FindBlockByBlockId(Guid id)
        {

            for (var i = 0; i < blocks.Count; ++i)
            {
                var result = blocks[i];
                if (result.Id == id)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Returns the first block whose TargetId equals the argument, or null. A null argument
        /// matches the first block that has no target id.
        /// </summary>
        public IDesignTimeBlock FindBlockByBlockTargetId(string targetId)
        {

            for (var i = 0; i < blocks.Count; ++i)
            {
                var result = blocks[i];
                if (result.TargetId == targetId)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Compares block types with ==, not by Identifier as the factory dictionary does. The
        /// result is a snapshot that does not follow later changes.
        /// </summary>
        public ReadOnlyCollection<IDesignTimeBlock> GetBlocksByType(IBlockType type)
        {
            List<IDesignTimeBlock> result = new List<IDesignTimeBlock>();
            for (int i = 0, count = blocks.Count; i < count; ++i)
            {
                IDesignTimeBlock block = blocks[i];
                if (block.Type == type)
                    result.Add(block);
            }

            return new ReadOnlyCollection<IDesignTimeBlock>(result);
        }

        /// <summary>
        /// Acts only on a block this model owns that is still in the list, and returns false
        /// otherwise. The steps are: remove the block from its sibling list, take it out of blocks,
        /// release its target id, disconnect its ports, delete its output signal flags, and close
        /// any template tab or created-template entry. Then NotifyPreDestroy runs, BlocksChanged is
        /// raised, and NotifyDestroy runs last. The method itself does not set IsDirty.
        /// </summary>
        public bool RemoveDesignTimeBlock(IDesignTimeBlock block)
        {
            if (block != null && this == block.Owner)
            {
                var index = blocks.IndexOf(block);
                if (0 <= index)
                {
                    List<IDesignTimeBlock> siblings;
                    if (!String.IsNullOrEmpty(block.TargetId) &&
                        siblingsForTarget.TryGetValue(block.TargetId, out siblings))
                    {
                        siblings.Remove(block);
                        // Raised even during a silent update.
                        SiblingsForTargetChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, block));
                    }
                    blocks.RemoveAt(index);
                    // Releasing the id lets CanCreateBlockForTarget accept it again for types that
                    // allow one block per target.
                    OnTargetInstanceUnused(block.Type, block.TargetId);

                    DeleteAllBlockConnections(block);

                    OnBlocksChanged(block);
                    OnBlockCloseSignalFlags(block);
                    ((DesignTimeBlock) block).NotifyPreDestroy();
                    OnBlocksChanged(new List<IDesignTimeBlock>{block}, null, ListAction.Remove);
                    ((DesignTimeBlock)block).NotifyDestroy();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The parameter hides the blocks field, so the model's own list is reached through
        /// this.blocks. Null, foreign and absent entries are skipped. Each block is detached as in
        /// RemoveDesignTimeBlock, but NotifyPreDestroy for all of them, one BlocksChanged event and
        /// then NotifyDestroy for all of them run after every removal. Returns true when at least
        /// one block was removed.
        /// </summary>
        public bool RemoveDesignTimeBlocks(IList<IDesignTimeBlock> blocks)
        {
            var removedBlocks = new List<IDesignTimeBlock>();
            for (var j = 0; j < blocks.Count; ++j)
            {
                var block = blocks[j];
                if (block != null && this == block.Owner)
                {
                    var index = this.blocks.IndexOf(block);
                    if (0 <= index)
                    {
                        List<IDesignTimeBlock> siblings;
                        if (!String.IsNullOrEmpty(block.TargetId) &&
                            siblingsForTarget.TryGetValue(block.TargetId, out siblings))
                        {
                            siblings.Remove(block);
                            SiblingsForTargetChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, block));
                        }
                        removedBlocks.Add(block);
                        this.blocks.RemoveAt(index);
                        OnTargetInstanceUnused(block.Type, block.TargetId);

                        DeleteAllBlockConnections(block);

                        OnBlocksChanged(block);
                        OnBlockCloseSignalFlags(block);
                    }
                }
            }
            if (removedBlocks.Count > 0)
            {
                for (var i = 0; i < removedBlocks.Count; ++i)
                {
                    ((DesignTimeBlock)removedBlocks[i]).NotifyPreDestroy();
                }

                OnBlocksChanged(removedBlocks, null, ListAction.Remove);

                for (var i = 0; i < removedBlocks.Count; i++)
                {
                    ((DesignTimeBlock)removedBlocks[i]).NotifyDestroy();
                }

                // One dirty mark covers the whole batch, and it is skipped during a silent update.
                if (!SilentUpdate)
                    IsDirty = true;

                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Sets no nesting count: the first EndSilentUpdate ends the silent mode whatever number of
        /// Begin calls came before.
        /// </summary>
        public void BeginSilentUpdate()
        {
            SilentUpdate = true;
        }

        /// <summary>
        /// Indicate the end of silent update mode by calling OnParentModelLoaded in each block
        /// </summary>
        public bool EndSilentUpdate()
        {
            try
            {
                // Failing blocks are collected and removed after the loop, because removing them
                // during it would shift the indices being read.
                var deleteBlocks = new List<IDesignTimeBlock>();
                for (var i = 0; i < Blocks.Count; ++i)
                {
                    try
                    {
                        // Runs while SilentUpdate is still true, so block changes made here raise
                        // no suppressed events.
                        Blocks[i].OnParentModelLoaded();
                    }
                    catch (Exception)
                    {
                        // A block whose load hook throws is queued for removal and reported
                        // through the notify logger, and the remaining blocks keep loading.
                        deleteBlocks.Add(Blocks[i]);
                        Notify.Error(string.Format("Falha ao carregar o Bloco '{0}': {1}. Removendo.", Blocks[i].Identifier, Blocks[i].DisplayName, Blocks[i].Id));
                    }
                }

                for (var i = 0; i < deleteBlocks.Count; ++i)
                {
                    RemoveDesignTimeBlocks(deleteBlocks);
                }

                // Overwritten on each call, so it reflects only the latest load.
                ModifiedDuringLoad = deleteBlocks.Count > 0;
            }
            finally
            {
                // Cleared in finally so the model leaves silent mode even if an exception escapes.
                // SilentUpdateEnded is raised only when the method completes normally.
                SilentUpdate = false;
            }

            SilentUpdateEnded?.Invoke(this, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Connections are walked from the end so the loop still works if Disconnect removes the
        /// entry from Connections. Interchangeable inputs are included only when their current
        /// content is a port; other content types are skipped.
        /// </summary>
        public void DeleteAllBlockConnections(IDesignTimeBlock block)
        {
            for (var i = block.Ports.Count - 1; i >= 0; --i)
            {
                var port = block.Ports[i];
                for (var j = port.Connections.Count - 1; j >= 0; --j)
                {
                    var connection = port.Connections[j];
                    port.Disconnect(connection);
                }
            }

            for (var i = block.InterchangeableInputs.Count - 1; i >= 0; --i)
            {
                var interchangeableInput = block.InterchangeableInputs[i];
                if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
                {
                    var port = (IDesignTimePort)interchangeableInput.CurrentContent;
                    for (var j = port.Connections.Count - 1; j >= 0; --j)
                    {
                        var connection = port.Connections[j];
                        port.Disconnect(connection);
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the tab and makes it current before TemplateEditListChanged is raised, so listeners
        /// already see the new CurrentTab. It does not mark the model dirty.
        /// </summary>
        private void OnTemplateEditListChanged(WorkflowTemplateModel model)
        {
            templateEditList.Add(model);
            CurrentTab = model;
            if (!SilentUpdate)
                TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<WorkflowTemplateModel> {model}));
        }

        /// <summary>
        /// A null block is ignored. The sibling entry is keyed by the targetId argument, while the
        /// used set receives block.TargetId. IsDirty is set even during a silent update, so
        /// IsDirtyChanged fires while a model loads. SiblingsForTargetChanged also ignores
        /// SilentUpdate.
        /// </summary>
        private void OnBlocksChanged(IBlockType type, string targetId, IDesignTimeBlock block)
        {
            if (block != null)
            {
                if (!String.IsNullOrEmpty(targetId))
                {
                    List<IDesignTimeBlock> siblings;
                    if (siblingsForTarget.TryGetValue(targetId, out siblings))
                    {
                        siblings.Add(block);
                    }
                    else
                    {
                        siblingsForTarget.Add(targetId, new List<IDesignTimeBlock> { block});
                    }
                    SiblingsForTargetChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, block));
                }

                blocks.Add(block);
                OnTargetInstanceUsed(type, block.TargetId);

                // Template blocks are found by comparing with TemplateBlock.Type using ==. Their
                // ids feed IsBlockOnTemplate and AreBlocksOnSameTemplate.
                if (type == TemplateBlock.Type)
                {
                    createdTemplates.Add(block.Id);
                }

                OnBlocksChanged(null, new List<IDesignTimeBlock> {block}, ListAction.Insert);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Deletes the signal flags of each output port, including ports held by interchangeable
        /// inputs. port.SignalFlags holds flag ids, so RemoveSignalFlag is given an id. Ids that no
        /// longer name a flag make it return false. Each list is walked backwards.
        /// </summary>
        private void OnBlocksChanged(IDesignTimeBlock block)
        {
            for (var i = 0; i < block.Ports.Count; i++)
            {
                var port = block.Ports[i];
                if (port.Direction == PortDirection.Out)
                {
                    for (var j = port.SignalFlags.Count - 1; j >= 0; j--)
                    {
                        RemoveSignalFlag(port.SignalFlags[j]);
                    }
                }
            }
            for (var i = 0; i < block.InterchangeableInputs.Count; i++)
            {
                var interchangeableInput = block.InterchangeableInputs[i];
                if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
                {
                    var port = (IDesignTimePort)interchangeableInput.CurrentContent;
                    if (port.Direction == PortDirection.Out)
                    {
                        for (var j = port.SignalFlags.Count - 1; j >= 0; j--)
                        {
                            RemoveSignalFlag(port.SignalFlags[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty id is ignored. The first use of a type creates its set and announces the id.
        /// After that, an Add event is raised when the type allows several blocks per target or the
        /// id is new. Example: for a multi-instance type, two uses of "A" raise two events while
        /// the set still holds one "A".
        /// </summary>
        private void OnTargetInstanceUsed(IBlockType type, string targetId)
        {
            if (!String.IsNullOrEmpty(targetId))
            {
                HashSet<string> usedInstances;
                if (!usedTargetInstances.TryGetValue(type, out usedInstances))
                {
                    usedInstances = new HashSet<string> { targetId };
                    usedTargetInstances[type] = usedInstances;
                    OnUsedTargetInstancesChanged(new TargetInstanceCollectionChangedEventArgs(type, System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<Tuple<string, IBlockType>>
                        {
                            new Tuple<string, IBlockType>(targetId, type)
                        }));
                }
                else if (type.AllowsMultipleInstancesPerTarget || !usedInstances.Contains(targetId))
                {
                    // The check above is required to make sure setting the name of a block to the
                    // same value doesn't get multiple copies of the string added to the list.
                    usedInstances.Add(targetId);
                    OnUsedTargetInstancesChanged(new TargetInstanceCollectionChangedEventArgs(type, System.Collections.Specialized.NotifyCollectionChangedAction.Add, new List<Tuple<string, IBlockType>>
                        {
                            new Tuple<string, IBlockType>(targetId, type)
                        }));
                }
            }
        }

        /// <summary>
        /// Removes the id and raises a Remove event whenever the type has a set, even if the id was
        /// not in it. The type's key is dropped when its set becomes empty.
        /// </summary>
        private void OnTargetInstanceUnused(IBlockType type, string targetId)
        {
            HashSet<string> usedInstances;
            if (!String.IsNullOrEmpty(targetId) &&
                usedTargetInstances.TryGetValue(type, out usedInstances))
            {
                usedInstances.Remove(targetId);
                OnUsedTargetInstancesChanged(new TargetInstanceCollectionChangedEventArgs(type, System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<Tuple<string, IBlockType>>
                        {
                            new Tuple<string, IBlockType>(targetId, type)
                        }));
                if (usedInstances.Count == 0)
                    usedTargetInstances.Remove(type);
            }
        }

        /// <summary>
        /// Applies only to template blocks. It closes the first editing tab bound to the block,
        /// raising TemplateEditListChanged even during a silent update, and removes the block id
        /// from createdTemplates.
        /// </summary>
        private void OnBlockCloseSignalFlags(IDesignTimeBlock block)
        {
            if (block.Type == TemplateBlock.Type)
            {
                for (var i = 0; i < templateEditList.Count; ++i)
                {
                    if (templateEditList[i].TemplateBlockId == block.Id)
                    {
                        WorkflowTemplateModel model = templateEditList[i];
                        templateEditList.RemoveAt(i);
                        TemplateEditListChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new List<WorkflowTemplateModel> {model}));
                        break;
                    }
                }

                for (var i = 0; i < createdTemplates.Count; ++i)
                {
                    if (createdTemplates[i] == block.Id)
                    {
                        createdTemplates.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void OnUsedTargetInstancesChanged(TargetInstanceCollectionChangedEventArgs args)
        {
            UsedTargetInstancesChanged?.Invoke(this, args);
        }

        /// <summary>
        /// BlocksChanged is the one block-list event suppressed during a silent update, so
        /// load-time adds and removes are not reported through it.
        /// </summary>
        private void OnBlocksChanged(IList<IDesignTimeBlock> removedBlocks, IList<IDesignTimeBlock> addedBlocks, ListAction action)
        {
            if (!SilentUpdate)
                BlocksChanged?.Invoke(this, new ListChangedEventArgs<IDesignTimeBlock>(removedBlocks, addedBlocks, action));
        }

        /// <summary>
        /// Relays the scheduler's change with the model, not the scheduler, as sender.
        /// </summary>
        private void OnSchedulerIsActiveChanged(object sender, EventArgs e)
        {
            SchedulerIsActiveChanged?.Invoke(this, e);
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Matches block types by Identifier, so distinct IBlockType objects describing the same
        /// type share one factory. A null on either side gives false and hashes to 0, and a
        /// non-null type with a null Identifier throws.
        /// </summary>
        private class BlockTypeEqualityComparer : EqualityComparer<IBlockType>
        {
            public override bool Equals(IBlockType x, IBlockType y)
            {
                if (x == null || y == null)
                    return false;
                return x.Identifier.Equals(y.Identifier);
            }

            public override int GetHashCode(IBlockType obj)
            {
                if (obj != null)
                    return obj.Identifier.GetHashCode();
                return 0;
            }
        }

        #endregion
    }
}
