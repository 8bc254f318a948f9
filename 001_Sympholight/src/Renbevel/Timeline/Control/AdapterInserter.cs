/*
 * Adapts an effect content object so it can be inserted where a different render or transform
 * effect class is expected. GetNestedRenderEffect pulls out the single render effect inside a
 * spec. ConvertToRenderEffect and ConvertToTransformEffect then pass it through a fixed sequence
 * of stages: a color/intensity swap via a Decolorize or Colorize wrapper, 1D-to-2D and 2D-to-3D
 * span wrapping, and for transforms a final Blended wrapper. Either method returns the result only
 * if it is of the target class. The wrap helpers take over the reference they are given and hand
 * back the wrapper, so the caller ends up holding a reference only to whatever is finally
 * returned. The remaining methods map layer classes to layer types and choose the property an
 * inserted effect is wired into.
 */
using System;
using System.Linq;

using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.ColorIntensityMapping;
using Torverex.Scripting.Compatibility;

namespace Renbevel.Timeline.Control
{
    /// <summary>
    /// Holds no state; every method works only on the objects and classes passed in, so the methods
    /// can be called in any order.
    /// </summary>
    public static class AdapterInserter
    {
        ///<summary>Returns the RenderEffect nested inside the supplied DesignTimeContentObject, null if not exactly one found</summary>
        ///<remarks>Caller should release result when done with it</remarks>
        public static DesignTimeContentObject GetNestedRenderEffect(DesignTimeContentObject spec)
        {
            DesignTimeContentObject nested = null;

            // A spec that is itself a render effect is returned as it is, without looking at its
            // properties; the only new reference is the one added at the end.
            if (spec.Type.ContentClass.IsKindOf(RenderEffect.Class))
            {
                nested = spec;
            }
            else
            {
                // First pass looks only at direct property values. Finding a second direct render
                // effect makes the spec ambiguous, and the whole search returns null even though
                // the first one was already found.
                foreach (DesignTimeProperty property in spec.Properties)
                {
                    DesignTimeContentObject nestedObject = property.Value as DesignTimeContentObject;

                    if (nestedObject != null && nestedObject.Type.ContentClass.IsKindOf(RenderEffect.Class))
                    {
                        if (!object.ReferenceEquals(nested, null))
                        {
                            return null; // Found more than one RenderEffect property in a complex spec
                        }
                        else
                        {
                            nested = nestedObject;
                        }
                    }
                }

                // Transform effects are searched only when no direct render effect exists, so a
                // direct hit always wins over one nested inside a transform. Example: one
                // transform property wrapping one render effect yields that inner render effect;
                // two transform properties each wrapping one yield null.
                if (object.ReferenceEquals(nested, null))
                {
                    // Search nested TransformEffects recursively for nested Render effects
                    foreach (DesignTimeProperty property in spec.Properties)
                    {
                        DesignTimeContentObject nestedObject = property.Value as DesignTimeContentObject;

                        if (nestedObject != null && nestedObject.Type.ContentClass.IsKindOf(TransformEffect.Class))
                        {
                            // The recursion descends through transforms of any depth, applying the
                            // same one-only rule at each level.
                            DesignTimeContentObject recursiveNested = GetNestedRenderEffect(nestedObject);
                            if (!object.ReferenceEquals(recursiveNested, null))
                            {
                                // The recursive call added a reference to its result. It is
                                // dropped here so that the single AddReference at the end is the
                                // only one the caller must balance, including on the early null
                                // return below.
                                recursiveNested.Release();

                                if (object.ReferenceEquals(nested, null))
                                {
                                    nested = recursiveNested;
                                }
                                else
                                {
                                    return null; // Found more than one RenderEffect property in a complex spec
                                }
                            }
                        }
                    }
                }
            }

            // Every non-null result, spec itself included, gets exactly one new reference here,
            // which is why the caller must release it.
            nested?.AddReference();

            return nested;
        }

