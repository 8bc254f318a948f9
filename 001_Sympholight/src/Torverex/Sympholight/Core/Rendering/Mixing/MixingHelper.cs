/*
 * Adapts a design-time effect object so it can be plugged in where a content class of a given kind
 * (intensity, color or RGBW) and dimension (1D, 2D or 3D) is wanted. The public entry points first
 * reduce the input to a single render effect or unwrap span wrappers. They then pass it through a
 * fixed chain: kind conversion (decolorize, colorize, color-to-RGBW and back, intensity-as-W and
 * back), a 1D-to-2D span, a 2D-to-3D span and, in the two-argument overload, a final blended
 * wrapper. The wrapping and unwrapping stages take over the caller's reference on their input
 * through AddReference/Release counting and hand back the object that replaces it. A separate
 * static table, built on first use, maps each blend method type to its counterparts in the other
 * two kinds.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.ColorEffects;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.ColorIntensityMapping;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.BlendMethods;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Content.Model.RgbwColorMapping;
using Torverex.Content.Model.RgbwEffects;
using Torverex.Content.Model.RgbwEffects.BlendMethods;
using Torverex.Content.Model.RgbwEffects.Effects;
using Torverex.Content.Model.RgbwIntensityMapping;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torverex.Sympholight.Core.Rendering.Mixing
{
  /// <summary>
  /// A utility class used to automatically mix various types of sequences at runtime. Mixing
  /// refers to the process of combining the render effects of one sequence with the render
  /// effects of another sequence when these sequences are at least partially concurrent.
  /// </summary>
  internal static class MixingHelper
  {
    /// <summary>
    /// Returns the same render effect, or a mixed version if necessary, with the requested type
    /// preferring a 2D render effect.
    /// </summary>
    public static DesignTimeContentObject CreateMixedEffect2DPreferred(DesignTimeContentObject renderEffect, ContentClass type, List<DesignTimeContentObject> referenceCollector)
    {
      // This step runs only when a collector is passed and the effect is a property animator. Its
      // animation objects are appended to the collector and the animator is given a new empty
      // collection, so the animations are no longer part of the effect that is mixed below.
      if (referenceCollector != null && renderEffect.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
      {
        // A missing animations value leaves both the animator and the collector untouched.
        CollectionPropertyValue<DesignTimeContentObject> propertyAnimations = renderEffect.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(PropertyAnimator.PropertyAnimations);
        if (propertyAnimations != null)
        {
          referenceCollector.AddRange(propertyAnimations);
          renderEffect.SetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(PropertyAnimator.PropertyAnimations, new CollectionPropertyValue<DesignTimeContentObject>());
        }
      }

      // FindRenderEffect returns the one render effect found in or under renderEffect, with its
      // own added reference, or null. The chain starts from that reference, so the caller's own
      // reference on renderEffect is not consumed by this overload. Unlike the two-argument
      // overload, there is no span unwrapping and no blended wrapper at the end.
      DesignTimeContentObject resultEffect = FindRenderEffect(renderEffect);
      resultEffect = CreateMixedColorEffect2DPreferred(resultEffect, type);
      // The 1D stage runs before the 2D stage. A 1D effect asked for as 3D can first be spanned to
      // 2D and then, if that wrapper counts as a 2D render effect, spanned again to 3D.
      resultEffect = CreateMixedEffect1D(type, resultEffect);
      resultEffect = CreateMixedEffect2D(type, resultEffect);
      // Example: a 1D color effect asked for as a 2D color type passes the kind stage unchanged
      // and is wrapped in a Span1DTo2DColorEffect. It skips the 3D stage and is returned only if
      // that wrapper's class is a kind of the requested type.
      if (resultEffect != null && resultEffect.Type.ContentClass.IsKindOf(type))
        return resultEffect;
      else
        return null;
    }

    /// <summary>
    /// Returns the same render effect, or a mixed version if necessary, with the requested type.
    /// </summary>
    public static DesignTimeContentObject CreateMixedEffect2DPreferred(DesignTimeContentObject renderEffect, ContentClass type)
    {
      // Callers hand over their reference on renderEffect. The unwrapping steps below release it,
      // and each later stage releases the input it wraps, so afterwards the caller should hold
      // only the returned object.
      if (renderEffect is null)
      {
        throw new ArgumentNullException(nameof(renderEffect));
      }

      if (type is null)
      {
        throw new ArgumentNullException(nameof(type));
      }

      // A 3D effect can reach a 1D or 2D target only by unwrapping. Only a Span2DTo3DEffect is
      // opened to get its inner effect; any other 3D effect yields null.
      if (IsRenderEffect3D(renderEffect.Type.ContentClass) && !IsRenderEffect3D(type))
      {
        if (renderEffect.Type.ContentClass.IsKindOf(Span2DTo3DEffect.Class))
        {
          // The inner effect is read before the wrapper is released and then gets its own
          // reference, so it keeps a holder once the wrapper's reference is dropped. If the
          // property holds no content object, renderEffect becomes null and the method returns
          // null further down.
          DesignTimeContentObject kernelEffect = renderEffect.FindPropertyByIdentifier(Span2DTo3DEffect.PropertyNameEffect).Value as DesignTimeContentObject;

          renderEffect.Release();

          renderEffect = kernelEffect;
          renderEffect?.AddReference();
        }
        else
        {
          return null;
        }
      }

      // This is the same unwrapping one level down: a 2D effect with a 1D target is opened only if
      // it is a Span1DTo2DEffect. Because it runs after the 3D step, a 3D span around a 1D span
      // can be reduced to 1D in one call, provided the inner span's class counts as 2D.
      if (renderEffect != null && IsRenderEffect2D(renderEffect.Type.ContentClass) && IsRenderEffect1D(type))
      {
        if (renderEffect.Type.ContentClass.IsKindOf(Span1DTo2DEffect.Class))
        {
          DesignTimeContentObject kernelEffect = renderEffect.FindPropertyByIdentifier(Span1DTo2DEffect.PropertyNameEffect).Value as DesignTimeContentObject;

          renderEffect.Release();

          renderEffect = kernelEffect;
          renderEffect?.AddReference();
        }
        else
        {
          return null;
        }
      }

      if (renderEffect == null)
        return null;

      // Next come kind conversion and then 1D-to-2D and 2D-to-3D spanning, as in the other
      // overload. Any stage may return null, which the later stages pass through unchanged.
      renderEffect = CreateMixedColorEffect2DPreferred(renderEffect, type);
      renderEffect = CreateMixedEffect1D(type, renderEffect);
      renderEffect = CreateMixedEffect2D(type, renderEffect);

      if (renderEffect != null)
      {
        ContentClass resultEffectType = renderEffect.Type.ContentClass;

        // Whatever the chain produced is wrapped in the blended effect of matching kind and
        // dimension. Intensity is tested first, then color, then RGBW, and within each kind 1D,
        // then 2D, then 3D; the first match wins. An object matching none of the nine render
        // classes, such as a transform effect, stays unwrapped.
        if (resultEffectType.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
        {
          // Example: a 2D intensity target reached from a 1D intensity effect gives
          // Span1DTo2DIntensityEffect. If that class is a 1D or 2D intensity render effect, it is
          // wrapped once more, in the BlendedIntensityEffect of that dimension.
          renderEffect = CreateMixedEffect(renderEffect, BlendedIntensityEffect.Type1D);
        }
        else if (resultEffectType.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedIntensityEffect.Type2D);
        }
        else if (resultEffectType.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedIntensityEffect.Type3D);
        }
        else if (resultEffectType.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedColorEffect.Type1D);
        }
        else if (resultEffectType.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedColorEffect.Type2D);
        }
        else if (resultEffectType.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedColorEffect.Type3D);
        }
        else if (resultEffectType.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedRgbwEffect.Type1D);
        }
        else if (resultEffectType.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedRgbwEffect.Type2D);
        }
        else if (resultEffectType.IsKindOf(RgbwEffectContentClasses.RenderEffect3D))
        {
          renderEffect = CreateMixedEffect(renderEffect, BlendedRgbwEffect.Type3D);
        }
      }

      // The final object is returned only if it is a kind of the requested type. On a mismatch,
      // the reference this method holds on it is released and null is returned.
      if (renderEffect != null)
      {
        if (renderEffect.Type.ContentClass.IsKindOf(type))
        {
          return renderEffect;
        }

        renderEffect.Release();
      }

      return null;
    }

    // Converts the effect between the color, intensity and RGBW kinds if the requested type is of another kind.
    private static DesignTimeContentObject CreateMixedColorEffect2DPreferred(DesignTimeContentObject effect, ContentClass type)
    {
      // A null effect passes through unchanged. So does one whose kind already matches type, or
      // one that is neither color, intensity nor RGBW.
      if (effect != null)
      {
        var resultEffectType = effect.Type.ContentClass;

        // The three branches cover the six ordered pairs of differing kinds. The kind tests also
        // accept transform effects, so a transform wrapper is first reduced by FindRenderEffect to
        // its single inner render effect.
        if (IsColorEffect(resultEffectType) && IsIntensityEffect(type) ||
            IsIntensityEffect(resultEffectType) && IsColorEffect(type))
        {
          DesignTimeContentObject kernelEffect = FindRenderEffect(effect);

          // The incoming reference is released only after FindRenderEffect has given the inner
          // effect its own reference. When no single render effect is found, the result is null.
          effect.Release();

          // Example: a color transform effect wrapping one 2D color render effect, asked for as an
          // intensity type, yields a DecolorizeEffect.Type2D whose input is that render effect.
          effect = kernelEffect == null ? null : CreateMixedEffect2DPreferred(kernelEffect);
        }
        else if (IsColorEffect(resultEffectType) && IsRgbwEffect(type) ||
                 IsRgbwEffect(resultEffectType) && IsColorEffect(type))
        {
          DesignTimeContentObject kernelEffect = FindRenderEffect(effect);

          effect.Release();

          effect = kernelEffect == null ? null : CreateMixedEffect2DPreferred2(kernelEffect);
        }
        else if (IsIntensityEffect(resultEffectType) && IsRgbwEffect(type) ||
                 IsRgbwEffect(resultEffectType) && IsIntensityEffect(type))
        {
          DesignTimeContentObject kernelEffect = FindRenderEffect(effect);

          effect.Release();

          effect = kernelEffect == null ? null : CreateMixedEffect2DPreferred3(kernelEffect);
        }
      }

      return effect;
    }

    /// <summary>
    /// Returns the single render effect the specified effect is or contains, with an added reference,
    /// or null if there is none or more than one.
    /// </summary>
    public static DesignTimeContentObject FindRenderEffect(DesignTimeContentObject effect)
    {
      DesignTimeContentObject renderEffect = null;

      // An effect that is itself a render effect is chosen as is; its children are not examined.
      if (effect.Type.ContentClass.IsKindOf(RenderEffect.Class))
      {
        renderEffect = effect;
      }
      else
      {
        // In the first pass, direct children that are render effects are collected. A second one
        // makes the result ambiguous, and the method returns null without adding any reference.
        foreach (DesignTimeProperty property in effect.Properties)
        {
          if (property.Value is DesignTimeContentObject child && child.Type.ContentClass.IsKindOf(RenderEffect.Class))
          {
            if (renderEffect != null)
              return null;
            renderEffect = child;
          }
        }

        if (renderEffect == null)
        {
          // The second pass runs only when no direct render child exists. Each transform-effect
          // child is searched recursively, so render effects nested under chains of transforms are
          // found. Properties holding anything other than a content object are ignored in both
          // passes.
          foreach (DesignTimeProperty property in effect.Properties)
          {
            if (property.Value is DesignTimeContentObject child && child.Type.ContentClass.IsKindOf(TransformEffect.Class))
            {
              DesignTimeContentObject nestedEffect = FindRenderEffect(child);
              if (nestedEffect != null)
              {
                // The recursive call added a reference, which is dropped at once so the net count
                // is unchanged; the single reference for the result is added at the end. Two
                // transform children that each lead to a render effect give null.
                nestedEffect.Release();
                if (renderEffect != null)
                  return null;
                renderEffect = nestedEffect;
              }
            }
          }
        }
      }

      // Example: an effect with one transform child wrapping one render effect R returns R with
      // exactly one added reference. With two direct render children it returns null.
      renderEffect?.AddReference();
      return renderEffect;
    }

    // Converts a color render effect into an intensity render effect and vice versa.
    private static DesignTimeContentObject CreateMixedEffect2DPreferred(DesignTimeContentObject effect)
    {
      // Color is tested before intensity, and within each kind 1D before 2D before 3D; the first
      // matching render class picks the converter's dimension.
      ContentClass effectType = effect.Type.ContentClass;
      if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
      {
        return CreateMixedEffectColor2DPreferred(effect, DecolorizeEffect.Type1D);
      }
      if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
      {
        return CreateMixedEffectColor2DPreferred(effect, DecolorizeEffect.Type2D);
      }
      if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
      {
        return CreateMixedEffectColor2DPreferred(effect, DecolorizeEffect.Type3D);
      }
      if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
      {
        // Intensity becomes color through ColorizeEffect, whose gradient is set in
        // CreateColorizedEffect.
        return CreateColorizedEffect(effect, ColorizeEffect.Type1D);
      }
      if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
      {
        return CreateColorizedEffect(effect, ColorizeEffect.Type2D);
      }

      if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
      {
        return CreateColorizedEffect(effect, ColorizeEffect.Type3D);
      }

      // An effect of neither kind is released here. Every path of this method therefore consumes
      // the caller's reference on effect, either here or inside the wrapping helper.
      effect.Release();
      return null;
    }

    // Converts a color render effect into an RGBW render effect and vice versa.
    private static DesignTimeContentObject CreateMixedEffect2DPreferred2(DesignTimeContentObject effect)
    {
      // Color becomes RGBW through ColorToRgbwEffect and RGBW becomes color through
      // RgbwToColorEffect, at the dimension of the first matching render class.
      var effectType = effect.Type.ContentClass;
      if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
      {
        return CreateMixedEffectColorToRgbw(effect, ColorToRgbwEffect.Type1D);
      }
      else if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
      {
        return CreateMixedEffectColorToRgbw(effect, ColorToRgbwEffect.Type2D);
      }
      else if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
      {
        return CreateMixedEffectColorToRgbw(effect, ColorToRgbwEffect.Type3D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
      {
        return CreateMixedEffect3(effect, RgbwToColorEffect.Type1D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
      {
        return CreateMixedEffect3(effect, RgbwToColorEffect.Type2D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect3D))
      {
        return CreateMixedEffect3(effect, RgbwToColorEffect.Type3D);
      }

      // An unmatched effect is released, so the caller's reference is consumed on every path.
      effect.Release();

      return null;
    }

    // Converts an intensity render effect into an RGBW render effect and vice versa.
    private static DesignTimeContentObject CreateMixedEffect2DPreferred3(DesignTimeContentObject effect)
    {
      // Intensity becomes RGBW through IntensityAsWEffect and RGBW becomes intensity through
      // DecolorizeRgbwEffect, again testing 1D, then 2D, then 3D.
      var effectType = effect.Type.ContentClass;
      if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
      {
        return CreateMixedEffectRgbw2DPreferred(effect, IntensityAsWEffect.Type1D);
      }
      else if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
      {
        return CreateMixedEffectRgbw2DPreferred(effect, IntensityAsWEffect.Type2D);
      }
      else if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
      {
        return CreateMixedEffectRgbw2DPreferred(effect, IntensityAsWEffect.Type3D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
      {
        return CreateMixedEffect2(effect, DecolorizeRgbwEffect.Type1D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
      {
        return CreateMixedEffect2(effect, DecolorizeRgbwEffect.Type2D);
      }
      else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect3D))
      {
        return CreateMixedEffect2(effect, DecolorizeRgbwEffect.Type3D);
      }

      // An unmatched effect is released, as in the two sibling converters.
      effect.Release();

      return null;
    }

    /// <summary>
    /// Each kind-and-dimension test accepts both the render class and the transform class of that
    /// kind and dimension. The kind-only tests OR the three dimensions together.
    /// </summary>
    private static bool IsColorEffect1D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
        return true;
      if (contentClass.IsKindOf(ColorEffectContentClasses.TransformEffect1D))
        return true;
      return false;
    }

    private static bool IsColorEffect(ContentClass contentClass)
    {
      if (IsColorEffect1D(contentClass) || IsColorEffect2D(contentClass) || IsColorEffect3D(contentClass))
        return true;
      return false;
    }

    private static bool IsColorEffect2D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
        return true;
      if (contentClass.IsKindOf(ColorEffectContentClasses.TransformEffect2D))
        return true;
      return false;
    }

    private static bool IsColorEffect3D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect3D))
        return true;
      if (contentClass.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
        return true;
      return false;
    }

    private static bool IsIntensityEffect1D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
        return true;
      if (contentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect1D))
        return true;
      return false;
    }

    private static bool IsIntensityEffect(ContentClass contentClass)
    {
      if (IsIntensityEffect1D(contentClass) || IsIntensityEffect2D(contentClass) || IsIntensityEffect3D(contentClass))
        return true;
      return false;
    }

    private static bool IsIntensityEffect2D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
        return true;
      if (contentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect2D))
        return true;
      return false;
    }

    private static bool IsIntensityEffect3D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
        return true;
      if (contentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
        return true;
      return false;
    }

    private static bool IsRgbwEffect1D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
        return true;
      if (contentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect1D))
        return true;
      return false;
    }

    private static bool IsRgbwEffect(ContentClass contentClass)
    {
      if (IsRgbwEffect1D(contentClass) || IsRgbwEffect2D(contentClass) || IsRgbwEffect3D(contentClass))
        return true;
      return false;
    }

    private static bool IsRgbwEffect2D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
        return true;
      if (contentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect2D))
        return true;
      return false;
    }

    private static bool IsRgbwEffect3D(ContentClass contentClass)
    {
      if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect3D))
        return true;
      if (contentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect3D))
        return true;
      return false;
    }

    /// <summary>
    /// These dimension tests span all three kinds. Because they rest on the tests above, they also
    /// accept transform effects, not only render effects.
    /// </summary>
    private static bool IsRenderEffect1D(ContentClass contentClass)
    {
      if (IsColorEffect1D(contentClass) || IsIntensityEffect1D(contentClass) || IsRgbwEffect1D(contentClass))
        return true;
      return false;
    }

    private static bool IsRenderEffect2D(ContentClass contentClass)
    {
      if (IsRgbwEffect2D(contentClass) || IsColorEffect2D(contentClass) || IsIntensityEffect2D(contentClass))
        return true;
      return false;
    }

    private static bool IsRenderEffect3D(ContentClass contentClass)
    {
      if (IsRgbwEffect3D(contentClass) || IsColorEffect3D(contentClass) || IsIntensityEffect3D(contentClass))
        return true;
      return false;
    }

    /// <summary>
    /// Returns the same render effect, or a mixed version if necessary, with the requested type.
    /// </summary>
    private static DesignTimeContentObject CreateMixedEffect1D(ContentClass type, DesignTimeContentObject effect)
    {
      // Only a 1D effect with a 2D or 3D target is wrapped. Any other effect, including null,
      // passes through unchanged.
      if (effect != null)
      {
        ContentClass effectType = effect.Type.ContentClass;

        if (IsRenderEffect1D(effectType) && (IsRenderEffect2D(type) || IsRenderEffect3D(type)))
        {
          DesignTimeContentObject resultEffect = null;

          // The wrapper is chosen from the render class alone. A 1D transform effect passes the
          // test above but matches none of these three, so it ends up as null.
          if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
          {
            resultEffect = CreateMixedEffect1D(effect, Span1DTo2DIntensityEffect.Type);
          }
          else if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect1D))
          {
            resultEffect = CreateMixedEffect1D(effect, Span1DTo2DColorEffect.Type);
          }
          else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
          {
            resultEffect = CreateMixedEffect1D(effect, Span1DTo2DRgbwEffect.Type);
          }

          effect = resultEffect;
        }
      }

      return effect;
    }

    /// <summary>
    /// Returns the same render effect, or a mixed version if necessary, with the requested type.
    /// </summary>
    private static DesignTimeContentObject CreateMixedEffect2D(ContentClass type, DesignTimeContentObject effect)
    {
      if (effect != null)
      {
        ContentClass effectType = effect.Type.ContentClass;

        // Only a 2D effect with a 3D target is wrapped; with a 1D or 2D target the effect passes
        // through unchanged.
        if (IsRenderEffect2D(effectType) && IsRenderEffect3D(type))
        {
          DesignTimeContentObject resultEffect = null;

          // As in the 1D stage, a 2D transform effect matches none of these render classes and
          // becomes null.
          if (effectType.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
          {
            resultEffect = CreateMixedEffect1D2D(effect, Span2DTo3DIntensityEffect.Type);
          }
          else if (effectType.IsKindOf(ColorEffectContentClasses.RenderEffect2D))
          {
            resultEffect = CreateMixedEffect1D2D(effect, Span2DTo3DColorEffect.Type);
          }
          else if (effectType.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
          {
            resultEffect = CreateMixedEffect1D2D(effect, Span2DTo3DRgbwEffect.Type);
          }

          effect = resultEffect;
        }
      }

      return effect;
    }

    /// <summary>
    /// Returns the property through which the possibly mixed effect is to be connected to its OWNER, where OWNER is the content class of
    /// the owning content object.
    /// </summary>
    internal static DesignTimeProperty GetMixedEffectOutput(DesignTimeContentObject mixedEffect)
    {
      DesignTimeProperty result;

      // Classes are tested in the order sequence item, effect layer, layered effect, so an object
      // that is a kind of more than one of them gets the first matching property.
      if (mixedEffect.Type.ContentClass.IsKindOf(SequenceItem.Class))
      {
        // The class test is against SequenceItem, but the property identifier comes from
        // ChannelGroupEffectSequenceItem.
        result = mixedEffect.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect);
      }
      else if (mixedEffect.Type.ContentClass.IsKindOf(EffectLayer.Class))
      {
        result = mixedEffect.FindPropertyByIdentifier(EffectLayer.PropertyNameEffect);
      }
      else if (mixedEffect.Type.ContentClass.IsKindOf(LayeredEffect.Class))
      {
        // For a layered effect, the output is its background property.
        result = mixedEffect.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground);
      }
      else
      {
        throw new ArgumentException("The specified content class was not one of LayeredEffect, EffectLayer, or SequenceItem.");
      }

      return result;
    }

    // Returns the effect layer of the suitable type to hold the specified render effect, or null if
    // none of the possible types is suitable.
    internal static ContentObjectType GetSuitableEffectLayerTypes(ContentClass contentClass)
    {
      // Matching uses == on the content class, not IsKindOf. Only these nine exact classes map to
      // a type, and any derived or other class returns null.
      if (contentClass == IntensityEffectLayer.Class1D)
        return IntensityEffectLayer.Type1D;
      if (contentClass == IntensityEffectLayer.Class2D)
        return IntensityEffectLayer.Type2D;
      if (contentClass == IntensityEffectLayer.Class3D)
        return IntensityEffectLayer.Type3D;
      if (contentClass == ColorEffectLayer.Class1D)
        return ColorEffectLayer.Type1D;
      if (contentClass == ColorEffectLayer.Class2D)
        return ColorEffectLayer.Type2D;
      if (contentClass == ColorEffectLayer.Class3D)
        return ColorEffectLayer.Type3D;
      if (contentClass == RgbwEffectLayer.Class1D)
        return RgbwEffectLayer.Type1D;
      if (contentClass == RgbwEffectLayer.Class2D)
        return RgbwEffectLayer.Type2D;
      if (contentClass == RgbwEffectLayer.Class3D)
        return RgbwEffectLayer.Type3D;
      return null;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffect1D(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // Each wrapper helper creates its object in the input's Owner, stores the input in the
      // wrapper's effect property and then releases the caller's reference on the input. The
      // caller thereby swaps its handle on renderEffect for the returned wrapper.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(Span1DTo2DEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffect1D2D(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // This matches the 1D-to-2D helper but uses the Span2DTo3DEffect property identifier.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(Span2DTo3DEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffect(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // This builds the final blended wrapper of the two-argument overload; the input goes into
      // the BlendedEffect property.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(BlendedEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance
    // and whose gradient is set to gray.
    private static DesignTimeContentObject CreateColorizedEffect(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // Unlike the other helpers, this one sets a second property on the created object before the
      // input's reference is released.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(ColorizeEffect.PropertyNameEffect)).Value = renderEffect;
      ((DesignTimeProperty<ProPhotoGradient>)result.FindPropertyByIdentifier(ColorizeEffect.PropertyNameGradient)).Value = ProPhotoGradient.GrayGradient;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffectColorToRgbw(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // This is used for color-to-RGBW; the input goes into the ColorToRgbwEffect property.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(ColorToRgbwEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffectColor2DPreferred(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // This is used for color-to-intensity; the input goes into the DecolorizeEffect property.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(DecolorizeEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffect2(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      // The property is looked up by identifier and then cast. If the created type lacks it, or it
      // is not a content-object property, the cast or assignment throws.
      DesignTimeProperty wProp = result.FindPropertyByIdentifier(DecolorizeRgbwEffect.PropertyNameEffect);
      ((DesignTimeProperty<DesignTimeContentObject>)wProp).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffectRgbw2DPreferred(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      // This is used for intensity-to-RGBW; the input goes into the IntensityAsWEffect property.
      var wProp = result.FindPropertyByIdentifier(IntensityAsWEffect.PropertyNameEffect);
      ((DesignTimeProperty<DesignTimeContentObject>)wProp).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    // Creates an effect of the specified effectType whose input is set to the specified renderEffect instance.
    private static DesignTimeContentObject CreateMixedEffect3(DesignTimeContentObject renderEffect, ContentObjectType effectType)
    {
      // This is used for RGBW-to-color; the input goes into the RgbwToColorEffect property.
      DesignTimeContentObject result = renderEffect.Owner.CreateObject(effectType);
      ((DesignTimeProperty<DesignTimeContentObject>)result.FindPropertyByIdentifier(RgbwToColorEffect.PropertyNameEffect)).Value = renderEffect;
      renderEffect.Release();
      return result;
    }

    /// <summary>
    /// FindTransformableBlendType builds this on first use, and it is then kept for the life of the
    /// process. Each blend method type maps to its counterparts in the two other kinds.
    /// </summary>
    private static Dictionary<ContentObjectType, Tuple<ContentObjectType, ContentObjectType>> BlendTypesConversionMap;

    private static void InitializeBlendTypesConversionMap()
    {
      // Dictionary.Add throws on a duplicate key, so each blend type may appear only once across
      // the three regions below.
      BlendTypesConversionMap = new Dictionary<ContentObjectType, Tuple<ContentObjectType, ContentObjectType>>();

      #region Color Blends

      // Color keys map to (intensity, RGBW). A null item means that kind has no counterpart, as
      // for the color, hue, luminosity and saturation methods.
      BlendTypesConversionMap.Add(
        ColorBurnColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          IntensityBurnIntensityBlendMethod.Type,
          RgbwBurnBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ColorColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      BlendTypesConversionMap.Add(
        ColorDodgeColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          IntensityDodgeIntensityBlendMethod.Type,
          RgbwDodgeRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DarkenColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DarkenIntensityBlendMethod.Type,
          DarkenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DifferenceColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DifferenceIntensityBlendMethod.Type,
          DifferenceRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DivideColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DivideIntensityBlendMethod.Type,
          DivideRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ExclusionColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ExclusionIntensityBlendMethod.Type,
          ExclusionRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        HardLightColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          HardLightIntensityBlendMethod.Type,
          HardLightRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        HueColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      BlendTypesConversionMap.Add(
        LightenColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          LightenIntensityBlendMethod.Type,
          LightenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        LuminosityColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      BlendTypesConversionMap.Add(
        MultiplyColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          MultiplyIntensityBlendMethod.Type,
          MultiplyRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        NormalColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          NormalIntensityBlendMethod.Type,
          NormalRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        OverlayColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          OverlayIntensityBlendMethod.Type,
          OverlayRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        SaturationColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      BlendTypesConversionMap.Add(
        ScreenColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ScreenIntensityBlendMethod.Type,
          ScreenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        SoftLightColorBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          SoftLightIntensityBlendMethod.Type,
          SoftLightRgbwBlendMethod.Type));

      #endregion

      #region Intensity Blends

      // Intensity keys map to (color, RGBW).
      BlendTypesConversionMap.Add(
        DarkenIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DarkenColorBlendMethod.Type,
          DarkenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DifferenceIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DifferenceColorBlendMethod.Type,
          DifferenceRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DivideIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DivideColorBlendMethod.Type,
          DivideRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ExclusionIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ExclusionColorBlendMethod.Type,
          ExclusionRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        HardLightIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          HardLightColorBlendMethod.Type,
          HardLightRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        IntensityBurnIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ColorBurnColorBlendMethod.Type,
          RgbwBurnBlendMethod.Type));

      BlendTypesConversionMap.Add(
        IntensityDodgeIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ColorDodgeColorBlendMethod.Type,
          RgbwDodgeRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        LightenIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          LightenColorBlendMethod.Type,
          LightenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        MultiplyIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          MultiplyColorBlendMethod.Type,
          MultiplyRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        NormalIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          NormalColorBlendMethod.Type,
          NormalRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        OverlayIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          OverlayColorBlendMethod.Type,
          OverlayRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ScreenIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ScreenColorBlendMethod.Type,
          ScreenRgbwBlendMethod.Type));

      BlendTypesConversionMap.Add(
        SoftLightIntensityBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          SoftLightColorBlendMethod.Type,
          SoftLightRgbwBlendMethod.Type));

      #endregion

      #region RGBW Blends

      // RGBW keys map to (color, intensity). The color-only and white-only methods have no
      // counterpart in either kind.
      BlendTypesConversionMap.Add(
        ColorOnlyBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      BlendTypesConversionMap.Add(
        DarkenRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DarkenColorBlendMethod.Type,
          DarkenIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DifferenceRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DifferenceColorBlendMethod.Type,
          DifferenceIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        DivideRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          DivideColorBlendMethod.Type,
          DivideIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ExclusionRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ExclusionColorBlendMethod.Type,
          ExclusionIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        HardLightRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          HardLightColorBlendMethod.Type,
          HardLightIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        LightenRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          LightenColorBlendMethod.Type,
          LightenIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        MultiplyRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          MultiplyColorBlendMethod.Type,
          MultiplyIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        NormalRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          NormalColorBlendMethod.Type,
          NormalIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        OverlayRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          OverlayColorBlendMethod.Type,
          OverlayIntensityBlendMethod.Type));


      BlendTypesConversionMap.Add(
        RgbwBurnBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ColorBurnColorBlendMethod.Type,
          IntensityBurnIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        RgbwDodgeRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ColorDodgeColorBlendMethod.Type,
          IntensityDodgeIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        ScreenRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          ScreenColorBlendMethod.Type,
          ScreenIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        SoftLightRgbwBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          SoftLightColorBlendMethod.Type,
          SoftLightIntensityBlendMethod.Type));

      BlendTypesConversionMap.Add(
        WhiteOnlyBlendMethod.Type,
        new Tuple<ContentObjectType, ContentObjectType>(
          null,
          null));

      #endregion
    }

    /// <summary>
    /// Attempts to find a version of the <paramref name="from"/> blend type that can be transformed into the
    /// <paramref name="to"/> effect type. If such a type was found it is returned, otherwise the method
    /// returns null. If the <paramref name="from"/> and <paramref name="to"/> types are equivalent (meaning
    /// they use the same blend method) the <paramref name="from"/> parameter is returned.
    /// </summary>
    /// <param name="from">The blend type to convert.</param>
    /// <param name="to">The desired target effect type.</param>
    /// <returns>A version of the <paramref name="from"/> type that generates the desired
    /// <paramref name="to"/>, or null if no such blend type exists.</returns>
    public static ContentObjectType FindTransformableBlendType(ContentObjectType from, ContentObjectType to)
    {
      // A type that is already a kind of the target's class is returned as is, before the table is
      // touched.
      if (from.ContentClass.IsKindOf(to.ContentClass))
      {
        return from;
      }

      // The table is built only on the first call that needs it.
      if (BlendTypesConversionMap is null)
      {
        InitializeBlendTypesConversionMap();
      }

      // A type absent from the table falls through to null.
      if (BlendTypesConversionMap != null && BlendTypesConversionMap.TryGetValue(from, out Tuple<ContentObjectType, ContentObjectType> types))
      {
        // Both items are checked against the target class, so the tuple order only decides which
        // is returned when both would match. Example: from MultiplyColorBlendMethod.Type with an
        // intensity target finds (MultiplyIntensity, MultiplyRgbw), and Item1 is returned if its
        // class is a kind of the target's class.
        if (types.Item1 != null && types.Item1.ContentClass.IsKindOf(to.ContentClass))
        {
          return types.Item1;
        }

        if (types.Item2 != null && types.Item2.ContentClass.IsKindOf(to.ContentClass))
        {
          return types.Item2;
        }
      }

      // This is reached for unmapped types and for entries with two null items, such as
      // HueColorBlendMethod. It is also reached when neither counterpart fits the target.
      return null;
    }
  }
}
