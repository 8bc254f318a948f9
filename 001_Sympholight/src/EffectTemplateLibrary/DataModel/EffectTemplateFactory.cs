/*
 * Turns timeline effects into reusable templates and turns templates back into timeline items.
 * CreateEffectTemplate deep-clones an item's content and animations, then GetPersistentTemplate
 * stores the clones in a content model and the item in a timeline layout model.
 * CreateContentObjectSpecFromTemplate reverses this. TryGetPersistentModel takes out both models,
 * the content is loaded, and it is deep-cloned into the target content before being placed on the
 * timeline. Both directions map existing scene clone ids to themselves so scene effects keep their
 * scenes. Both count references with AddReference/Release, so every temporary reference taken is
 * released before returning.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Scenes;
using Torverex.Contracts;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.DistributedData;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using SympholightCore;
using SympholightCore.Arrangement;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.EffectTemplates;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Sympholight.Properties;

namespace Sympholight.EffectTemplateLibrary.DataModel
{
    /// <summary>
    /// A factory that can create effect templates 
    /// and can spawn instances of existing ones. 
    /// </summary>
    public sealed class EffectTemplateFactory
    {
        /// <summary>
        /// Version written into every template and model built here, and passed to the show file
        /// manager when loaded template models are updated.
        /// </summary>
        public static int TemplateVersion = 0;

        /// <summary>
        /// Null when the parameterless constructor is used; loaded template models are then used
        /// exactly as stored, with no version update.
        /// </summary>
        private readonly IShowFileManager _mShowFileManager;

        /// <summary>
        /// Create a new instance of the effect template factory. 
        /// </summary>
        public EffectTemplateFactory()
        {
            this._mShowFileManager = null;
        }

        /// <summary>
        /// Create a new instance of the effect template factory. This method should
        /// always be preferred. 
        /// </summary>
        /// <param name="showFileManager">
        /// The show file mnanager used to retrieve show metadata.
        /// </param>
        public EffectTemplateFactory(IShowFileManager showFileManager)
        {
            this._mShowFileManager = showFileManager;
        }

        /// <summary>
        /// Spawn an instance of an existing effect template object.
        /// </summary>
        /// <param name="effectTemplate"></param>
        /// <param name="designTimeContent"></param>
        /// <param name="supportedTypes"></param>
        /// <param name="timelineEditor"></param>
        /// <param name="layoutItem"></param>
        /// <param name="sceneModel">optional, only needed when templates contain scene effects</param>
        public DesignTimeContentObject CreateContentObjectSpecFromTemplate(EffectTemplate effectTemplate,
            DesignTimeContent designTimeContent, List<ContentObjectType> supportedTypes,
            TimeLineEditor timelineEditor, out TimelineLayoutItem layoutItem, SceneModel sceneModel = null)
        {
            PersistentTimelineLayoutModel persistentTimelineLayoutModel;
            DesignTimeContentObject effectClone = null;
            layoutItem = null;

            // A template without models cannot be instantiated; the caller gets null and
            // layoutItem stays null.
            if (effectTemplate.TemplateData.Models == null)
            {
                return null;
            }

            // Finds the content model and the timeline layout model; without a content model there
            // is nothing to load, so null is returned.
            var model = this.TryGetPersistentModel(effectTemplate, out persistentTimelineLayoutModel);

            if (model == null)
            {
                return null;
            }

            var animationClones = new Collection<DesignTimeContentObject>();

            // The loaded objects are only an intermediate copy: they are deep-cloned below and
            // released once the layout item holds the clones.
            var loadSuccess = new PersistentModelReader(designTimeContent, supportedTypes)
            .LoadFromPersistentModel(model, out List<DesignTimeContentObject> loadedObjects, true);

            if (!loadSuccess)
                return null;
            
            // Only the first stored layout is read; it becomes the item that is later cloned onto
            // the new objects through the replacement map.
            if (persistentTimelineLayoutModel?.Layouts != null && persistentTimelineLayoutModel.Layouts.Count > 0)
            {
                A.PersistentTimelineLayoutModelReader.ReadItem(persistentTimelineLayoutModel.Layouts[0], designTimeContent, timelineEditor, null, out layoutItem);
            }

            if (loadedObjects != null && loadedObjects.Count > 0)
            {
                var context = new Collection<DesignTimeContentObject>();

                DesignTimeContentObject rootEffect = null;

                //see which ones are animations
                foreach (DesignTimeContentObject cobj in loadedObjects)
                {
                    // The root effect is matched by ID, because the template records only the
                    // root's ID and type identifier.
                    if (effectTemplate.TemplateData.RootEffect == cobj.ID)
                    {
                        rootEffect = cobj;
                    }

                    // Keyframing objects are collected only when the template lists animations;
                    // their clones are later attached to the layout item.
                    if (effectTemplate.TemplateData.Animations != null &&
                        cobj.Type.ContentClass.IsKindOf(PropertyKeyframing.Class))
                    {
                        context.Add(cobj);
                    }
                }

                //setup some scene guid -> scene guid mapping to keep
                //scene effects stable
                var preserveSceneGuidMap = new Dictionary<Guid, Guid>();

                // Each scene clone id maps to itself so that deep-cloned scene effects keep
                // referring to the scenes already present in the scene model.
                if (sceneModel != null)
                {
                    foreach (var sceneInstance in sceneModel.Scenes)
                    {
                        preserveSceneGuidMap.Add(sceneInstance.PersistentCloneId, sceneInstance.PersistentCloneId);
                    }
                }

                // replacementMap maps each loaded object to its clone. The returned clone list
                // only holds temporary references and is released at the end.
                var newAnimationClones = designTimeContent.CreateDeepClones(loadedObjects, out Dictionary<DesignTimeContentObject, DesignTimeContentObject> replacementMap,
                    preserveSceneGuidMap);

                if (replacementMap != null)
                {
                    // The root clone gets an extra reference because it is the object returned to
                    // the caller.
                    if (rootEffect != null && replacementMap.ContainsKey(rootEffect))
                    {
                        effectClone = replacementMap[rootEffect];
                        effectClone.AddReference();
                    }

                    //clear identifiers that do not resolve in the owning content
                    foreach (var kvp in replacementMap)
                    {
                        // Identifiers are kept only if they resolve to an object in the clone's
                        // owning content. A null identifier, or one naming no object there,
                        // becomes an empty string.
                        string identifier = kvp.Value.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                        if (identifier == null || !HasObjectWithIdentifier(kvp.Value.Owner, identifier))
                        {
                            kvp.Value.SetPropertyValue(BaseContentClass.PropertyIdentifier, string.Empty);
                        }

                        if (kvp.Value.Type.ContentClass.IsKindOf(SceneEffect.Class))
                        {
                            // Returning here first releases the loaded objects, the clones and the
                            // root clone reference taken so far.
                            if (sceneModel == null)
                            {
                                //we have a problem, load a scene effect but no scene instance has been created so far.
                                //we cannot give the scene effect a scene instance then. That will destroy everything.
                                effectClone?.Release();
                                foreach (DesignTimeContentObject loadedObject in loadedObjects)
                                {
                                    loadedObject.Release();
                                }
                                foreach (var newAnimationClone in newAnimationClones)
                                {
                                    newAnimationClone.Release();
                                }
                                designTimeContent.Cleanup();
                                return null;
                            }

                            kvp.Key.AddReference();
                            kvp.Value.AddReference();
                        }
                    }

                    // Only keyframing objects that were actually cloned are passed on. Each clone
                    // gets a reference for the layout item that will own it.
                    foreach (var animationClone in context)
                    {
                        if (replacementMap.ContainsKey(animationClone))
                        {
                            animationClones.Add(replacementMap[animationClone]);
                            replacementMap[animationClone].AddReference();
                        }
                    }

                    //transfer them are put the on the timeline
                    if (layoutItem != null)
                    {
                        //if an item also existed on the timeline, update this one
                        layoutItem = timelineEditor.GetClone(layoutItem, replacementMap);
                        // The fade configurations on the cloned item each get another reference,
                        // held by that item.
                        layoutItem.FadeInConfig?.AddReference();
                        layoutItem.FadeOutConfig?.AddReference();
                    }
                    else
                    {
                        //otherwise, create a fresh one
                        effectClone.AddReference();
                        // With no stored layout, a new item is built from the root clone with the
                        // template's length. It is then given default fades and the animation
                        // clones.
                        layoutItem = timelineEditor.CreateLayoutItem(effectClone, effectTemplate.TemplateData.Length);
                        CreateFadeAndAnimations(layoutItem, effectClone.Owner, animationClones);
                    }

                    //adapt the template id to the new one
                    layoutItem.BasedOnTemplateGuid = effectTemplate.TemplateId;

                    //remove out own references, now owned by layout
                    foreach (DesignTimeContentObject loadedObject in loadedObjects)
                    {
                        // The loaded originals and the clone list held only temporary references,
                        // so both are released now that the item holds its own. Cleanup is called
                        // on the content afterwards.
                        loadedObject.Release();
                    }

                    foreach (var newAnimationClone in newAnimationClones)
                    {
                        newAnimationClone.Release();
                    }

                    designTimeContent.Cleanup();
                }
            }

            // The root clone carries the reference taken for the caller. The result is null when
            // no objects were loaded.
            return effectClone;
        }

        /// <summary>
        /// True when the identifier resolves to some object in the given content.
        /// </summary>
        private static bool HasObjectWithIdentifier(DesignTimeContent content, string identifier)
        {
            return content.GetObjectByIdentifier(identifier) != null;
        }

        /// <summary>
        /// Walks every model in the template. If several models of one kind exist, the last one
        /// wins. With a show file manager, each model is updated in place through the ref argument.
        /// A failed update is only logged, and the model is still used.
        /// </summary>
        private PersistentContentModel TryGetPersistentModel(EffectTemplate effectTemplate, out PersistentTimelineLayoutModel layoutModel)
        {
            PersistentContentModel model = null;
            layoutModel = null;

            foreach (var persistentModel in effectTemplate.TemplateData.Models)
            {
                IPersistentModel concreteModel = persistentModel;
                if (concreteModel is PersistentContentModel)
                {
                    if (this._mShowFileManager != null)
                    {
                        if (!this._mShowFileManager.UpdatePersistentTemplateModelVersion(TemplateVersion,
                            typeof(PersistentContentModel), ref concreteModel))
                        {
                            ShowFileManager.Log.Info(A.MF.IQ(249909));
                        }
                    }

                    model = concreteModel as PersistentContentModel;
                }

                if (concreteModel is PersistentTimelineLayoutModel)
                {
                    if (this._mShowFileManager != null)
                    {
                        if (!this._mShowFileManager.UpdatePersistentTemplateModelVersion(TemplateVersion,
                            typeof(PersistentTimelineLayoutModel), ref concreteModel))
                        {
                            ShowFileManager.Log.Info(A.MF.IQ(249909));
                        }
                    }

                    layoutModel = concreteModel as PersistentTimelineLayoutModel;
                }
            }

            return model;
        }

        /// <summary>
        /// Builds a template from a timeline item: the item's content and the given animations are
        /// deep-cloned, the item is copied onto the clones, and the clones are persisted. The
        /// result is null, with errorMessage set, when a scene effect is cloned but no scene model
        /// is given.
        /// </summary>
        public static EffectTemplate CreateEffectTemplate(DesignTimeContent designTimeContent,
            DesignTimeContentObject renderEffect, CollectionPropertyValue<DesignTimeContentObject> animations,
            TimelineLayoutItem layoutItem,
            BitmapSource icon, out string errorMessage, SceneModel sceneModel = null)
        {
            string templateName = null;
            Guid templateId = Guid.NewGuid();
            errorMessage = "";

            // The name is the default prefix plus the display name. It falls back to the prefix
            // plus the type name when the display name is missing or empty.
            string displayName =
                renderEffect.GetProperty(BaseContentClass.PropertyDisplayName)?.Value;
            if (displayName != null && displayName.Length > 0)
            {
                templateName = $"{Strings.SympholightDefaultTemplatePrefix}{displayName}";
            }

            if (string.IsNullOrEmpty(templateName))
            {
                templateName = $"{Strings.SympholightDefaultTemplatePrefix}{renderEffect.Type.Name}";
            }

            // Only a zero length is replaced. For example, an item of length 0 is stored as 10,
            // while any other length is kept as it is.
            long length = layoutItem.Length;

            if (length == 0)
            {
                //a template will some length has not yet been generated, use the default length
                length = 10;
            }

            var objectsToClone = new Collection<DesignTimeContentObject>
            {
                layoutItem.Content
            };

            if (animations != null)
            {
                foreach (var animation in animations)
                {
                    objectsToClone.Add(animation);
                }
            }

            //setup some scene guid -> scene guid mapping to keep
            //scene effects stable. This will clone scene effects
            //safely.
            var preserveSceneGuidMap = new Dictionary<Guid, Guid>();

            if (sceneModel != null)
            {
                foreach (var sceneInstance in sceneModel.Scenes)
                {
                    preserveSceneGuidMap.Add(sceneInstance.PersistentCloneId, sceneInstance.PersistentCloneId);
                }
            }

            designTimeContent.CreateDeepClones(objectsToClone,
                out Dictionary<DesignTimeContentObject, DesignTimeContentObject> replacementMap, preserveSceneGuidMap);

            // The item's content is cloned, not renderEffect itself. renderEffect must be among
            // the cloned objects, for example as the item's content, or this lookup throws
            // KeyNotFoundException.
            var effectClone = replacementMap[renderEffect];

            foreach (var kvp in replacementMap)
            {
                // Any cloned scene effect requires a scene model, since otherwise it has no scene
                // instance to refer to. The error text is set and no template is returned.
                if (kvp.Value.Type.ContentClass.IsKindOf(SceneEffect.Class))
                {
                    if (sceneModel == null)
                    {
                        //we have a problem, load a scene effect but no scene instance has been created so far.
                        //we cannot give the scene effect a scene instance then. That will destroy everything.
                        errorMessage = A.MF.IQ(249996);
                        return null;
                    }
                }
            }

            var cloneAnimationsCollection = new Collection<DesignTimeContentObject>();

            // CopyItem builds the copy using the replacement map. The copy's content is then set
            // to the root clone, the copy is anchored at both ends, and it is stamped with the new
            // template id, which GetPersistentTemplate reads as the template Id.
            TimelineLayoutItem newItem = layoutItem.Editor.LayoutMap.CopyItem(layoutItem, replacementMap);

            newItem.Content = effectClone;
            newItem.IsAnchoredLeft = true;
            newItem.IsAnchoredRight = true;
            newItem.BasedOnTemplateGuid = templateId;

            if (animations != null)
            {
                foreach (var animation in animations)
                {
                    if (replacementMap.ContainsKey(animation))
                    {
                        cloneAnimationsCollection.Add(replacementMap[animation]);
                    }
                }
            }

            // The root clone's ID and type identifier are stored as the root effect, which lets
            // instantiation find it again by ID among the loaded objects.
            var template = GetPersistentTemplate(templateName, effectClone.ID, effectClone.Type.Identifier, length, effectClone, cloneAnimationsCollection, newItem);

            // The animation clones are released once they have been serialized; the template keeps
            // only their persisted form.
            foreach (var cloneAnimation in cloneAnimationsCollection)
            {
                cloneAnimation.Release();
            }

            // The EffectTemplate uses the same id as the persisted template and the copied layout
            // item.
            return new EffectTemplate(template, icon, templateId);
        }

        /// <summary>
        /// Gives a freshly created item new fade-in and fade-out objects, attaches the animation
        /// clones, and anchors sub items that fill their track.
        /// </summary>
        private static void CreateFadeAndAnimations(TimelineLayoutItem cloneLayoutItem,
            DesignTimeContent owningDesignTimeContent,
            Collection<DesignTimeContentObject> cloneAnimations)
        {
            // Each fade gets half the default fade time. For example, a 2 second default
            // (20,000,000 ticks) gives each fade 10,000,000 ticks, or 1 second.
            long effectLen = Settings.Default.DefaultFadeTimesForEffects.Ticks / 2;

            cloneLayoutItem.FadeInConfig = owningDesignTimeContent.CreateObject(FadeConfiguration.Type);
            cloneLayoutItem.FadeInConfig.SetPropertyValue(FadeConfiguration.PropertyLength, effectLen);

            cloneLayoutItem.FadeOutConfig = owningDesignTimeContent.CreateObject(FadeConfiguration.Type);
            cloneLayoutItem.FadeOutConfig.SetPropertyValue(FadeConfiguration.PropertyLength, effectLen);

            foreach (var cloneAnimation in cloneAnimations)
            {
                cloneLayoutItem.Editor.AddAnimationToItem(cloneAnimation, cloneLayoutItem);
            }

            // Only children holding exactly one item are touched. That item's content gets a
            // reference, and the item is anchored left when it starts at 0 and right when its
            // length equals the whole item's length.
            foreach (TimelineLayoutObject child in cloneLayoutItem.Children)
            {
                if (child.Children.Count == 1)
                {
                    var subItem = child.Children[0] as TimelineLayoutItem;

                    subItem?.Content.AddReference();

                    if (subItem?.Start == 0)
                    {
                        subItem.IsAnchoredLeft = true;
                    }

                    if (subItem?.Length == cloneLayoutItem.Length)
                    {
                        subItem.IsAnchoredRight = true;
                    }
                }
            }
        }

        /// <summary>
        /// The template Id comes from the item's BasedOnTemplateGuid, so that id must be set on the
        /// item first. Two models are stored: the content objects, then the timeline layout.
        /// </summary>
        private static PersistentEffectTemplate GetPersistentTemplate(string name, Guid renderEffectGuid,
            string renderEffectTypeName, long length, DesignTimeContentObject effectClone,
            Collection<DesignTimeContentObject> animationClones, TimelineLayoutItem renderEffectItem)
        {
            var template = new PersistentEffectTemplate
            {
                Version = TemplateVersion,
                Name = name,
                Id = renderEffectItem.BasedOnTemplateGuid,
                RootEffect = renderEffectGuid,
                RootEffectType = renderEffectTypeName,
                Length = length,
                Models = new List<PersistentModel>(),
                Animations = new List<Guid>()
            };

            // Collects the objects to serialize and records each animation ID in
            // template.Animations along the way.
            var deliveredElements = GetContentObjectsForPersistence(effectClone, animationClones, renderEffectItem, template);

            var contentObjects = new List<PersistentContentObject>();
            foreach (var cobj in deliveredElements)
            {
                var contentObject = PersistentModelWriter.GetPersistentObject(cobj);
                contentObjects.Add(contentObject);
            }

            template.Models.Add(new PersistentContentModel() { Version = TemplateVersion, ContentObjects = contentObjects });

            var pTimeline = new PersistentTimelineLayoutModel()
            {
                Layouts = new List<PersistentTimelineLayoutItem>()
            };
            ((PersistentModel)pTimeline).Version = TemplateVersion;
            var pLayout = new PersistentTimelineLayoutItem();
            
            // Exactly one layout is stored, matching the single Layouts[0] read on instantiation.
            PersistentTimelineLayoutModelWriter.SaveLayout(renderEffectItem, pLayout);

            pTimeline.Layouts.Add(pLayout);
            template.Models.Add(pTimeline);
            return template;
        }

        /// <summary>
        /// Returns everything reachable from the root clone and from each animation clone, plus the
        /// item's fade configurations. The set drops duplicates, so shared objects are serialized
        /// once. Animation IDs are appended to the template in clone order.
        /// </summary>
        private static HashSet<DesignTimeContentObject> GetContentObjectsForPersistence(DesignTimeContentObject renderEffectClone,
            Collection<DesignTimeContentObject> animationClones, TimelineLayoutItem renderEffectItem, PersistentEffectTemplate template)
        {
            var deliveredElements = renderEffectClone.GetReachableObjects();
            
            foreach (var animation in animationClones)
            {
                template.Animations.Add(animation.ID);
                foreach (var objectSub in animation.GetReachableObjects())
                {
                    if (!deliveredElements.Contains(objectSub))
                    {
                        deliveredElements.Add(objectSub);
                    }
                }
            }

            if (renderEffectItem.FadeInConfig != null)
            {
                deliveredElements.Add(renderEffectItem.FadeInConfig);
            }

            if (renderEffectItem.FadeOutConfig != null)
            {
                deliveredElements.Add(renderEffectItem.FadeOutConfig);
            }

            return deliveredElements;
        }
    }
}
