/*
 * Upgrades a version-2 persisted content model to version 3, adjusting the layout, scene and
 * timeline-layout models passed alongside it along the way. UpdateModel first strips a leading
 * "__" from ActionPad target names. It then hands off to MigrateRgbwEffects, which turns color
 * effects aimed at RGBW fader groups into RGBW effects, either in place or, for mixed RGB/RGBW
 * groups, by cloning them onto a new group through a design-time round trip. Next,
 * MigrateEffectModesAndScenes retypes or splits the scenes those effects use. Last,
 * CenterSceneEffectsOnGroups fits scene-driven effects to their group's bounding box. All of this
 * mutates the persistent objects in place, so the order of these steps matters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Torverex.Base.Data.Arrangement;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.ColorIntensityMapping;
using Torverex.Content.Model.RgbwColorMapping;
using Torverex.Content.Model.RgbwEffects.BlendMethods;
using Torverex.Content.Model.RgbwEffects.Effects;
using Torverex.Content.Model.RgbwIntensityMapping;
using Torverex.Content.Model.Scenes;
using Torverex.Content.Model.Sequencer;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.SceneModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Registered as an IPersistentModelUpdater for PersistentContentModel; it declares a single
    /// supported source version, 2, and always produces version 3.
    /// </summary>
    internal sealed class ContentModelUpdater : IPersistentModelUpdater
    {
        /// <summary>
        /// Runtime layout, not the persistent one, used only by CenterSceneEffectsOnGroups to
        /// resolve group IDs to real layout groups with geometry.
        /// </summary>
        private readonly Torverex.Devices.Arrangement.LayoutModel _layoutModel;
        /// <summary>
        /// Content object types handed to PersistentModelReader when the content model is loaded
        /// into design-time objects for cloning.
        /// </summary>
        private readonly IEnumerable<ContentObjectType> _contentObjectTypes;

        public ContentModelUpdater(Torverex.Devices.Arrangement.LayoutModel layoutModel, IEnumerable<ContentObjectType> contentObjectTypes)
        {
            _layoutModel = layoutModel;
            _contentObjectTypes = contentObjectTypes;
        }

        /// <summary>
        /// Maps a color blend method type identifier to its RGBW counterpart; it holds thirteen
        /// pairs and is keyed by the type string stored on the persisted blend object.
        /// ProcessColorEffect falls back to the normal RGBW blend method for identifiers not listed
        /// here.
        /// </summary>
        private static readonly Dictionary<string, string> MapBlendModesColorToRgbw = new Dictionary<string, string>
        {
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

        public Type GetPersistentModelType()
        {
            return typeof(PersistentContentModel);
        }

        /// <summary>
        /// The updater chain may only call UpdateModel with models of version 2; any other version
        /// is passed through untouched by UpdateModel itself.
        /// </summary>
        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 2 }.AsReadOnly();
        }

        /// <summary>
        /// Works in place on the given model and returns it, unless MigrateRgbwEffects replaced it
        /// with a freshly written model, in which case that replacement is returned. allModels is
        /// searched for the first layout, scene and timeline-layout model; without a layout model
        /// only the version bump and the target-name cleanup happen.
        /// </summary>
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var previousContentModel = previousModel as PersistentContentModel;
            // Models of the wrong type or version come back as the same instance, so calling this
            // twice on one model is harmless.
            if (previousContentModel == null || previousModel.Version != 2)
            {
                return previousModel;
            }

            // update version
            previousContentModel.Version = 3;

            // remove wildcard targets from ActionPad controls
            for (int i = 0; i < previousContentModel.ContentObjects.Count; i++)
            {
                // Only labels, buttons and toggle buttons are touched; every other content object
                // keeps its properties as they are.
                PersistentContentObject persistentContentObject = previousContentModel.ContentObjects[i];
                if (persistentContentObject.Type == ApLabel.Type.Identifier || persistentContentObject.Type == ApButton.Type.Identifier || persistentContentObject.Type == ApToggleButton.Type.Identifier)
                {
                    for (int j = 0; j < persistentContentObject.Properties.Count; j++)
                    {
                        var persistentContentObjectProperty = persistentContentObject.Properties[j];
                        // Property names are compared ordinally and with case sensitivity, so only
                        // an exact "TargetName" property is rewritten.
                        if (persistentContentObjectProperty.Name == "TargetName")
                        {
                            string value = persistentContentObjectProperty.Value;
                            // Null values are skipped. The ignore-case flag has no effect on
                            // underscores, so this is a plain prefix check.
                            if (value != null && value.StartsWith("__", StringComparison.OrdinalIgnoreCase))
                            {
                                // Exactly one prefix is removed: "__Stage" becomes "Stage", while
                                // "____Stage" becomes "__Stage".
                                persistentContentObjectProperty.Value = value.Remove(0, "__".Length);
                            }
                        }
                    }
                }
            }

            // migrate RGBW groups and RGBW effects
            PersistentLayoutModel layoutModel = allModels.OfType<PersistentLayoutModel>().FirstOrDefault();
            // The scene and timeline-layout models may be null; MigrateRgbwEffects checks both
            // before using them.
            PersistentSceneModel sceneModel = allModels.OfType<PersistentSceneModel>().FirstOrDefault();
            PersistentTimelineLayoutModel timelineLayoutModel = allModels.OfType<PersistentTimelineLayoutModel>().FirstOrDefault();
            // Passed by ref because the RGBW-group path can replace the whole content model with a
            // newly written one, which must then be what this method returns.
            MigrateRgbwEffects(ref previousContentModel, layoutModel, sceneModel, timelineLayoutModel);

            // Either the original instance, updated in place, or the replacement written by
            // MigrateRgbwEffects.
            return previousContentModel;
        }

        /*
         *
         * RgbwEffects
         * 
         */
        private void MigrateRgbwEffects(ref PersistentContentModel contentModel, PersistentLayoutModel layoutModel, PersistentSceneModel sceneModel, PersistentTimelineLayoutModel timelineLayoutModel)
        {
            // With no persistent layout there is no group information at all, so effects, scenes
            // and timeline layouts stay unchanged.
            if (layoutModel == null)
            {
                return;
            }

            // Each entry pairs an old group with an optional new group. An entry with a new group
            // goes to the clone path; an entry without one is only kept if its old group belongs
            // to the RGBW fader class, and then its effects are converted in place.
            RgbwGroupTransferInfo[] rgbwMigrationInfo = layoutModel.RgbwMigrationInfo;
            var simpleFaderGroupTransferInfos = new List<RgbwGroupTransferInfo>();
            var rgbwFaderGroupTransferInfos = new List<RgbwGroupTransferInfo>();

            // A null migration array just means no entries; the wildcard-group scan below can
            // still add clone-path entries.
            if (rgbwMigrationInfo != null)
            {
                for (int i = 0; i < rgbwMigrationInfo.Length; i++)
                {
                    // NewGroup is tested first, so OldGroup is only read for entries without a new
                    // group.
                    if (rgbwMigrationInfo[i].NewGroup != null)
                    {
                        rgbwFaderGroupTransferInfos.Add(rgbwMigrationInfo[i]);
                    }
                    else if (rgbwMigrationInfo[i].OldGroup.FunctionClass == RgbwFaderFuncSpec.Class.Name)
                    {
                        simpleFaderGroupTransferInfos.Add(rgbwMigrationInfo[i]);
                    }
                }
            }

            // Each layout can add at most one extra clone-path entry, built from its first
            // wildcard RGBW fader group and its first wildcard RGB fader group.
            foreach (var layout in layoutModel.Layouts)
            {
                PersistentLayoutGroup rgbwGroup = layout.Groups.FirstOrDefault(g => g.IsWildcardGroup && g.FunctionClass == RgbwFaderFuncSpec.Class.Name);
                PersistentLayoutGroup rgbGroup = layout.Groups.FirstOrDefault(g => g.IsWildcardGroup && g.FunctionClass == RgbFaderFuncSpec.Class.Name);

                // create new groups for all fader groups that contain rgbw devices
                if (rgbwGroup != null && rgbGroup != null)
                {
                    // One flag per layout item, in layout.Items order, marking whether the item's
                    // device is among the layout model's RGBW items. MigrateEffectModesAndScenes
                    // later uses these flags index by index to split scene positions, so the order
                    // must match the scene's Positions list.
                    List<bool> isGroupRgbw = new List<bool>();
                    for (int i = 0; i < layout.Items.Count; i++)
                    {
                        var layoutItem = layout.Items[i];
                        isGroupRgbw.Add(layoutModel.RgbwItems.Contains(layoutItem.Device));
                    }
                    // The RGB wildcard group acts as the source and the RGBW wildcard group as the
                    // target, so effects on the RGB group get an RGBW clone.
                    rgbwFaderGroupTransferInfos.Add(new RgbwGroupTransferInfo { OldGroup = rgbGroup, NewGroup = rgbwGroup, IsRgbwByGroupIndex = isGroupRgbw });
                }
            }

            // Collects the blended-effect properties that point at color scene effects. Their
            // scene objects are retyped later, or the properties are cleared to null whenever
            // scene migration cannot run.
            var effectProperties = new List<PersistentContentObjectProperty>();
            List<PersistentContentObject> potentiallyAffectedEffects = new List<PersistentContentObject>();
            
            // The in-place path converts every 2D and 3D color effect sequence item whose target
            // equals an old group ID; no clones are made.
            if (simpleFaderGroupTransferInfos.Count > 0)
            {
                potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(ColorEffect2DSequenceItem.Type.Identifier));   
                potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(ColorEffect3DSequenceItem.Type.Identifier));

                foreach (var simpleFaderGroupTransferInfo in simpleFaderGroupTransferInfos)
                {
                    ProcessSimpleFaderGroup(simpleFaderGroupTransferInfo.OldGroup.ID, contentModel, potentiallyAffectedEffects, effectProperties);
                }
            }

            // The clone path: the content model is loaded into design-time objects so effects can
            // be deep-cloned with their referenced objects and added to sequences, and is then
            // written back out.
            if (rgbwFaderGroupTransferInfos.Count > 0)
            {
                // Adjust references
                ProperContentComparer comp = new ProperContentComparer();
                // The empty list here is replaced further down, once loading has succeeded.
                List<DesignTimeContentObject> effects = new List<DesignTimeContentObject>();
                // The content container is created with an empty name and serves only as a
                // workspace for this conversion.
                DesignTimeContent content = new DesignTimeContent("");
                var reader = new PersistentModelReader(content, _contentObjectTypes);
                // If loading fails, the collected scene properties are cleared to null and the
                // method returns. Scene migration and centering are then skipped, and the sequence
                // cloning never happens.
                if(!reader.LoadFromPersistentModel(contentModel))
                {
                    foreach (var effectProperty in effectProperties)
                    {
                        effectProperty.Value = null;
                    }
                    return;
                }

                // Only the original effects gathered here are iterated below; clones added to
                // sequences later are not in this list, so no clone is cloned again.
                effects = new List<DesignTimeContentObject>();
                effects.AddRange(content.GetElementsByClass(ColorEffect2DSequenceItem.Class));
                effects.AddRange(content.GetElementsByClass(ColorEffect3DSequenceItem.Class));
                // The comparer needs the sequence list to rank effects by their sequence position
                // and their index within it.
                comp.sequences = content.GetElementsByClass(Sequence.Class);
                // Sorting makes clones get appended in the same order the originals run. For
                // example, an effect at index 2 of the first sequence is handled before one at
                // index 0 of the second.
                effects.Sort(comp.Compare);
                // IDs of the clones, used after writing to find the persisted clone objects so
                // they can be converted to RGBW effects.
                var newIDs = new List<Guid>();
                // An effect that targets an old group shared by several entries is cloned once for
                // each entry.
                foreach (var rgbwFaderGroupTransferInfo in rgbwFaderGroupTransferInfos)
                {
                    foreach (var effect in effects)
                    {
                        // The match is an exact string comparison against the Guid's default
                        // hyphenated lowercase form.
                        if (effect.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget) == rgbwFaderGroupTransferInfo.OldGroup.ID.ToString())
                        {
                            // Rebuilt for every matching effect. It maps each scene content ID to
                            // itself and is passed to CreateDeepClone along with the effect.
                            Dictionary<Guid, Guid> sceneDict = new Dictionary<Guid, Guid>();
                            if (sceneModel != null)
                            {
                                foreach (var scene in sceneModel.Scenes)
                                {
                                    sceneDict.Add(scene.Content, scene.Content);
                                }
                            }
                            // Finds the first sequence whose items contain the effect. An effect
                            // that sits in no sequence is not cloned at all.
                            DesignTimeContentObject seqContainingEffect = null;
                            foreach (var seq in comp.sequences)
                            {
                                var seqItems = seq.GetPropertyValue(Sequence.PropertyItems);
                                if (seqItems != null && seqItems.Contains(effect))
                                {
                                    seqContainingEffect = seq;
                                    break;
                                }
                            }

                            if (seqContainingEffect != null)
                            {
                                // origClonedMap relates each original object in the cloned graph
                                // to its copy; its values are renamed below.
                                DesignTimeContentObject clone = content.CreateDeepClone(effect, out var origClonedMap, sceneDict, null);

                                // Only the clone is retargeted; the original stays on the old
                                // group, so both groups end up with their own effect.
                                clone.SetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget, rgbwFaderGroupTransferInfo.NewGroup.ID.ToString());
                                newIDs.Add(clone.ID);

                                // Objects with an identifier get " Copy" added, and objects with a
                                // display name get the full-width bracketed Copy suffix, which
                                // keeps them apart from the originals.
                                foreach (var doClone in origClonedMap.Values)
                                {
                                    // Also, we don't care about objects that don't have an identifier (not to be confused with 'null')
                                    string identifier = doClone.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                                    if (!string.IsNullOrEmpty(identifier))
                                    {
                                        doClone.SetPropertyValue(BaseContentClass.PropertyIdentifier, identifier + " Copy");
                                    }
                                    string displayName = doClone.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                                    if (!string.IsNullOrEmpty(displayName))
                                    {
                                        doClone.SetPropertyValue(BaseContentClass.PropertyDisplayName, displayName + " \uFF08Copy\uFF09");
                                    }
                                }

                                // The result of Add is written back through SetPropertyValue, so
                                // the new collection value is what gets stored. A sequence without
                                // an items collection gets a new one holding only the clone.
                                var seqItems = seqContainingEffect.GetPropertyValue(Sequence.PropertyItems)?.Add(clone) ?? new CollectionPropertyValue<DesignTimeContentObject>(clone);
                                seqContainingEffect.SetPropertyValue(Sequence.PropertyItems, seqItems);
                            }
                        }
                    }
                }

                // Serializes the whole design-time content, clones included, into a new persistent
                // model.
                var writer = new PersistentModelWriter(content, null);
                // If the writer does not produce a content model, contentModel keeps pointing at
                // the previously loaded model, and the clones are not carried over.
                if(writer.SaveToPersistentModel() is PersistentContentModel newContentModel)
                {
                    // Through the ref parameter this also changes what UpdateModel returns. Every
                    // later step below works on this new model.
                    contentModel = newContentModel;
                    if (timelineLayoutModel != null)
                    {
                        // Timeline layouts are reset to an empty list once the content has been
                        // rewritten.
                        timelineLayoutModel.Layouts = new List<PersistentTimelineLayoutItem>();
                    }

                    // Clone IDs that can't be found in the written model are skipped.
                    var newObjects = new List<PersistentContentObject>();

                    foreach (var newId in newIDs)
                    {
                        var newContentObj = contentModel.GetContentObject(newId);
                        if (newContentObj != null)
                        {
                            newObjects.Add(newContentObj);
                        }
                    }

                    // Only the persisted clones are given to ProcessSimpleFaderGroup, and each is
                    // matched against its new group ID, so originals on the old groups stay color
                    // effects.
                    foreach (var rgbwFaderGroupTransferInfo in rgbwFaderGroupTransferInfos)
                    {
                        ProcessSimpleFaderGroup(rgbwFaderGroupTransferInfo.NewGroup.ID, contentModel, newObjects, effectProperties);
                    }
                }
            }

            // Without scenes there is nothing to retype, so every collected scene reference is
            // cleared to null. This leaves the affected blended effects without an inner effect.
            if (sceneModel?.Scenes == null)
            {
                foreach (var effectProperty in effectProperties)
                {
                    effectProperty.Value = null;
                }
                return;
            }

            // Runs after all effect conversions so that effectProperties holds every scene
            // reference found by both paths.
            MigrateEffectModesAndScenes(contentModel, layoutModel, sceneModel, simpleFaderGroupTransferInfos, rgbwFaderGroupTransferInfos, effectProperties);

            // Rebuilt from the current model because contentModel may have been replaced and
            // effects retyped; both color and RGBW sequence items are included.
            potentiallyAffectedEffects = new List<PersistentContentObject>();
            potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(ColorEffect2DSequenceItem.Type.Identifier));
            potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(ColorEffect3DSequenceItem.Type.Identifier));
            potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(RgbwEffect2DSequenceItem.Type.Identifier));
            potentiallyAffectedEffects.AddRange(contentModel.GetContentObjectsOfType(RgbwEffect3DSequenceItem.Type.Identifier));

            CenterSceneEffectsOnGroups(contentModel, potentiallyAffectedEffects);
        }

        /// <summary>
        /// Converts every effect in the given set whose Target property equals groupId as a string.
        /// Anything that is not a 3D color sequence item is treated as 2D, including clones found
        /// by ID.
        /// </summary>
        private static void ProcessSimpleFaderGroup(Guid groupId, PersistentContentModel contentModel, IEnumerable<PersistentContentObject> potentiallyAffectedEffects, ICollection<PersistentContentObjectProperty> outAffectedEffectProperties)
        {
            foreach (PersistentContentObject potentiallyAffectedEffect in potentiallyAffectedEffects)
            {
                // does this use the faders group?
                PersistentContentObjectProperty targetProperty = potentiallyAffectedEffect.GetProperty(ChannelGroupEffectSequenceItem.PropertyTarget.Identifier);
                string productEffectValue = targetProperty?.Value;
                // An effect with no Target property or a null value never matches, because a Guid
                // string is never null.
                if (groupId.ToString() != productEffectValue)
                {
                    continue;
                }

                if (potentiallyAffectedEffect.Type == ColorEffect3DSequenceItem.Type.Identifier)
                {
                    ProcessColorEffect(contentModel, potentiallyAffectedEffect, RgbwEffect3DSequenceItem.Type, RgbaChannelEffect.Type3D, RgbwaChannelEffect.Type3D, BlendedColorEffect.Type3D, BlendedRgbwEffect.Type3D, ColorToRgbwEffect.Type3D, outAffectedEffectProperties);
                }
                else
                {
                    ProcessColorEffect(contentModel, potentiallyAffectedEffect, RgbwEffect2DSequenceItem.Type, RgbaChannelEffect.Type2D, RgbwaChannelEffect.Type2D, BlendedColorEffect.Type2D, BlendedRgbwEffect.Type2D, ColorToRgbwEffect.Type2D, outAffectedEffectProperties);
                }
            }
        }

        /// <summary>
        /// Retypes one effect item to the given RGBW type and adjusts the effect it references. For
        /// a channel effect, only the type is swapped. For a blended effect, its type is swapped,
        /// its inner effect is either recorded as a scene or wrapped in a color-to-RGBW converter,
        /// and its blend method is remapped. The parameter names do not describe every argument;
        /// the caller passes the two channel types as color2DType and rgba2DType.
        /// </summary>
        private static void ProcessColorEffect(PersistentContentModel contentModel,
            PersistentContentObject potentiallyAffectedEffect,
            ContentObjectType rgbwEffectType,
            ContentObjectType color2DType,
            ContentObjectType rgba2DType,
            ContentObjectType blendedColor2DType,
            ContentObjectType blendedRgba2DType,
            ContentObjectType colorToRgbwEffectType,
            ICollection<PersistentContentObjectProperty> outAffectedEffectProperties)
        {
            // 1. replace the color effect with an rgbw effect
            potentiallyAffectedEffect.Type = rgbwEffectType.Identifier;

            // 2. if the color effect targeted a RGBA mapped effect, switch to an RGBWA effect
            PersistentContentObjectProperty effectReference = potentiallyAffectedEffect.GetProperty(ChannelGroupEffectSequenceItem.PropertyEffect);
            // An unparseable or missing Effect reference leaves referencedEffect null, so only the
            // sequence item's type changes.
            Guid effectReferenceGuid;
            PersistentContentObject referencedEffect = null;
            if (Guid.TryParse(effectReference?.Value, out effectReferenceGuid))
            {
                referencedEffect = contentModel.GetContentObject(effectReferenceGuid);
            }
            // Types that are neither the channel type nor the blended color type are left as they
            // are.
            if (referencedEffect != null)
            {
                if (referencedEffect.Type == color2DType.Identifier)
                {
                    referencedEffect.Type = rgba2DType.Identifier;
                    return;
                }

                // 3. if it references a blended effect, make sure the scenes converted to scenes that are still valid
                if (referencedEffect.Type == blendedColor2DType.Identifier)
                {
                    // The blended effect is retyped before its inner reference is checked, so it
                    // changes even when the early return below happens.
                    referencedEffect.Type = blendedRgba2DType.Identifier;
                    PersistentContentObjectProperty blendedProperty = referencedEffect.GetProperty(BlendedEffect.PropertyNameEffect);
                    // An empty inner-effect reference returns early, so the blend method of such
                    // an effect is not remapped.
                    if (string.IsNullOrEmpty(blendedProperty?.Value))
                    {
                        return;
                    }
                    // A color scene effect is not wrapped. Its property is recorded so
                    // MigrateEffectModesAndScenes can retype the scene object itself to RGBW.
                    if (Guid.TryParse(blendedProperty.Value, out var blendedPropertyValueId) && contentModel.GetContentObject(blendedPropertyValueId)?.Type == SceneEffectTypes.ColorType.Identifier)
                    {
                        // This is (for now) a scene; it has to be converted
                        outAffectedEffectProperties.Add(blendedProperty);
                    }
                    else
                    {
                        // We need to wrap the color effect in a colorToRgbwEffect
                        Guid sceneConversionEffectId = Guid.NewGuid();
                        // Any other inner value, including one that is not a Guid, is wrapped in a
                        // new color-to-RGBW effect that points at the old value. Its remaining
                        // properties take fixed or initial values, and its identifier and name
                        // stay null.
                        contentModel.ContentObjects.Add(new PersistentContentObject
                        {
                            ID = sceneConversionEffectId,
                            Type = colorToRgbwEffectType.Identifier,
                            Properties = new List<PersistentContentObjectProperty>
                            {
                                new PersistentContentObjectProperty
                                {
                                    // The converter inherits the original inner reference string
                                    // unchanged, so the old color effect remains in the model, now
                                    // behind the converter.
                                    Name = ColorToRgbwEffect.PropertyNameEffect,
                                    Value = blendedProperty.Value
                                },
                                new PersistentContentObjectProperty
                                {
                                    Name = ColorToRgbwEffect.PropertyWhiteChannelMapping.Identifier,
                                    Value = WhiteChannelMapping.Extraction2.ToString()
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
                                }
                            }
                        });
                        // The blended effect now points at the converter. The converter is added
                        // to ContentObjects only, not to any sequence.
                        blendedProperty.Value = sceneConversionEffectId.ToString();
                    }

                    // 4. if it references a blend method, replace the color blend method with an equivalent rgbw blend method
                    string blendmodePropertyValue = referencedEffect.GetProperty(BlendedEffect.PropertyNameBlendmode)?.Value;
                    // A missing or unparseable blend mode leaves the blend method object
                    // untouched.
                    PersistentContentObject blendObject = null;
                    if (Guid.TryParse(blendmodePropertyValue, out Guid blendObjectId))
                    {
                        blendObject = contentModel.GetContentObject(blendObjectId);
                    }
                    if (blendObject != null)
                    {
                        // TryGetValue writes straight into the object's Type field, which gets
                        // null on a miss. The fallback below then overwrites that null with the
                        // normal RGBW blend method.
                        if (!MapBlendModesColorToRgbw.TryGetValue(blendObject.Type, out blendObject.Type))
                        {
                            blendObject.Type = NormalRgbwBlendMethod.Type.Identifier;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes the scene side of the migration in three passes. The first retypes the
        /// recorded scene effects to RGBW scene effects. The second retypes every scene of an
        /// in-place group and converts its position colors. The third splits each scene of a
        /// clone-path group into an RGB part and a new RGBW part. The third pass depends on the
        /// first, because only the scene effects gathered there are repointed to the new scenes.
        /// </summary>
        private static void MigrateEffectModesAndScenes(PersistentContentModel contentModel, PersistentLayoutModel layoutModel, PersistentSceneModel sceneModel, IEnumerable<RgbwGroupTransferInfo> simpleFaderGroupTransferInfos, IEnumerable<RgbwGroupTransferInfo> rgbwFaderGroupTransferInfos, IEnumerable<PersistentContentObjectProperty> scenesToBeModified)
        {
            var sceneEffects = new List<PersistentContentObject>();
            // Each entry is a blended-effect property whose value should name a scene effect.
            // Values that fail to parse or resolve are skipped and stay as they are.
            foreach (var scene in scenesToBeModified)
            {
                Guid contentGuid;
                if (!Guid.TryParse(scene.Value, out contentGuid))
                {
                    continue;
                }
                    
                var sceneContent = contentModel.GetContentObject(contentGuid);
                if (sceneContent == null)
                {
                    continue;
                }
                
                sceneEffects.Add(sceneContent);
                sceneContent.Type = SceneEffectTypes.RgbwType.Identifier;
            }

            foreach (var simpleFaderGroupTransferInfo in simpleFaderGroupTransferInfos)
            {
                // Scenes are matched by their Group ID against the in-place group's old ID.
                var sceneReferences = sceneModel.Scenes.Where(s => s.Group == simpleFaderGroupTransferInfo.OldGroup.ID).ToList();
                foreach (var scene in sceneReferences)
                {
                    var sceneObj = contentModel.GetContentObject(scene.Content);
                    if (sceneObj == null)
                    {
                        continue;
                    }
                    // The scene is retyped in place and keeps its ID, so no references to it need
                    // rewriting.
                    sceneObj.Type = ContentSceneTypes.RgbwType.Identifier;
                    PersistentContentObjectProperty posProp = sceneObj.GetProperty("Positions");
                    // Every stored position value is converted to the five-number RGBW string. A
                    // scene without a Positions list only changes type.
                    if (posProp?.Values != null)
                    {
                        for (int i = 0; i < posProp.Values.Count; i++)
                        {
                            posProp.Values[i] = WideValueStringToRgbwString(posProp.Values[i]);
                        }
                    }
                }
            }

            foreach (RgbwGroupTransferInfo rgbwFaderGroupTransferInfo in rgbwFaderGroupTransferInfos)
            {
                // Materialized with ToList because new scenes are added to sceneModel.Scenes
                // inside this loop, which would otherwise break the enumeration.
                List<PersistentScene> toAddNewScene = sceneModel.Scenes.Where(s => s.Group == rgbwFaderGroupTransferInfo.OldGroup.ID).ToList();

                foreach (var oldScene in toAddNewScene)
                {
                    var oldSceneObj = contentModel.GetContentObject(oldScene.Content);
                    if (oldSceneObj != null)
                    {
                        // "Positions" is addressed by literal name, while the function positions
                        // and sizes use the ContentScene property identifiers.
                        var oldPosProp = oldSceneObj.GetProperty("Positions");
                        var oldFnPostionsProp = oldSceneObj.GetProperty(ContentScene.PropertyFunctionPositions.Identifier);
                        var oldFnSizeProp = oldSceneObj.GetProperty(ContentScene.PropertyFunctionSizes.Identifier);
                        string oldIdProp = oldSceneObj.GetProperty(BaseContentClass.PropertyIdentifier.Identifier)?.Value;
                        string oldNameProp = oldSceneObj.GetProperty(BaseContentClass.PropertyDisplayName.Identifier)?.Value;
                        // The split only happens when there is exactly one stored position per
                        // layout item flag. Any other count leaves the scene untouched, and no
                        // RGBW copy is made.
                        if (oldPosProp?.Values != null && oldPosProp.Values.Count == rgbwFaderGroupTransferInfo.IsRgbwByGroupIndex.Count)
                        {
                            // The suffixes go into local copies used for the new scene; the old
                            // scene's identifier and name stay unchanged.
                            if (!string.IsNullOrEmpty(oldIdProp))
                            {
                                oldIdProp += " Copy";
                            }
                            if (!string.IsNullOrEmpty(oldNameProp))
                            {
                                oldNameProp += " \uFF08Copy\uFF09";
                            }
                            // Function positions and sizes of the old scene are cleared, since its
                            // item list shrinks below.
                            if (oldFnPostionsProp != null)
                            {
                                oldFnPostionsProp.Values = null;
                            }
                            if (oldFnSizeProp != null)
                            {
                                oldFnSizeProp.Values = null;
                            }

                            // The new scene object gets a fresh ID, an RGBW content scene type and
                            // empty function position and size properties.
                            var newRgbwSceneGuid = Guid.NewGuid();
                            var posProp = new PersistentContentObjectProperty
                            {
                                Name = "Positions",
                                Values = new List<string>()
                            };
                            var fnPostionsProp = new PersistentContentObjectProperty
                            {
                                Name = ContentScene.PropertyFunctionPositions.Identifier
                            };
                            var fnSizeProp = new PersistentContentObjectProperty
                            {
                                Name = ContentScene.PropertyFunctionSizes.Identifier
                            };
                            contentModel.ContentObjects.Add(new PersistentContentObject
                            {
                                ID = newRgbwSceneGuid,
                                Type = ContentSceneTypes.RgbwType.Identifier,

                                Properties = new List<PersistentContentObjectProperty>
                                {
                                    posProp,
                                    fnPostionsProp,
                                    fnSizeProp,
                                    new PersistentContentObjectProperty
                                    {
                                        Name = BaseContentClass.PropertyIdentifier.Identifier,
                                        Value = oldIdProp
                                    },
                                    new PersistentContentObjectProperty
                                    {
                                        Name = BaseContentClass.PropertyDisplayName.Identifier,
                                        Value = oldNameProp
                                    }
                                }
                            });
                            // Copies and converts the positions of the RGBW items in order. For
                            // example, flags [true, false, true] and positions [p0, p1, p2] give
                            // the new scene [conv(p0), conv(p2)].
                            for (var j = 0; j < rgbwFaderGroupTransferInfo.IsRgbwByGroupIndex.Count; j++)
                            {
                                if (rgbwFaderGroupTransferInfo.IsRgbwByGroupIndex[j])
                                {
                                    posProp.Values.Add(WideValueStringToRgbwString(oldPosProp.Values[j]));
                                }
                            }
                            // Removes the same entries from the old scene, working backwards so
                            // earlier indices stay valid. In the example above, only p1 is left.
                            for (var j = rgbwFaderGroupTransferInfo.IsRgbwByGroupIndex.Count - 1; j >= 0; j--)
                            {
                                if (rgbwFaderGroupTransferInfo.IsRgbwByGroupIndex[j])
                                {
                                    oldPosProp.Values.RemoveAt(j);
                                }
                            }
                            // Only the scene effects retyped in the first pass are checked; any
                            // whose Scene value names the old scene now point at the new RGBW
                            // scene.
                            foreach (var sceneEffect in sceneEffects)
                            {
                                PersistentContentObjectProperty sceneEffectProperty = sceneEffect.GetProperty(SceneEffect.PropertyNameScene);
                                if (sceneEffectProperty == null)
                                {
                                    continue;
                                }
                                if (sceneEffectProperty.Value == oldSceneObj.ID.ToString())
                                {
                                    sceneEffectProperty.Value = newRgbwSceneGuid.ToString();
                                }
                            }

                            // Registers the new scene on the target group. Touched devices are
                            // limited to those in the layout model's RGBW items, and the name gets
                            // the full-width bracketed Copy suffix.
                            sceneModel.Scenes.Add(new PersistentScene
                            {
                                Name = oldScene.Name + " \uFF08Copy\uFF09",
                                Group = rgbwFaderGroupTransferInfo.NewGroup.ID,
                                Content = newRgbwSceneGuid,
                                TouchedDevices = oldScene.TouchedDevices.Where(d => layoutModel.RgbwItems.Contains(d)).ToList()
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places effect items whose blended producer wraps a color or RGBW scene effect over the
        /// whole bounding box of the target group, with every rotation set to zero. Any effect
        /// missing one of these links, or with a group of zero extent, is left as it is.
        /// </summary>
        private void CenterSceneEffectsOnGroups(PersistentContentModel contentModel, IEnumerable<PersistentContentObject> potentiallyAffectedEffects)
        {
            foreach (PersistentContentObject effectObject in potentiallyAffectedEffects)
            {
                PersistentContentObjectProperty target = effectObject.GetProperty(ChannelGroupEffectSequenceItem.PropertyTarget.Identifier);
                string targetValue = target?.Value;
                PersistentContentObjectProperty producer = effectObject.GetProperty(ChannelGroupEffectSequenceItem.PropertyEffect);
                string producerValue = producer?.Value;

                Guid producerGuid;
                PersistentContentObject producerEffect = null;
                // The item's Effect property must resolve to an object, and that object's inner
                // Effect property must resolve to a scene effect.
                if (Guid.TryParse(producerValue, out producerGuid))
                {
                    producerEffect = contentModel.GetContentObject(producerGuid);
                }
                if (producerEffect != null)
                {
                    PersistentContentObjectProperty blendObjectProperty = producerEffect.GetProperty(BlendedEffect.PropertyNameEffect);
                    string blendObjectPpropertyValue = blendObjectProperty?.Value;
                    Guid blendObjectGuid;
                    if (!string.IsNullOrEmpty(blendObjectPpropertyValue) && Guid.TryParse(blendObjectPpropertyValue, out blendObjectGuid))
                    {
                        PersistentContentObject blendObject = contentModel.GetContentObject(blendObjectGuid);
                        if (blendObject?.Type == SceneEffectTypes.ColorType.Identifier || blendObject?.Type == SceneEffectTypes.RgbwType.Identifier)
                        {
                            // Searches the runtime layouts, whose groups carry geometry, and takes
                            // the first group whose ID string equals the target value.
                            LayoutGroup layoutGroup = null;
                            foreach (Layout layout in _layoutModel.Layouts)
                            {
                                foreach (var lg in layout.Groups)
                                {
                                    if (lg.ID.ToString() == targetValue)
                                    {
                                        layoutGroup = lg;
                                        break;
                                    }
                                }
                                if (layoutGroup != null)
                                {
                                    break;
                                }
                            }
                            if (layoutGroup != null)
                            {
                                // Only 2D and 3D layouts are handled; a layout with any other
                                // dimension count leaves the effect untouched.
                                if (layoutGroup.Layout.Dimensions == 2)
                                {
                                    Layout layout = layoutGroup.Layout;
                                    // Bounding box over the items of this group only, not over the
                                    // whole layout.
                                    Rect2D r = layout.GetFullBoundingBox2D(layoutGroup.Items);
                                    // A zero width or height, as with a single item or items in a
                                    // line, skips centering so no degenerate size is written.
                                    if (r.Width > 0.0 && r.Height > 0.0)
                                    {
                                        Vector2D size = new Vector2D(r.Width, r.Height);
                                        Vector2D pos = new Vector2D(r.Left, r.Bottom);
                                        // Center equals the bottom-left corner plus half the size.
                                        // For example, Left 0, Bottom 0, Width 4 and Height 2 give
                                        // the position "2 1" and the size "4 2".
                                        Vector2D mid = pos + size / 2.0;
                                        PersistentContentObjectProperty position = effectObject.GetProperty(ChannelGroupEffect2DSequenceItem.PropertyPosition.Identifier);
                                        PersistentContentObjectProperty sizeProp = effectObject.GetProperty(ChannelGroupEffect2DSequenceItem.PropertySize.Identifier);
                                        PersistentContentObjectProperty angle = effectObject.GetProperty(ChannelGroupEffect2DSequenceItem.PropertyAngle.Identifier);
                                        if (position != null)
                                        {
                                            // The invariant culture keeps '.' as the decimal
                                            // separator and a single space between components,
                                            // whatever the machine's locale.
                                            position.Value = string.Format(CultureInfo.InvariantCulture, "{0} {1}", mid.X, mid.Y);
                                        }
                                        if (sizeProp != null)
                                        {
                                            sizeProp.Value = string.Format(CultureInfo.InvariantCulture, "{0} {1}", size.X, size.Y);
                                        }
                                        if (angle != null)
                                        {
                                            // Zero formats as "0", so the stored angle becomes
                                            // "0".
                                            angle.Value = string.Format(CultureInfo.InvariantCulture, "{0}", 0.0);
                                        }
                                    }
                                }
                                else if (layoutGroup.Layout.Dimensions == 3)
                                {
                                    // The 3D case mirrors the 2D one, using the left-bottom-back
                                    // corner and all three extents.
                                    Layout layout = layoutGroup.Layout;
                                    Cube3D c = layout.GetFullBoundingBox3D(layoutGroup.Items);
                                    // Each of the three extents must be positive, so a flat
                                    // arrangement of items is not centered.
                                    if (c.SizeX > 0.0 && c.SizeY > 0.0 && c.SizeZ > 0.0)
                                    {
                                        Vector3D size = new Vector3D(c.SizeX, c.SizeY, c.SizeZ);
                                        Vector3D pos = new Vector3D(c.Left, c.Bottom, c.Back);
                                        // For example, a box with its corner at (0, 0, 0) and size
                                        // (2, 4, 6) gives the center "1 2 3". Pan, tilt and roll
                                        // are then set to "0".
                                        Vector3D mid = pos + size / 2.0;
                                        PersistentContentObjectProperty position = effectObject.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyPosition.Identifier);
                                        PersistentContentObjectProperty sizeProp = effectObject.GetProperty(ChannelGroupEffect3DSequenceItem.PropertySize.Identifier);
                                        PersistentContentObjectProperty pan = effectObject.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyPan.Identifier);
                                        PersistentContentObjectProperty tilt = effectObject.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyTilt.Identifier);
                                        PersistentContentObjectProperty roll = effectObject.GetProperty(ChannelGroupEffect3DSequenceItem.PropertyRoll.Identifier);
                                        if (position != null)
                                        {
                                            position.Value = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", mid.X, mid.Y, mid.Z);
                                        }
                                        if (sizeProp != null)
                                        {
                                            sizeProp.Value = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", size.X, size.Y, size.Z);
                                        }
                                        if (pan != null)
                                        {
                                            pan.Value = string.Format(CultureInfo.InvariantCulture, "{0}", 0.0);
                                        }
                                        if (tilt != null)
                                        {
                                            tilt.Value = string.Format(CultureInfo.InvariantCulture, "{0}", 0.0);
                                        }
                                        if (roll != null)
                                        {
                                            roll.Value = string.Format(CultureInfo.InvariantCulture, "{0}", 0.0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a stored wide-gamut color string into the space-separated RGBW text "r g b w a"
        /// that RGBW scenes store in their position lists.
        /// </summary>
        private static string WideValueStringToRgbwString(string wideValueString)
        {
            ProPhotoColor proPhotoColor;
            // The parse result is not checked; the conversion goes on with whatever color the out
            // parameter holds.
            ProPhotoColor.TryParse(wideValueString, CultureInfo.InvariantCulture, out proPhotoColor);
            float a = proPhotoColor.A;
            // The color channels are premultiplied by alpha, and alpha is still written again as
            // the fifth value.
            float r = proPhotoColor.R * a;
            float g = proPhotoColor.G * a;
            float b = proPhotoColor.B * a;
            // White becomes the smallest premultiplied channel, capped at 1.
            float w = 1f;

            w = Math.Min(w, r);
            w = Math.Min(w, g);
            w = Math.Min(w, b);

            // A third of the white is taken off each color channel. For example, R 0.8, G 0.6, B
            // 0.4 and A 0.5 premultiply to 0.4, 0.3 and 0.2, giving w 0.2 and an output of about
            // "0.333 0.233 0.133 0.2 0.5".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}", r - w * 1f / 3f, g - w * 1f / 3f, b - w * 1f / 3f, w, proPhotoColor.A);
        }

        /// <summary>
        /// Orders design-time effects first by the index of the sequence holding them in the
        /// sequences list, then by their index within that sequence. It is used as a Comparison
        /// delegate for List.Sort.
        /// </summary>
        private class ProperContentComparer
        {
            /// <summary>
            /// Must be set before the first Compare call; Compare iterates over it with no null
            /// check of its own.
            /// </summary>
            public ReadOnlyCollection<DesignTimeContentObject> sequences;

            /// <summary>
            /// Returns a negative number, zero or a positive number like any comparison. With x at
            /// index 3 of sequence 1 and y at index 5 of sequence 0, it compares 1 with 0 and so
            /// sorts x after y.
            /// </summary>
            public int Compare(DesignTimeContentObject x, DesignTimeContentObject y)
            {
                DesignTimeContentObject xSeq = null;
                DesignTimeContentObject ySeq = null;

                int xIndex = -1;
                int yIndex = -1;

                // The loop does not break on a match, so an item that appears in several sequences
                // takes the last sequence that contains it.
                foreach (var seq in sequences)
                {
                    var seqItems = seq.GetPropertyValue(Sequence.PropertyItems);
                    if (seqItems != null)
                    {
                        int index;
                        if ((index = seqItems.IndexOf(x)) > -1)
                        {
                            xSeq = seq;
                            xIndex = index;
                        }
                        if ((index = seqItems.IndexOf(y)) > -1)
                        {
                            ySeq = seq;
                            yIndex = index;
                        }
                    }
                }

                // Items in different sequences compare by the order of their sequences. Two items
                // that are in no sequence both have index -1 and compare as equal.
                if (xSeq != ySeq)
                {
                    // An item in no sequence has a null sequence, which IndexOf reports as -1, so
                    // it sorts before every item that is in a sequence.
                    return sequences.IndexOf(xSeq).CompareTo(sequences.IndexOf(ySeq));
                }
                // Subtracting two indices cannot overflow, because both lie between -1 and the
                // item count.
                return xIndex - yIndex;
            }
        }
    }
}
