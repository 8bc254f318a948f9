/*
 * Migrates a persisted content model from version 2 to version 3. It first removes a leading
 * descriptor prefix from the target property of ActionPad labels, buttons and toggle buttons. It
 * then rewrites color effect sequence items that target RGB fixture groups into RGBW effect items,
 * using the layout, scene and timeline layout models found among all loaded models. Groups that
 * already carry the RGBW fader class have their items retyped in place. Groups with a new RGBW
 * counterpart are handled differently: the model is loaded into design-time content, each matching
 * item is deep-cloned onto the new group, and the result is written back before the clones are
 * retyped. A shared list of scene-effect properties carries references from the effect conversion
 * into the scene conversion, and those references are nulled when a later step cannot run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Torverex.Base.Data.Arrangement;
using Torverex.Base.Persistence;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.RgbwColorMapping;
using Torverex.Content.Model.RgbwEffects.BlendMethods;
using Torverex.Content.Model.RgbwEffects.Effects;
using Torverex.Content.Model.Scenes;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using SympholightCore.ShowManagement.Persistence.SceneModel;
using SympholightCore.ContentModel;
using PhotoColor = Torverex.Scripting.Compatibility.ProPhotoColor;
using DeviceLayoutModel = Torverex.Devices.Arrangement.LayoutModel;
using RgbaChannelEffect = Torverex.Content.Model.ColorIntensityMapping.RgbaChannelEffect;
using RgbwaChannelEffect = Torverex.Content.Model.RgbwIntensityMapping.RgbwaChannelEffect;

namespace SympholightCore.ShowManagement.Persistence
{
    // Updates content models from version 2 to version 3 and converts RGB group content to RGBW group content.
    internal sealed class ContentModelUpdater2To3 : IPersistentModelUpdater
    {
        // Maps color blend methods to their RGBW counterparts.
        private static readonly Dictionary<string, string> blendMethodMapping = new Dictionary<string, string>{
            { ColorBurnColorBlendMethod.Type.Identifier, RgbwBurnBlendMethod.Type.Identifier },
            { ColorDodgeColorBlendMethod.Type.Identifier, RgbwDodgeRgbwBlendMethod.Type.Identifier },
            { DarkenColorBlendMethod.Type.Identifier, DarkenRgbwBlendMethod.Type.Identifier },
            { DifferenceColorBlendMethod.Type.Identifier, DifferenceRgbwBlendMethod.Type.Identifier },
            { DivideColorBlendMethod.Type.Identifier, DivideRgbwBlendMethod.Type.Identifier },
            { ExclusionColorBlendMethod.Type.Identifier, ExclusionRgbwBlendMethod.Type.Identifier },
            { HardLightColorBlendMethod.Type.Identifier, HardLightRgbwBlendMethod.Type.Identifier },
            { LightenColorBlendMethod.Type.Identifier, LightenRgbwBlendMethod.Type.Identifier },
            { MultiplyColorBlendMethod.Type.Identifier, MultiplyRgbwBlendMethod.Type.Identifier },
            { NormalColorBlendMethod.Type.Identifier, NormalRgbwBlendMethod.Type.Identifier },
            { OverlayColorBlendMethod.Type.Identifier, OverlayRgbwBlendMethod.Type.Identifier },
            { ScreenColorBlendMethod.Type.Identifier, ScreenRgbwBlendMethod.Type.Identifier },
            { SoftLightColorBlendMethod.Type.Identifier, SoftLightRgbwBlendMethod.Type.Identifier }
        };
        /// <summary>
        /// Device layout passed in at construction. ConvertBlendedEffects uses it to look up groups
        /// by ID and read their bounding boxes. Inside ConvertRgbwGroups a persisted layout
        /// parameter of the same name hides this field.
        /// </summary>
        private readonly DeviceLayoutModel layoutModel;
        /// <summary>
        /// Known content object types. They are handed to PersistentModelReader so the persisted
        /// model can be loaded as design-time content for deep cloning.
        /// </summary>
        private readonly IEnumerable<ContentObjectType> contentObjectTypes;

        public ContentModelUpdater2To3(DeviceLayoutModel layoutModel, IEnumerable<ContentObjectType> contentObjectTypes)
        {
            this.layoutModel = layoutModel;
            this.contentObjectTypes = contentObjectTypes;
        }

        /// <summary>
        /// Tells the caller that only PersistentContentModel instances are handled by this updater.
        /// </summary>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentContentModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only version 2 is accepted here; UpdateModel still rechecks the version itself.
            return new List<int>(new int[] { 2 }).AsReadOnly();
        }

        /// <summary>
        /// Returns the input untouched when it is not a content model or not version 2. Otherwise
        /// the model is changed in place, but ConvertRgbwGroups may swap in a freshly written
        /// model, so callers must use the returned instance.
        /// </summary>
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var model = previousModel as PersistentContentModel;
            if (model == null || previousModel.Version != 2)
            {
                return previousModel;
            }
            // The version is raised before any conversion, so the result is version 3 even when
            // the group conversion returns early.
            model.Version = 3;
            for (int i = 0; i < model.ContentObjects.Count; i++)
            {
                PersistentContentObject contentObject = model.ContentObjects[i];
                if (contentObject.Type == ApLabel.Type.Identifier || contentObject.Type == ApButton.Type.Identifier
                    || contentObject.Type == ApToggleButton.Type.Identifier)
                {
                    for (int j = 0; j < contentObject.Properties.Count; j++)
                    {
                        PersistentContentObjectProperty property = contentObject.Properties[j];
                        if (property.Name == "ActionPadTargetPropertyDescriptor")
                        {
                            string value = property.Value;
                            // The comparison ignores case. For example, a value of
                            // "ActionPadTargetPropertyDescriptorFoo" becomes "Foo"; a value
                            // without the prefix is left as is.
                            if (value.StartsWith("ActionPadTargetPropertyDescriptor", StringComparison.OrdinalIgnoreCase))
                            {
                                property.Value = value.Remove(0, "ActionPadTargetPropertyDescriptor".Length);
                            }
                        }
                    }
                }
            }
            // Each companion model is the first of its kind in allModels, or null when there is
            // none. The model is passed by ref because the cloning path may replace it.
            ConvertRgbwGroups(ref model, allModels.OfType<PersistentLayoutModel>().FirstOrDefault(), 
                allModels.OfType<PersistentSceneModel>().FirstOrDefault(), allModels.OfType<PersistentTimelineLayoutModel>().FirstOrDefault());
            return model;
        }

        /// <summary>
        /// Drives the RGB-to-RGBW migration. It sorts migration entries into legacy and transferred
        /// groups, converts effects for both kinds, converts scene contents, and finally
        /// repositions blended scene effects. Legacy groups are retyped in place, while transferred
        /// groups are cloned.
        /// </summary>
        private void ConvertRgbwGroups(ref PersistentContentModel model, PersistentLayoutModel layoutModel, 
            PersistentSceneModel sceneModel, PersistentTimelineLayoutModel timelineLayoutModel)
        {
            // Without a persisted layout there is no migration info. Only the ActionPad prefix
            // step then takes effect, and no scene or blend conversion runs.
            if (layoutModel == null)
            {
                return;
            }
            // Entries that have a NewGroup count as transferred. Entries without one count as
            // legacy only when their old group already has the RGBW fader class. Any other entry
            // is dropped.
            RgbwGroupTransferInfo[] transferInfoArray = layoutModel.RgbwMigrationInfo;
            var legacyGroups = new List<RgbwGroupTransferInfo>();
            var transferedGroups = new List<RgbwGroupTransferInfo>();
            if (transferInfoArray != null)
            {
                for (int i = 0; i < transferInfoArray.Length; i++)
                {
                    if (transferInfoArray[i].NewGroup != null)
                    {
                        transferedGroups.Add(transferInfoArray[i]);
                    }
                    else if (transferInfoArray[i].OldGroup.FunctionClass == RgbwFaderFuncSpec.Class.Name)
                    {
                        legacyGroups.Add(transferInfoArray[i]);
                    }
                }
            }
            // add infos for wildcard groups
            foreach (PersistentLayout layout in layoutModel.Layouts)
            {
                // Only the first wildcard RGBW group and the first wildcard RGB group of each
                // layout are considered, and both must exist to add an entry.
                PersistentLayoutGroup newGroup = layout.Groups.FirstOrDefault(g => g.IsWildcardGroup && g.FunctionClass == RgbwFaderFuncSpec.Class.Name);
                PersistentLayoutGroup oldGroup = layout.Groups.FirstOrDefault(g => g.IsWildcardGroup && g.FunctionClass == RgbFaderFuncSpec.Class.Name);
                if (newGroup != null && oldGroup != null)
                {
                    // One flag per layout item, in item order, true when the item's device is an
                    // RGBW device. For example, items A (RGBW), B (RGB) and C (RGBW) give [true,
                    // false, true]. ConvertLegacyRgbwGroups later requires a scene's level count
                    // to match this length.
                    var flags = new List<bool>();
                    for (int p = 0; p < layout.Items.Count; p++)
                    {
                        PersistentLayoutItem item = layout.Items[p];
                        flags.Add(layoutModel.RgbwItems.Contains(item.Device));
                    }
                    transferedGroups.Add(new RgbwGroupTransferInfo { OldGroup = oldGroup, NewGroup = newGroup, IsRgbwByGroupIndex = flags });
                }
            }
            var referencingProperties = new List<PersistentContentObjectProperty>();
            var colorEffects = new List<PersistentContentObject>();
            // Legacy groups convert the existing persistent items directly, without cloning.
            // Blended effects that point at color scenes are collected into referencingProperties
            // along the way.
            if (legacyGroups.Count > 0)
            {
                colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, ColorEffect2DSequenceItem.Type.Identifier));
                colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, ColorEffect3DSequenceItem.Type.Identifier));
                foreach (RgbwGroupTransferInfo info in legacyGroups)
                {
                    ConvertRgbwGroupsInContentObjects(info.OldGroup.ID, model, colorEffects, referencingProperties);
                }
            }
            // Transferred groups need the design-time content model because that is where deep
            // cloning and sequence membership are available.
            if (transferedGroups.Count > 0)
            {
                var comparer = new SequenceItemComparer();
                DesignTimeContent contentModel = new DesignTimeContent("empty");
                var contentModelReader = new PersistentModelReader(contentModel, contentObjectTypes);
                // If loading fails, the color-scene references gathered for legacy groups are
                // nulled and the method returns. Scene conversion and blended-effect repositioning
                // are then skipped, while the legacy retyping already done remains.
                if (!contentModelReader.LoadFromPersistentModel(model))
                {
                    foreach (PersistentContentObjectProperty property in referencingProperties)
                    {
                        property.Value = null;
                    }
                    return;
                }
                var colorEffectItems = new List<DesignTimeContentObject>();
                colorEffectItems.AddRange(contentModel.GetElementsByClass(ColorEffect2DSequenceItem.Class));
                colorEffectItems.AddRange(contentModel.GetElementsByClass(ColorEffect3DSequenceItem.Class));
                // The comparer needs the sequences before sorting, because Compare looks items up
                // inside them.
                comparer.ContentObjects = contentModel.GetElementsByClass(Sequence.Class);
                // Sorting by position inside each sequence makes the clones get appended in the
                // same order as their originals.
                colorEffectItems.Sort(comparer.Compare);
                // Collects the IDs of the cloned sequence items, not of groups. Only these items
                // are converted after the write-back.
                var newGroups = new List<Guid>();
                foreach (RgbwGroupTransferInfo item in transferedGroups)
                {
                    foreach (DesignTimeContentObject effectItem in colorEffectItems)
                    {
                        // Target values are compared as strings against the Guid's default "D"
                        // format.
                        if (effectItem.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget) != item.OldGroup.ID.ToString())
                        {
                            continue;
                        }
                        // Rebuilt for every cloned item, mapping each scene content ID to itself.
                        // Dictionary.Add throws if two scenes share the same content ID.
                        var idMapping = new Dictionary<Guid, Guid>();
                        if (sceneModel != null)
                        {
                            foreach (PersistentScene scene in sceneModel.Scenes)
                            {
                                idMapping.Add(scene.Content, scene.Content);
                            }
                        }
                        // The item's parent sequence is found by membership in its Items
                        // collection. Items that belong to no sequence are not cloned.
                        DesignTimeContentObject parentSequence = null;
                        foreach (DesignTimeContentObject sequence in comparer.ContentObjects)
                        {
                            CollectionPropertyValue<DesignTimeContentObject> items = sequence.GetPropertyValue(Sequence.PropertyItems);
                            if (items != null && items.Contains(effectItem))
                            {
                                parentSequence = sequence;
                                break;
                            }
                        }
                        if (parentSequence == null)
                        {
                            continue;
                        }
                        Dictionary<DesignTimeContentObject, DesignTimeContentObject> dictionary;
                        // Only the clone is retargeted to the new group; the original item keeps
                        // targeting the old RGB group.
                        DesignTimeContentObject clone = contentModel.CreateDeepClone(effectItem, out dictionary, idMapping, null);
                        clone.SetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget, item.NewGroup.ID.ToString());
                        newGroups.Add(clone.ID);
                        // Every element in the clone map gets suffixed names, and empty names stay
                        // empty. For example, an identifier "Intro" becomes "Intro_Copy" and a
                        // display name "Intro" becomes "Intro - copy".
                        foreach (DesignTimeContentObject innerElement in dictionary.Values)
                        {
                            string originalName = innerElement.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                            if (!string.IsNullOrEmpty(originalName))
                            {
                                innerElement.SetPropertyValue(BaseContentClass.PropertyIdentifier, originalName + "_Copy");
                            }
                            string displayName = innerElement.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                            if (!string.IsNullOrEmpty(displayName))
                            {
                                innerElement.SetPropertyValue(BaseContentClass.PropertyDisplayName, displayName + " - copy");
                            }
                        }
                        // The result of Add is written back through SetPropertyValue. When the
                        // sequence has no item collection, a new collection holding just the clone
                        // is stored.
                        CollectionPropertyValue<DesignTimeContentObject> value = parentSequence.GetPropertyValue(Sequence.PropertyItems)?.Add(clone) ?? new CollectionPropertyValue<DesignTimeContentObject>(clone);
                        parentSequence.SetPropertyValue(Sequence.PropertyItems, value);
                    }
                }
                // The design-time content, with the clones in it, is saved back to persistent
                // form. If the result is not a PersistentContentModel, the original model stays
                // and the clones are discarded.
                var writer = new PersistentModelWriter(contentModel, null);
                var newModel = writer.SaveToPersistentModel() as PersistentContentModel;
                if (newModel != null)
                {
                    model = newModel;
                    if (timelineLayoutModel != null)
                    {
                        // Once the model has been replaced, the timeline layout list is reset to
                        // empty.
                        timelineLayoutModel.Layouts = new List<PersistentTimelineLayoutItem>();
                    }
                    // Only the new clones are converted to RGBW here; the originals remain RGB
                    // color effect items on the old group.
                    colorEffects = new List<PersistentContentObject>();
                    foreach (Guid id in newGroups)
                    {
                        PersistentContentObject newEffect = PersistentContentModelHelper.GetObject(model, id);
                        if (newEffect != null)
                        {
                            colorEffects.Add(newEffect);
                        }
                    }
                    foreach (RgbwGroupTransferInfo item2 in transferedGroups)
                    {
                        ConvertRgbwGroupsInContentObjects(item2.NewGroup.ID, model, colorEffects, referencingProperties);
                    }
                }
            }
            // Without scenes, the color-scene references collected so far are nulled and the
            // method returns. Both scene conversion and blended-effect repositioning are then
            // skipped.
            if (sceneModel?.Scenes == null)
            {
                foreach (PersistentContentObjectProperty unresolvedProperty in referencingProperties)
                {
                    unresolvedProperty.Value = null;
                }
                return;
            }
            // After scene conversion, every color and RGBW effect item is gathered again, whether
            // or not it was converted, so blended effects can be repositioned.
            ConvertLegacyRgbwGroups(model, layoutModel, sceneModel, legacyGroups, transferedGroups, referencingProperties);
            colorEffects = new List<PersistentContentObject>();
            colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, ColorEffect2DSequenceItem.Type.Identifier));
            colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, ColorEffect3DSequenceItem.Type.Identifier));
            colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, RgbwEffect2DSequenceItem.Type.Identifier));
            colorEffects.AddRange(PersistentContentModelHelper.GetObjectsOfType(model, RgbwEffect3DSequenceItem.Type.Identifier));
            ConvertBlendedEffects(model, colorEffects);
        }

        /// <summary>
        /// Converts only the given objects whose target equals the group ID. A 3D color effect item
        /// gets the 3D types, and every other item gets the 2D types.
        /// </summary>
        private static void ConvertRgbwGroupsInContentObjects(Guid groupID, PersistentContentModel model,
            IEnumerable<PersistentContentObject> contentObjects, ICollection<PersistentContentObjectProperty> referencingProperties)
        {
            foreach (PersistentContentObject contentObject in contentObjects)
            {
                string groupRef = PersistentContentModelHelper.GetProperty(contentObject, ChannelGroupEffectSequenceItem.PropertyTarget.Identifier)?.Value;
                if (groupID.ToString() != groupRef)
                {
                    continue;
                }
                if (contentObject.Type == ColorEffect3DSequenceItem.Type.Identifier)
                {
                    ConvertColorEffectsForRgbwGroup(model, contentObject, RgbwEffect3DSequenceItem.Type, RgbaChannelEffect.Type3D,
                        RgbwaChannelEffect.Type3D, BlendedColorEffect.Type3D, BlendedRgbwEffect.Type3D, ColorToRgbwEffect.Type3D,
                        referencingProperties);
                }
                else
                {
                    ConvertColorEffectsForRgbwGroup(model, contentObject, RgbwEffect2DSequenceItem.Type, RgbaChannelEffect.Type2D,
                        RgbwaChannelEffect.Type2D, BlendedColorEffect.Type2D, BlendedRgbwEffect.Type2D, ColorToRgbwEffect.Type2D,
                        referencingProperties);
                }
            }
        }

        private static void ConvertColorEffectsForRgbwGroup(PersistentContentModel model, PersistentContentObject effect,
            ContentObjectType rgbwSequenceItemType, ContentObjectType singleColorEffectType, ContentObjectType singleRgbwEffectType,
            ContentObjectType blendedColorEffectType, ContentObjectType blendedRgbwEffectType, ContentObjectType mappingType,
            ICollection<PersistentContentObjectProperty> referencingProperties)
        {
            // The sequence item is retyped first, so it becomes an RGBW item even when its effect
            // reference is missing or cannot be resolved.
            effect.Type = rgbwSequenceItemType.Identifier;
            string effectRef = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffectSequenceItem.PropertyEffect)?.Value;
            PersistentContentObject referencedContentObject = null;
            if (Guid.TryParse(effectRef, out Guid id))
            {
                referencedContentObject = PersistentContentModelHelper.GetObject(model, id);
            }
            if (referencedContentObject == null)
            {
                return;
            }
            // A single color effect is simply retyped. A blended effect is retyped and then has
            // its inner effect and blend method adjusted. Any other referenced type is left
            // unchanged.
            if (referencedContentObject.Type == singleColorEffectType.Identifier)
            {
                referencedContentObject.Type = singleRgbwEffectType.Identifier;
            }
            else if (referencedContentObject.Type == blendedColorEffectType.Identifier)
            {
                referencedContentObject.Type = blendedRgbwEffectType.Identifier;
                PersistentContentObjectProperty nameProperty = PersistentContentModelHelper.GetProperty(referencedContentObject, BlendedEffect.PropertyNameEffect);
                if (string.IsNullOrEmpty(nameProperty?.Value))
                {
                    // A blended effect with no inner effect keeps its blend method object
                    // unchanged.
                    return;
                }
                // An inner color scene is only recorded here; ConvertLegacyRgbwGroups later
                // retypes it to an RGBW scene effect. Any other inner effect is wrapped, and the
                // blended effect is pointed at the wrapper.
                bool isColorScene = false;
                if (Guid.TryParse(nameProperty.Value, out Guid sceneID))
                {
                    isColorScene = PersistentContentModelHelper.GetObject(model, sceneID)?.Type == SceneEffectTypes.ColorType.Identifier;
                }
                if (isColorScene)
                {
                    referencingProperties.Add(nameProperty);
                }
                else
                {
                    // wrap the referenced effect in a color to RGBW mapping
                    Guid newSceneId = Guid.NewGuid();
                    // The wrapper keeps the original inner effect reference and uses the
                    // calculated white channel mapping. Formula and offset take their initial
                    // values, and identifier and display name are empty.
                    model.ContentObjects.Add(new PersistentContentObject
                    {
                        ID = newSceneId,
                        Type = mappingType.Identifier,
                        Properties = new List<PersistentContentObjectProperty>
                        {
                            new PersistentContentObjectProperty
                            {
                                Name = ColorToRgbwEffect.PropertyNameEffect,
                                Value = nameProperty.Value
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = ColorToRgbwEffect.PropertyWhiteChannelMapping.Identifier,
                                Value = WhiteChannelMapping.Calculated.ToString()
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = ColorToRgbwEffect.PropertyFormula.Identifier,
                                Value = ColorToRgbwEffect.PropertyFormula.InitialValue
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = ColorToRgbwEffect.PropertyOffset.Identifier,
                                Value = ColorToRgbwEffect.PropertyOffset.InitialValue.ToString(CultureInfo.InvariantCulture)
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = BaseContentClass.PropertyIdentifier.Identifier,
                                Value = null
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = BaseContentClass.PropertyDisplayName.Identifier,
                                Value = null
                            },
                        }
                    });
                    nameProperty.Value = newSceneId.ToString();
                }
                // The blend mode property holds the ID of a separate blend method object, and that
                // object is retyped through blendMethodMapping.
                string blendModeString = PersistentContentModelHelper.GetProperty(referencedContentObject, BlendedEffect.PropertyNameBlendmode)?.Value;
                PersistentContentObject blendObj = null;
                if (Guid.TryParse(blendModeString, out Guid newBlendMode))
                {
                    blendObj = PersistentContentModelHelper.GetObject(model, newBlendMode);
                }
                if (blendObj == null)
                {
                    return;
                }
                // TryGetValue writes straight into blendObj.Type. On a miss the type becomes null
                // and is then set to the normal RGBW blend method, so any unmapped blend type ends
                // up as normal.
                if (!blendMethodMapping.TryGetValue(blendObj.Type, out blendObj.Type))
                {
                    blendObj.Type = NormalRgbwBlendMethod.Type.Identifier;
                }
            }
        }

        /// <summary>
        /// Converts scene data for both kinds of groups. It retypes the collected scene effects,
        /// converts legacy group scene levels in place, and splits each transferred group's scenes
        /// into an RGB part and a new RGBW copy.
        /// </summary>
        private static void ConvertLegacyRgbwGroups(PersistentContentModel model, PersistentLayoutModel layoutModel, PersistentSceneModel sceneModel,
            IEnumerable<RgbwGroupTransferInfo> legacyGroups, IEnumerable<RgbwGroupTransferInfo> newGroups, IEnumerable<PersistentContentObjectProperty> referencingProperties)
        {
            var rgbwContentIDs = new List<PersistentContentObject>();
            // Each referenced scene effect is retyped to an RGBW scene effect and kept, so its
            // scene reference can be moved to a split-off copy later.
            foreach (PersistentContentObjectProperty property in referencingProperties)
            {
                if (!Guid.TryParse(property.Value, out Guid id))
                {
                    continue;
                }
                PersistentContentObject contentObject = PersistentContentModelHelper.GetObject(model, id);
                if (contentObject == null)
                {
                    continue;
                }
                rgbwContentIDs.Add(contentObject);
                contentObject.Type = SceneEffectTypes.RgbwType.Identifier;
            }
            // For legacy groups, the whole scene content becomes an RGBW content scene and every
            // level is converted in place.
            foreach (RgbwGroupTransferInfo groupInfo in legacyGroups)
            {
                foreach (PersistentScene scene in sceneModel.Scenes.Where(s => s.Group == groupInfo.OldGroup.ID).ToList())
                {
                    PersistentContentObject contentObject = PersistentContentModelHelper.GetObject(model, scene.Content);
                    if (contentObject != null)
                    {
                        contentObject.Type = ContentSceneTypes.RgbwType.Identifier;
                        PersistentContentObjectProperty levels = PersistentContentModelHelper.GetProperty(contentObject, ContentScene.PropertyLevels.Identifier);
                        if (levels?.Values != null)
                        {
                            for (int j = 0; j < levels.Values.Count; j++)
                            {
                                levels.Values[j] = ConvertRgbColorToRgbw(levels.Values[j]);
                            }
                        }
                    }
                }
            }
            // These are the transferred groups. Each of their scenes is split by device kind.
            foreach (RgbwGroupTransferInfo groupInfo in newGroups)
            {
                // ToList takes a snapshot, because new scenes are added to sceneModel.Scenes
                // inside this loop.
                foreach (PersistentScene scene in sceneModel.Scenes.Where(s => s.Group == groupInfo.OldGroup.ID).ToList())
                {
                    PersistentContentObject contentObject = PersistentContentModelHelper.GetObject(model, scene.Content);
                    if (contentObject == null)
                    {
                        continue;
                    }
                    PersistentContentObjectProperty levels = PersistentContentModelHelper.GetProperty(contentObject, ContentScene.PropertyLevels.Identifier);
                    PersistentContentObjectProperty posProperty = PersistentContentModelHelper.GetProperty(contentObject, ContentScene.PropertyFunctionPositions.Identifier);
                    PersistentContentObjectProperty sizeProperty = PersistentContentModelHelper.GetProperty(contentObject, ContentScene.PropertyFunctionSizes.Identifier);
                    string oldName = PersistentContentModelHelper.GetProperty(contentObject, BaseContentClass.PropertyIdentifier.Identifier)?.Value;
                    string oldDisplayName = PersistentContentModelHelper.GetProperty(contentObject, BaseContentClass.PropertyDisplayName.Identifier)?.Value;
                    // A scene is skipped unchanged unless it has exactly one level per layout
                    // item. This check comes before the positions and sizes are cleared.
                    if (levels?.Values == null || levels.Values.Count != groupInfo.IsRgbwByGroupIndex.Count)
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(oldName))
                    {
                        oldName += "_Copy";
                    }
                    if (!string.IsNullOrEmpty(oldDisplayName))
                    {
                        oldDisplayName += " - copy";
                    }
                    // The original scene loses its function positions and sizes, and the new
                    // content starts with empty ones.
                    if (posProperty != null)
                    {
                        posProperty.Values = null;
                    }
                    if (sizeProperty != null)
                    {
                        sizeProperty.Values = null;
                    }
                    Guid newSceneContentId = Guid.NewGuid();
                    var newLevels = new PersistentContentObjectProperty
                    {
                        Name = ContentScene.PropertyLevels.Identifier,
                        Values = new List<string>()
                    };
                    var newPos = new PersistentContentObjectProperty
                    {
                        Name = ContentScene.PropertyFunctionPositions.Identifier
                    };
                    var newSize = new PersistentContentObjectProperty
                    {
                        Name = ContentScene.PropertyFunctionSizes.Identifier
                    };
                    model.ContentObjects.Add(new PersistentContentObject
                    {
                        ID = newSceneContentId,
                        Type = ContentSceneTypes.RgbwType.Identifier,
                        Properties = new List<PersistentContentObjectProperty>
                        {
                            newLevels,
                            newPos,
                            newSize,
                            new PersistentContentObjectProperty
                            {
                                Name = BaseContentClass.PropertyIdentifier.Identifier,
                                Value = oldName
                            },
                            new PersistentContentObjectProperty
                            {
                                Name = BaseContentClass.PropertyDisplayName.Identifier,
                                Value = oldDisplayName
                            }
                        }
                    });
                    // With flags [true, false, true] and levels [L0, L1, L2], the new content gets
                    // the RGBW conversions of L0 and L2. The loop below then leaves [L1] in the
                    // original.
                    for (int i = 0; i < groupInfo.IsRgbwByGroupIndex.Count; i++)
                    {
                        if (!groupInfo.IsRgbwByGroupIndex[i])
                        {
                            continue;
                        }
                        newLevels.Values.Add(ConvertRgbColorToRgbw(levels.Values[i]));
                    }
                    // Removal runs from the end so that earlier indices stay valid while items are
                    // removed.
                    for (int i = groupInfo.IsRgbwByGroupIndex.Count - 1; i >= 0; i--)
                    {
                        if (!groupInfo.IsRgbwByGroupIndex[i])
                        {
                            continue;
                        }
                        levels.Values.RemoveAt(i);
                    }
                    // Scene effects that referenced the original content are repointed to the new
                    // RGBW content.
                    foreach (PersistentContentObject rgbwContentObject in rgbwContentIDs)
                    {
                        PersistentContentObjectProperty effectScene = PersistentContentModelHelper.GetProperty(rgbwContentObject, SceneEffect.PropertyNameScene);
                        if (effectScene != null && effectScene.Value == contentObject.ID.ToString())
                        {
                            effectScene.Value = newSceneContentId.ToString();
                        }
                    }
                    // The copy belongs to the new group. Its touched devices are filtered to RGBW
                    // devices, and the original scene's list is not changed.
                    sceneModel.Scenes.Add(new PersistentScene
                    {
                        Name = scene.Name + " - copy",
                        Group = groupInfo.NewGroup.ID,
                        Content = newSceneContentId,
                        TouchedDevices = scene.TouchedDevices.Where(id => layoutModel.RgbwItems.Contains(id)).ToList()
                    });
                }
            }
        }

        /// <summary>
        /// For color and RGBW effect items whose blended effect points at a color or RGBW scene,
        /// resets placement to cover the whole target group. Groups are resolved through the device
        /// layout field.
        /// </summary>
        private void ConvertBlendedEffects(PersistentContentModel model, IEnumerable<PersistentContentObject> colorEffects)
        {
            foreach (PersistentContentObject effect in colorEffects)
            {
                string groupRef = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffectSequenceItem.PropertyTarget.Identifier)?.Value;
                string effectRef = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffectSequenceItem.PropertyEffect)?.Value;
                PersistentContentObject effectContentObject = null;
                if (Guid.TryParse(effectRef, out Guid id))
                {
                    effectContentObject = PersistentContentModelHelper.GetObject(model, id);
                }
                if (effectContentObject == null)
                {
                    continue;
                }
                // The inner effect property is read from whatever object the item references,
                // without checking that it is a blended effect.
                PersistentContentObjectProperty effectProperty = PersistentContentModelHelper.GetProperty(effectContentObject, BlendedEffect.PropertyNameEffect);
                if (string.IsNullOrEmpty(effectProperty?.Value))
                {
                    continue;
                }
                if (!Guid.TryParse(effectProperty.Value, out Guid sceneID))
                {
                    continue;
                }
                string sceneType = PersistentContentModelHelper.GetObject(model, sceneID)?.Type;
                if (sceneType != SceneEffectTypes.ColorType.Identifier && sceneType != SceneEffectTypes.RgbwType.Identifier)
                {
                    continue;
                }
                // Searches every layout for a group whose ID string matches the item's target, and
                // stops at the first match.
                LayoutGroup group = null;
                foreach (Layout layout in layoutModel.Layouts)
                {
                    foreach (LayoutGroup item in layout.Groups)
                    {
                        if (item.ID.ToString() == groupRef)
                        {
                            group = item;
                            break;
                        }
                    }
                    if (group != null)
                    {
                        break;
                    }
                }
                if (group == null)
                {
                    continue;
                }
                if (group.Layout.Dimensions == 2)
                {
                    // For example, a box with Left 0, Bottom 0, Width 4 and Height 2 gives size
                    // "(4 2)", centre "(2 1)" and angle "(0)".
                    Rect2D bbox = group.Layout.GetFullBoundingBox2D(group.Items);
                    // Degenerate groups with zero width or height are left untouched.
                    if (bbox.Width <= 0 || bbox.Height <= 0)
                    {
                        continue;
                    }
                    var size = new Vector2D(bbox.Width, bbox.Height);
                    var position = new Vector2D(bbox.Left, bbox.Bottom) + size / 2.0;
                    PersistentContentObjectProperty posProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect2DSequenceItem.PropertyPosition.Identifier);
                    PersistentContentObjectProperty sizeProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect2DSequenceItem.PropertySize.Identifier);
                    PersistentContentObjectProperty orientationProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect2DSequenceItem.PropertyAngle.Identifier);
                    if (posProperty != null)
                    {
                        posProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0} {1})", position.X, position.Y);
                    }
                    if (sizeProperty != null)
                    {
                        sizeProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0} {1})", size.X, size.Y);
                    }
                    if (orientationProperty != null)
                    {
                        orientationProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0})", 0.0);
                    }
                }
                else if (group.Layout.Dimensions == 3)
                {
                    // Same as the 2D case, with the centre taken from Left, Bottom and Back plus
                    // half the size. Pan, tilt and roll are all reset to zero.
                    Cube3D bbox = group.Layout.GetFullBoundingBox3D(group.Items);
                    if (bbox.SizeX <= 0 || bbox.SizeY <= 0 || bbox.SizeZ <= 0)
                    {
                        continue;
                    }
                    var size = new Vector3D(bbox.SizeX, bbox.SizeY, bbox.SizeZ);
                    var position = new Vector3D(bbox.Left, bbox.Bottom, bbox.Back) + size / 2.0;
                    PersistentContentObjectProperty posProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect3DSequenceItem.PropertyPosition.Identifier);
                    PersistentContentObjectProperty sizeProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect3DSequenceItem.PropertySize.Identifier);
                    PersistentContentObjectProperty panProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect3DSequenceItem.PropertyPan.Identifier);
                    PersistentContentObjectProperty tiltProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect3DSequenceItem.PropertyTilt.Identifier);
                    PersistentContentObjectProperty rollProperty = PersistentContentModelHelper.GetProperty(effect, ChannelGroupEffect3DSequenceItem.PropertyRoll.Identifier);
                    if (posProperty != null)
                    {
                        posProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0} {1} {2})", position.X, position.Y, position.Z);
                    }
                    if (sizeProperty != null)
                    {
                        sizeProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0} {1} {2})", size.X, size.Y, size.Z);
                    }
                    if (panProperty != null)
                    {
                        panProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0})", 0.0);
                    }
                    if (tiltProperty != null)
                    {
                        tiltProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0})", 0.0);
                    }
                    if (rollProperty != null)
                    {
                        rollProperty.Value = string.Format(CultureInfo.InvariantCulture, "({0})", 0.0);
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies R, G and B by alpha, takes white as the smallest of 1 and the three channels,
        /// and subtracts a third of white from each channel. For example, R 0.6, G 0.9, B 0.3 and A
        /// 1 give white 0.3 and output about "((), 0.5, 0.8, 0.2, 0.3, 1)", with the original alpha
        /// last.
        /// </summary>
        private static string ConvertRgbColorToRgbw(string color)
        {
            PhotoColor RGBColor;
            PhotoColor.TryParse(color, CultureInfo.InvariantCulture, out RGBColor);
            float alpha = RGBColor.A;
            float redchannel = RGBColor.R * alpha;
            float greenchannel = RGBColor.G * alpha;
            float bluechannel = RGBColor.B * alpha;
            float whitechannel = 1;
            whitechannel = Math.Min(whitechannel, redchannel);
            whitechannel = Math.Min(whitechannel, greenchannel);
            whitechannel = Math.Min(whitechannel, bluechannel);
            return string.Format(CultureInfo.InvariantCulture, "((), {0}, {1}, {2}, {3}, {4})", redchannel - ((whitechannel * 1) / 3f), greenchannel - ((whitechannel * 1) / 3f),
                    bluechannel - ((whitechannel * 1) / 3f), whitechannel * 1, RGBColor.A);
        }

        // Orders sequence items by their position within the sequence that holds them.
        private sealed class SequenceItemComparer
        {
            /// <summary>
            /// Sequences searched by Compare; this must be assigned before sorting.
            /// </summary>
            public ReadOnlyCollection<DesignTimeContentObject> ContentObjects;

            // Sorts color effects according to their position in the sequence where they are referenced.
            public int Compare(DesignTimeContentObject x, DesignTimeContentObject y)
            {
                // Each item is located by scanning every sequence's Items. When both are in the
                // same sequence the index difference is returned; for example, indices 3 and 1
                // give 2, so y sorts first. Items in different sequences return -1, and two items
                // found nowhere compare as 0.
                DesignTimeContentObject xSeq = null;
                DesignTimeContentObject ySeq = null;
                int xIndex = -1;
                int yIndex = -1;
                foreach (DesignTimeContentObject contentObject in ContentObjects)
                {
                    CollectionPropertyValue<DesignTimeContentObject> items = contentObject.GetPropertyValue(Sequence.PropertyItems);
                    if (items != null)
                    {
                        int tmpIndex;
                        if ((tmpIndex = items.IndexOf(x)) > -1)
                        {
                            xSeq = contentObject;
                            xIndex = tmpIndex;
                        }
                        if ((tmpIndex = items.IndexOf(y)) > -1)
                        {
                            ySeq = contentObject;
                            yIndex = tmpIndex;
                        }
                    }
                }
                if (xSeq != ySeq)
                {
                    return -1;
                }
                return xIndex - yIndex;
            }
        }
    }
}
