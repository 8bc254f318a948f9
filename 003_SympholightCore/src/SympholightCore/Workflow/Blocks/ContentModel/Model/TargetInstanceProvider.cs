/*
 * Keeps the workflow model's target instances for one block type in step with a design-time
 * content model. The constructor subscribes to the model's ElementsChanged and PropertyChanged
 * events. Added objects whose class is, or derives from, the target class become TargetInstance
 * entries built by the supplied generator. Removed ones are taken out of the model and reported
 * through TargetInstanceAdded. Edits to an object's identifier or display name rename its entry.
 * Release detaches these handlers and drops every TargetInstanceAdded subscriber.
 */
using Torverex.Contracts.Internal.Threading;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    /// <summary>
    /// This is a class that helps connecting design time content objects to target type instances
    /// </summary>
    internal sealed class TargetInstanceProvider
    {
        // Instance fields

        private readonly DesignTimeContent _contentModel;

        private readonly IBlockType _blockType;

        private readonly IDesignTimeWorkflowModel _model;

        private readonly ContentClass _targetObjectType;

        /// <summary>
        /// Builds a TargetInstance from the content object, its ID as a string, the chosen display
        /// name, a fourth string that is passed as null here, and the block type.
        /// </summary>
        private readonly Func<DesignTimeContentObject, string, string, string, IBlockType, TargetInstance> _generator;







        // Constructors

        public TargetInstanceProvider(IBlockType blockType, ContentClass targetObjectType, DesignTimeContent contentModel,
            IDesignTimeWorkflowModel model, Func<DesignTimeContentObject, string, string, string, IBlockType, TargetInstance> generator)
        {
            if (targetObjectType == null)
            {
                throw new ArgumentNullException(DebugOptions.TraceSuggestedObjectCannotBeNull);
            }

            if (model == null)
            {
                throw new ArgumentNullException(StringResources.Model);
            }

            this._blockType = blockType;
            this._model = model;
            this._targetObjectType = targetObjectType;
            this._contentModel = contentModel;
            this._generator = generator;

            // These subscriptions keep a reference to this provider from the content model until
            // Release removes them.
            this._contentModel.ElementsChanged += this.OnContentModelElementsChanged;
            this._contentModel.PropertyChanged += this.OnContentModelPropertyChanged;
        }


        // Public interface

        public DesignTimeContent DesignTimeContentModel
        {
            get { return this._contentModel; }
        }


        // Public events

        public event EventHandler<TargetInstanceAddedEventArgs> TargetInstanceAdded;


        // Public methods

        public void Release()
        {
            this.DesignTimeContentModel.PropertyChanged -= this.OnContentModelPropertyChanged;
            this.DesignTimeContentModel.ElementsChanged -= this.OnContentModelElementsChanged;
            // Assigning null inside the declaring class clears all subscribers of the event at
            // once.
            this.TargetInstanceAdded = null;
        }

        /// <summary>
        /// Reacts only to Identifier or DisplayName edits, and only when the block type already has
        /// an entry list in AvailableTargetInstances.
        /// </summary>
        public void OnContentModelPropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            // Find the content object

            if ((e.Property.Description == BaseContentClass.PropertyIdentifier) ||
                (e.Property.Description == BaseContentClass.PropertyDisplayName))
            {
                if (this._model.AvailableTargetInstances.TryGetValue(this._blockType, out List<TargetInstance> curTargetInstances))
                {
                    for (int i = 0; i < curTargetInstances.Count; ++i)
                    {
                        TargetInstance curTargetInstance = curTargetInstances[i];
                        // Entries are matched by comparing the owner's ID string with
                        // TargetInstance.Id; the loop stops at the first match.
                        if (e.Property.OwnerObject.ID.ToString() == curTargetInstance.Id)
                        {
                            // The fallback order is Identifier, then DisplayName, then prefix plus
                            // class display name plus suffix. Values are reread from the owner, so
                            // an Identifier that is set keeps winning when only DisplayName
                            // changes. For example, with no Identifier and DisplayName edited to
                            // Lamp, the entry is renamed Lamp.
                            string displayName =
                                e.Property.OwnerObject.GetPropertyValue<string, string>(BaseContentClass.PropertyIdentifier) ??
                                e.Property.OwnerObject.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName) ??
                                StringResources.TargetInstanceUnknownNamingPrefix + e.Property.OwnerObject.Type.ContentClass.DisplayName +
                                StringResources.TargetInstanceUnknownNamingSuffix;

                            curTargetInstance.DisplayName = displayName;
                            break;
                        }
                    }
                }
            }
        }


        // Private methods

        private void OnContentModelElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are acted on; any other collection action leaves the target
            // instances unchanged.
            if (e == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (DesignTimeContentObject curContentObject in e.NewItems)
                            {
                                // IsKindOf admits the target class and its subclasses; other
                                // objects in the same batch are skipped.
                                if (curContentObject.Type.ContentClass.IsKindOf(this._targetObjectType))
                                {
                                    string displayName =
                                        curContentObject.GetPropertyValue<string, string>(BaseContentClass.PropertyIdentifier) ??
                                        curContentObject.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName) ??
                                        StringResources.TargetInstanceUnknownNamingPrefix + curContentObject.Type.ContentClass.DisplayName +
                                        StringResources.TargetInstanceUnknownNamingSuffix;


                                    TargetInstance targetInstance = _generator(curContentObject, curContentObject.ID.ToString(), displayName, null, this._blockType);


                                    // One entry is added for each matching object, in the order
                                    // given by NewItems.
                                    this._model.AddTargetInstance(this._blockType, targetInstance);
                                }
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                        {
                            foreach (DesignTimeContentObject curContentObject in e.OldItems)
                            {
                                if (curContentObject.Type.ContentClass.IsKindOf(this._targetObjectType))
                                {
                                    // The entry is located by the object's ID string, which is the
                                    // same key used when it was added.
                                    var targetInstance = this._model.RemoveTargetInstance(this._blockType, curContentObject.ID.ToString());
                                    // TargetInstanceAdded is raised here, on removal, with the
                                    // instance RemoveTargetInstance returned and the removed
                                    // content object.
                                    this.TargetInstanceAdded?.Invoke(this, new TargetInstanceAddedEventArgs(targetInstance, curContentObject));
                                }
                            }
                        }
                        break;
                    }
            }
        }
    }
}
