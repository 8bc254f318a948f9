using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// The design-time workflow of a show: tabs, templates, signal flags and blocks, and the
    /// factories that make the blocks. Like the show's other models it is cleared, loaded, saved and
    /// marked dirty as a whole.
    /// </summary>
    public interface IDesignTimeWorkflowModel : Torverex.Scripting.Compatibility.IEditableModel
    {
        bool NewShowIsLoading { get; set; }
        ILog Log { get; }
        ILog Notify { get; }
        IWorkflowTabModel CurrentTab { get; set; }
        ReadOnlyCollection<IWorkflowTabModel> TabList { get; }
        ReadOnlyCollection<WorkflowTemplateModel> TemplateEditList { get; }
        ReadOnlyDictionary<Guid, IPersistentWorkflowTemplate> TemplateList { get; }
        ReadOnlyCollection<Guid> CreatedTemplates { get; }
        ReadOnlyDictionary<Guid, IDesignTimeWorkflowModel> WorkflowModels { get; }
        ReadOnlyCollection<IDesignTimeBlock> Blocks { get; }
        ReadOnlyCollection<ISignalFlag> SignalFlags { get; }
        IEnumerable<IBlockType> BlockTypes { get; }
        IEnumerable<DesignTimeBlockFactory> BlockFactories { get; }
        ReadOnlyDictionary<IBlockType, DesignTimeBlockFactory> BlockDictionary { get; }
        ReadOnlyDictionary<string, List<IDesignTimeBlock>> SiblingsForTarget { get; }
        ReadOnlyDictionary<IBlockType, HashSet<string>> UsedTargetInstances { get; }
        ReadOnlyDictionary<IBlockType, List<TargetInstance>> AvailableTargetInstances { get; }
        bool IsDirty { get; set; }
        long LastChange { get; set; }
        bool ModifiedDuringLoad { get; set; }
        bool SchedulerIsActive { get; }
        bool SilentUpdate { get; }
        bool IsModelLoading { get; }
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler TabListChanged;
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler TemplateEditListChanged;
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler TemplateListChanged;
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler ModelsListChanged;
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler SignalFlagListChanged;
        event EventHandler<TargetInstanceCollectionChangedEventArgs> TargetInstancesChanged;
        event EventHandler<TargetInstanceCollectionChangedEventArgs> UsedTargetInstancesChanged;
        event EventHandler<ValueEventArgs<IWorkflowTabModel>> CurrentTabChanged;
        event EventHandler<ListChangedEventArgs<IDesignTimeBlock>> BlocksChanged;
        event EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> SiblingsForTargetChanged;
        event EventHandler PreModelCleared;
        event EventHandler ModelCleared;
        event EventHandler SilentUpdateEnded;
        event EventHandler IsDirtyChanged;
        event EventHandler SchedulerIsActiveChanged;
        void PauseScheduling();
        void ResumeScheduling();
        void Reset();
        void Clear();
        IDesignTimeWorkflowModel CreateModel();
        IDesignTimeWorkflowModel CreateAndRegisterModel(Guid id);
        void RegisterModel(Guid id, IDesignTimeWorkflowModel model);
        bool UnregisterModel(Guid id);
        IDesignTimeWorkflowModel FindRegisteredModel(Guid id);
        IWorkflowTabModel CreateTab(string tabName);
        void RemoveTab(Guid tabId);
        void InsertTabAt(int position, IWorkflowTabModel tab);
        IWorkflowTabModel GetTab(string name);
        IWorkflowTabModel GetTab(Guid id);
        WorkflowTemplateModel CreateTemplate(String templateName, Guid id);
        void CloseTemplate(Guid templateId);
        void CloseTemplateInstance(Guid templateBlockId);
        void OpenTemplateForEditing(Guid templateBlockId);
        void OpenTemplateInstanceForEditing(Guid templateBlockId);
        void AddTemplate(Guid templateId, IPersistentWorkflowTemplate template);
        void RemoveTemplate(Guid templateId);
        void AddOrReplaceTemplate(Guid templateId, IPersistentWorkflowTemplate template);
        bool AreBlocksOnSameTemplate(IDesignTimeBlock firstBlock, IDesignTimeBlock secondBlock);
        bool IsBlockOnTemplate(IDesignTimeBlock block);
        ISignalFlag CreateSignalFlag(string name);
        bool RemoveSignalFlag(Guid id);
        ISignalFlag GetSignalFlag(Guid id);
        void AddSignalFlag(ISignalFlag flag);
        void RegisterBlockFactory(DesignTimeBlockFactory factory);
        void AddTargetInstance(IBlockType blockType, TargetInstance targetInstance);
        TargetInstance RemoveTargetInstance(IBlockType blockType, string targetId);
        void ClearAllTargetInstances(IBlockType blockType);
        void UseTargetInstance(IBlockType blockType, string targetId);
        void UnuseTargetInstance(IBlockType blockType, string targetId);
        bool CanCreateBlockForTarget(IBlockType blockType, string targetId, bool allowNonexistingTargets);
        IDesignTimeBlock CreateDesignTimeBlock(IBlockType blockType, double posX, double posY, Guid tabView, string targetId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance);
        IDesignTimeBlock FindBlockByBlockId(Guid id);
        IDesignTimeBlock FindBlockByBlockTargetId(string targetId);
        ReadOnlyCollection<IDesignTimeBlock> GetBlocksByType(IBlockType type);
        bool RemoveDesignTimeBlock(IDesignTimeBlock block);
        bool RemoveDesignTimeBlocks(IList<IDesignTimeBlock> blocks);
        void BeginSilentUpdate();
        bool EndSilentUpdate();
        void DeleteAllBlockConnections(IDesignTimeBlock block);
    }
}
