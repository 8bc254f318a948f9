using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Torverex.Content.Model;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Keeps the target instances of one block type in step with the content objects of one
    /// content class: each object of the class (or of a class derived from it) is a target whose id
    /// is the object's id and whose name is the object's display name (its identifier while it has
    /// none). Objects added to the content become targets, removed ones leave, renamed ones are
    /// renamed.
    /// </summary>
    internal sealed class DesignTimeObjectModelTracker : IDisposable
    {
        private readonly IBlockType blockType;
        private readonly ContentClass contentClass;
        private readonly DesignTimeContent content;
        private readonly IDesignTimeWorkflowModel workflowModel;
        private readonly Func<DesignTimeContentObject, string, string, string, IBlockType, TargetInstance> createTargetInstance;
        private readonly Dictionary<DesignTimeContentObject, TargetInstance> instances = new Dictionary<DesignTimeContentObject, TargetInstance>();
        private bool disposed;

        public DesignTimeObjectModelTracker(IBlockType blockType, ContentClass contentClass, DesignTimeContent content, IDesignTimeWorkflowModel workflowModel,
            Func<DesignTimeContentObject, string, string, string, IBlockType, TargetInstance> createTargetInstance)
        {
            this.blockType = blockType;
            this.contentClass = contentClass;
            this.content = content;
            this.workflowModel = workflowModel;
            this.createTargetInstance = createTargetInstance;

            if (content != null)
            {
                foreach (var contentObject in content.GetElementsByClass(contentClass))
                {
                    Add(contentObject);
                }
                content.ElementsChanged += OnElementsChanged;
                content.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Raised when the target of a content object has been removed from the workflow model.
        /// </summary>
        public event EventHandler<InstancesChangedEventArgs> InstancesChanged;

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (content != null)
            {
                content.ElementsChanged -= OnElementsChanged;
                content.PropertyChanged -= OnPropertyChanged;
            }
            RemoveAll();
        }

        private static string GetDisplayName(DesignTimeContentObject contentObject)
        {
            var displayName = contentObject.GetPropertyValue(BaseContentClass.PropertyDisplayName);
            return string.IsNullOrEmpty(displayName) ? contentObject.GetPropertyValue(BaseContentClass.PropertyIdentifier) : displayName;
        }

        private bool IsTracked(DesignTimeContentObject contentObject)
        {
            return contentObject != null && contentObject.Type.ContentClass.IsKindOf(contentClass);
        }

        private void Add(DesignTimeContentObject contentObject)
        {
            if (!IsTracked(contentObject) || instances.ContainsKey(contentObject))
            {
                return;
            }
            var displayName = GetDisplayName(contentObject);
            var targetInstance = createTargetInstance(contentObject, contentObject.ID.ToString(), displayName, displayName, blockType);
            instances.Add(contentObject, targetInstance);
            workflowModel.AddTargetInstance(blockType, targetInstance);
        }

        private void Remove(DesignTimeContentObject contentObject)
        {
            TargetInstance targetInstance;
            if (contentObject == null || !instances.TryGetValue(contentObject, out targetInstance))
            {
                return;
            }
            instances.Remove(contentObject);
            workflowModel.RemoveTargetInstance(blockType, targetInstance.Id);
            InstancesChanged?.Invoke(this, new InstancesChangedEventArgs(targetInstance, contentObject));
        }

        private void RemoveAll()
        {
            foreach (var contentObject in new List<DesignTimeContentObject>(instances.Keys))
            {
                Remove(contentObject);
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RemoveAll();
                foreach (var contentObject in content.GetElementsByClass(contentClass))
                {
                    Add(contentObject);
                }
                return;
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    Remove(item as DesignTimeContentObject);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    Add(item as DesignTimeContentObject);
                }
            }
        }

        /// <summary>
        /// A new display name or identifier of a tracked object becomes the name of its target.
        /// </summary>
        private void OnPropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            TargetInstance targetInstance;
            var property = e.Property;
            if (property == null || property.OwnerObject == null || !instances.TryGetValue(property.OwnerObject, out targetInstance))
            {
                return;
            }
            if (property.Description == BaseContentClass.PropertyDisplayName || property.Description == BaseContentClass.PropertyIdentifier)
            {
                targetInstance.DisplayName = GetDisplayName(property.OwnerObject);
            }
        }
    }
}