        ///<summary>Converts a RenderEffect or TransformEffect to another RenderEffect or TransformEffect (perhaps with conversions) to match the replacement effect</summary>
        ///<remarks>Caller should release result when done with it</remarks>
        public static DesignTimeContentObject ConvertToRenderEffect(DesignTimeContentObject effect, ContentClass targetRenderEffectClass)
        {
            // The caller keeps its own reference to effect; all later work uses the extracted
            // render effect, which carries a fresh reference. A null here (no render effect, or
            // more than one) falls through every stage to the final null return.
            DesignTimeContentObject converted = GetNestedRenderEffect(effect);

            if (converted != null)
            {
                ContentClass cc = converted.Type.ContentClass;

                // If going between Color and Intensity, select the nested Decolorize/Colorize effect
                if ((ClassIsColorEffect(cc) && ClassIsIntensityEffect(targetRenderEffectClass)) ||
                    (ClassIsColorEffect(targetRenderEffectClass) && ClassIsIntensityEffect(cc)))
                {
                    // ConvertColorIntensity takes over this reference and returns either a wrapper
                    // or null, after releasing the object, for classes it does not handle.
                    converted = ConvertColorIntensity(converted);
                }
            }

            if (converted != null)
            {
                // The class is read again because the previous stage may have replaced the object
                // with a Decolorize or Colorize wrapper. The span wrap happens only if that
                // object's class is a 1D render effect of the target's kind.
                ContentClass cc = converted.Type.ContentClass;

                // Convert space of Color/Intensity, for example convert 1D Color to 2D Color
                if ((targetRenderEffectClass.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) ||
                    targetRenderEffectClass.IsKindOf(IntensityEffectContentClasses.RenderEffect3D)) &&
                    cc.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
                {
                    // The wrap helper hands the reference to the old object over to the wrapper.
                    converted = WrapInSpan1DTo2D(converted, Span1DTo2DIntensityEffect.Type);
                }
                else if ((targetRenderEffectClass.IsKindOf(ColorEffectContentClasses.RenderEffect2D) ||
                        targetRenderEffectClass.IsKindOf(ColorEffectContentClasses.RenderEffect3D)) &&
                    cc.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
                {
                    converted = WrapInSpan1DTo2D(converted, Span1DTo2DColorEffect.Type);
                }
            }

            if (converted != null)
            {
                // Convert spatial representation of Color/Intensity, for example convert 2D Color to 3D Color
                ContentClass cc = converted.Type.ContentClass;

                // Runs after the 1D-to-2D stage, so a 1D effect aimed at a 3D target can get both
                // wrappers: Span1DTo2D first, then Span2DTo3D around it, provided the first
                // wrapper's class is a 2D render effect of that kind.
                if (targetRenderEffectClass.IsKindOf(IntensityEffectContentClasses.RenderEffect3D) &&
                    cc.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
                {
                    converted = WrapInSpan2DTo3D(converted, Span2DTo3DIntensityEffect.Type);
                }
                else if (targetRenderEffectClass.IsKindOf(ColorEffectContentClasses.RenderEffect3D) &&
                         cc.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
                {
                    converted = WrapInSpan2DTo3D(converted, Span2DTo3DColorEffect.Type);
                }
            }


            // A result of the wrong kind is released and returned as null.
            if ((converted != null) &&
                (converted.Type.ContentClass.IsKindOf(targetRenderEffectClass)))
            {
                return converted;
            }

            // Null is returned both when a stage failed and when the chain produced an object of a
            // class other than the target.
            converted?.Release();
            return null;
        }

        ///<summary>Converts a RenderEffect or TransformEffect to another TransformEffect (perhaps with conversions) to match the replacement effect</summary>
        ///<remarks>Takes over the caller's reference to effect. Caller should release result when done with it</remarks>
        public static DesignTimeContentObject ConvertToTransformEffect(DesignTimeContentObject effect, ContentClass targetTransformEffectClass)
        {
            // Both arguments are checked before any reference is touched, so when these exceptions
            // are thrown the caller still owns effect.
            if (effect == null) { throw new ArgumentNullException("effect"); }
            if (targetTransformEffectClass == null) { throw new ArgumentNullException("targetTransformEffectClass"); }

            // If the effect is a special 1D-2D or 2D-3D effect, swap it for the underlying effect before further conversion
            if (ClassIsEffect3D(effect.Type.ContentClass) && !ClassIsEffect3D(targetTransformEffectClass))
            {
                // Stepping down from 3D works only by peeling a Span2DTo3D wrapper back to the
                // effect inside it; any other 3D effect is released and the call fails.
                if (effect.Type.ContentClass.IsKindOf(Span2DTo3DEffect.Class))
                {
                    // The inner effect takes over the reference held on the span effect.
                    DesignTimeContentObject span = effect;
                    // The inner effect gets its reference before the span is released, so it stays
                    // referenced while its wrapper lets go. If the span holds no content object,
                    // effect becomes null and the call ends at the null check below.
                    effect = effect.FindPropertyByIdentifier(Span2DTo3DEffect.PropertyNameEffect).Value as DesignTimeContentObject;
                    effect?.AddReference();
                    span.Release();
                }
                else
                {
                    effect.Release();
                    return null; // Can't convert to that target from a general spatial mapping effect
                }
            }
            // Checked after the 3D step, so a Span2DTo3D wrapping a Span1DTo2D, aimed at a 1D
            // target, is peeled twice, down to the original 1D effect.
            if (effect != null && ClassIsEffect2D(effect.Type.ContentClass) && ClassIsEffect1D(targetTransformEffectClass))
            {
                if (effect.Type.ContentClass.IsKindOf(Span1DTo2DEffect.Class))
                {
                    DesignTimeContentObject span = effect;
                    effect = effect.FindPropertyByIdentifier(Span1DTo2DEffect.PropertyNameEffect).Value as DesignTimeContentObject;
                    effect?.AddReference();
                    span.Release();
                }
                else
                {
                    effect.Release();
                    return null; // Can't convert to that target from a general spatial mapping effect
                }
            }

            if (effect == null)
            {
                return null;
            }

            // Convert color-to-intensity
            ContentClass cc = effect.Type.ContentClass;
            // Uses the render and transform class families together, so a color transform aimed at
            // an intensity target also takes this path.
            if ((ClassIsColorEffect(cc) && ClassIsIntensityEffect(targetTransformEffectClass))
                || (ClassIsColorEffect(targetTransformEffectClass) && ClassIsIntensityEffect(cc)))
            {
                // Any transform layers around the render effect are dropped here: only its single
                // nested render effect is converted, and the reference to the outer effect is
                // released. With no nested render effect, or several, the conversion fails.
                DesignTimeContentObject nestedRenderEffect = GetNestedRenderEffect(effect);
                effect.Release();
                if (nestedRenderEffect != null)
                {
                    effect = ConvertColorIntensity(nestedRenderEffect);
                }
                else
                {
                    effect = null;
                }
            }

            if (effect != null)
            {
                ContentClass cc2 = effect.Type.ContentClass;

                // Convert space of Color/Intensity, for example convert 1D Color to 2D Color
                if (ClassIsIntensityEffect1D(cc2))
                {
                    if (targetTransformEffectClass.IsKindOf(IntensityEffectContentClasses.TransformEffect2D) ||
                        targetTransformEffectClass.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
                    {
                        if (cc2.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
                        {
                            // The span wrapper is a 2D effect, so the 2D-to-3D stage below can
                            // wrap it again for a 3D target.
                            effect = WrapInSpan1DTo2D(effect, Span1DTo2DIntensityEffect.Type);
                        }
                        else
                        {
                            effect = null;
                        }
                    }
                }
                else if (ClassIsColorEffect1D(cc2))
                {
                    if (targetTransformEffectClass.IsKindOf(ColorEffectContentClasses.TransformEffect2D) ||
                        targetTransformEffectClass.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
                    {
                        if (cc2.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
                        {
                            effect = WrapInSpan1DTo2D(effect, Span1DTo2DColorEffect.Type);
                        }
                        else
                        {
                            effect = null;
                        }
                    }
                }
            }


            if (effect != null)
            {
                ContentClass cc2 = effect.Type.ContentClass;

                // Convert spatial representation of Color/Intensity, for example convert 2D Color to 3D Color
                if (ClassIsIntensityEffect2D(cc2))
                {
                    if (targetTransformEffectClass.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
                    {
                        if (cc2.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
                        {
                            effect = WrapInSpan2DTo3D(effect, Span2DTo3DIntensityEffect.Type);
                        }
                        else
                        {
                            effect = null;
                        }
                    }
                }
                else if (ClassIsColorEffect2D(cc2))
                {
                    if (targetTransformEffectClass.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
                    {
                        if (cc2.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
                        {
                            effect = WrapInSpan2DTo3D(effect, Span2DTo3DColorEffect.Type);
                        }
                        else
                        {
                            effect = null;
                        }
                    }
                }
            }

            if (effect != null)
            {
                ContentClass cc2 = effect.Type.ContentClass;

                // Convert render-to-transform
                if (cc2.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedIntensityEffect.Type1D);
                }
                else if (cc2.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedIntensityEffect.Type2D);
                }
                else if (cc2.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedIntensityEffect.Type3D);
                }
                else if (cc2.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedColorEffect.Type1D);
                }
                else if (cc2.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedColorEffect.Type2D);
                }
                else if (cc2.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
                {
                    effect = WrapInBlendedTransform(effect, BlendedColorEffect.Type3D);
                }
            }

            if (effect != null)
            {
                // This final check catches any mismatch left by the stages, such as a color
                // transform whose target is a different color transform class; that object is
                // released and the caller gets null.
                if (effect.Type.ContentClass.IsKindOf(targetTransformEffectClass))
                {
                    return effect;
                }
                else
                {
                    effect.Release();
                }
            }

            return null;
        }

        /// <summary>
        /// Compares with == rather than IsKindOf, so only these six exact layer classes produce a
        /// type; any other value, including a derived class, returns null.
        /// </summary>
        public static ContentObjectType GetLayerTypeForContentContentClass(ContentClass layersContentClass)
        {
            ContentObjectType contentType = null;

            if (layersContentClass == IntensityEffectLayer.Class1D)
            {
                contentType = IntensityEffectLayer.Type1D;
            }
            if (layersContentClass == IntensityEffectLayer.Class2D)
            {
                contentType = IntensityEffectLayer.Type2D;
            }
            if (layersContentClass == IntensityEffectLayer.Class3D)
            {
                contentType = IntensityEffectLayer.Type3D;
            }
            if (layersContentClass == ColorEffectLayer.Class1D)
            {
                contentType = ColorEffectLayer.Type1D;
            }
            if (layersContentClass == ColorEffectLayer.Class2D)
            {
                contentType = ColorEffectLayer.Type2D;
            }
            if (layersContentClass == ColorEffectLayer.Class3D)
            {
                contentType = ColorEffectLayer.Type3D;
            }
            return contentType;
        }

        /// <summary>
        /// Returns the property to connect to, based on the effect type.
        /// </summary>
        internal static DesignTimeProperty FindInsertWireBackgroundProperty(DesignTimeContentObject effectContentObject)
        {
            DesignTimeProperty ret;
            // The tests run in this order, so an object whose class is a kind of more than one of
            // these is handled by the first match: sequence item, then effect layer, then layered
            // effect.
            if (effectContentObject.Type.ContentClass.IsKindOf(SequenceItem.Class))
            {
                ret = effectContentObject.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect);
            }
            else if (effectContentObject.Type.ContentClass.IsKindOf(EffectLayer.Class))
            {
                ret = effectContentObject.FindPropertyByIdentifier("Child");
            }
            else if (effectContentObject.Type.ContentClass.IsKindOf(LayeredEffect.Class))
            {
                ret = effectContentObject.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground);
            }
            else
            {
                // Any other class is treated as a caller error and throws instead of returning
                // null.
                throw new ArgumentException("Assert: Droped InsertEffectDesignTimeTimelineItem item is something other than an effect; legal drop cannot propagate such a drop!");
            }

            return ret;
        }

        #region Helpers for ConvertToTransformEffect

        /// <summary>
        /// True if the class is a kind of any color render or transform effect in 1D, 2D or 3D;
        /// ClassIsIntensityEffect below applies the same test to the intensity classes.
        /// </summary>
        static bool ClassIsColorEffect(ContentClass cc)
        {
            if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            return false;
        }

        static bool ClassIsIntensityEffect(ContentClass cc)
        {
            if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each dimension test covers render and transform classes of both kinds, so it says
        /// nothing about whether the effect is a render or a transform.
        /// </summary>
        static bool ClassIsEffect1D(ContentClass cc)
        {
            return ClassIsColorEffect1D(cc) || ClassIsIntensityEffect1D(cc);
        }

        static bool ClassIsEffect2D(ContentClass cc)
        {
            return ClassIsColorEffect2D(cc) || ClassIsIntensityEffect2D(cc);
        }

        static bool ClassIsEffect3D(ContentClass cc)
        {
            return ClassIsColorEffect3D(cc) || ClassIsIntensityEffect3D(cc);
        }

        static bool ClassIsIntensityEffect1D(ContentClass cc)
        {
            if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static bool ClassIsColorEffect1D(ContentClass cc)
        {
            if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static bool ClassIsColorEffect2D(ContentClass cc)
        {
            if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static bool ClassIsIntensityEffect2D(ContentClass cc)
        {
            if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static bool ClassIsColorEffect3D(ContentClass cc)
        {
            if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
            {
                return true;
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static bool ClassIsIntensityEffect3D(ContentClass cc)
        {
            if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
            {
                return true;
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes over the caller's reference. A color render effect is wrapped in the Decolorize
        /// effect of its dimension, and an intensity render effect in the matching Colorize effect.
        /// Color is tested first, so a class that is a kind of both is decolorized. Anything else,
        /// such as a transform, is released and gives null.
        /// </summary>
        static DesignTimeContentObject ConvertColorIntensity(DesignTimeContentObject converted)
        {
            ContentClass cc = converted.Type.ContentClass;

            if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
            {
                return WrapInDecolorize(converted, DecolorizeEffect.Type1D);
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
            {
                return WrapInDecolorize(converted, DecolorizeEffect.Type2D);
            }
            else if (cc.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
            {
                return WrapInDecolorize(converted, DecolorizeEffect.Type3D);
            }

            else if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
            {
                return WrapInColorize(converted, ColorizeEffect.Type1D);
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
            {
                return WrapInColorize(converted, ColorizeEffect.Type2D);
            }
            else if (cc.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
            {
                return WrapInColorize(converted, ColorizeEffect.Type3D);
            }

            converted.Release();
            return null;
        }

        /// <summary>
        /// The five wrap helpers share one pattern: create the wrapper in the inner object's owner,
        /// store the inner object in the wrapper's effect property, then release the caller's
        /// reference. The caller then continues with the wrapper and must later release it.
        /// </summary>
        static DesignTimeContentObject WrapInBlendedTransform(DesignTimeContentObject converted, ContentObjectType objectType)
        {
            DesignTimeContentObject newParent = converted.Owner.CreateObject(objectType);

            // The cast requires the wrapper type's effect property to be a content-object
            // property; any other property type makes the cast throw.
            DesignTimeProperty<DesignTimeContentObject> nestedProperty =
                (DesignTimeProperty<DesignTimeContentObject>)
                    newParent.FindPropertyByIdentifier(BlendedEffect.PropertyNameEffect);
            nestedProperty.Value = converted;
            converted.Release();

            return newParent;
        }

        /// <summary>
        /// Used for both intensity and color spans; objectType decides which, and the caller has
        /// already checked that the inner object is a 1D render effect.
        /// </summary>
        static DesignTimeContentObject WrapInSpan1DTo2D(DesignTimeContentObject converted, ContentObjectType objectType)
        {
            DesignTimeContentObject newParent = converted.Owner.CreateObject(objectType);

            DesignTimeProperty<DesignTimeContentObject> nestedProperty =
                (DesignTimeProperty<DesignTimeContentObject>)
                    newParent.FindPropertyByIdentifier(Span1DTo2DEffect.PropertyNameEffect);
            nestedProperty.Value = converted;
            converted.Release();

            return newParent;
        }

        /// <summary>
        /// Same as WrapInSpan1DTo2D one dimension up; callers pass only 2D render effects.
        /// </summary>
        static DesignTimeContentObject WrapInSpan2DTo3D(DesignTimeContentObject converted, ContentObjectType objectType)
        {
            DesignTimeContentObject newParent = converted.Owner.CreateObject(objectType);

            DesignTimeProperty<DesignTimeContentObject> nestedProperty =
                (DesignTimeProperty<DesignTimeContentObject>)
                    newParent.FindPropertyByIdentifier(Span2DTo3DEffect.PropertyNameEffect);
            nestedProperty.Value = converted;
            converted.Release();

            return newParent;
        }

        static DesignTimeContentObject WrapInDecolorize(DesignTimeContentObject converted, ContentObjectType objectType)
        {
            DesignTimeContentObject newParent = converted.Owner.CreateObject(objectType);

            DesignTimeProperty<DesignTimeContentObject> nestedProperty =
                (DesignTimeProperty<DesignTimeContentObject>)
                    newParent.FindPropertyByIdentifier(DecolorizeEffect.PropertyNameEffect);
            nestedProperty.Value = converted;
            converted.Release();

            return newParent;
        }

        static DesignTimeContentObject WrapInColorize(DesignTimeContentObject converted, ContentObjectType objectType)
        {
            // Unlike the other wrappers, Colorize also needs a gradient, which is set to
            // ProPhotoGradient.GrayGradient before the caller's reference is released.
            DesignTimeContentObject newParent = converted.Owner.CreateObject(objectType);

            DesignTimeProperty<DesignTimeContentObject> nestedProperty =
                (DesignTimeProperty<DesignTimeContentObject>)
                    newParent.FindPropertyByIdentifier(ColorizeEffect.PropertyNameEffect);
            nestedProperty.Value = converted;
            ((DesignTimeProperty<ProPhotoGradient>)newParent.FindPropertyByIdentifier(ColorizeEffect.PropertyNameGradient)).Value = ProPhotoGradient.GrayGradient;
            converted.Release();

            return newParent;
        }
        #endregion
    }
}
