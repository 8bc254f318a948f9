/*
 * Maps content type identifiers to the names of their script wrapper classes, and keeps two fixed
 * sets of type names, exposed as BaseClasses and BaseInterfaces. ContentObjectAccessor.GetObject
 * calls GetWrapperName, joins the result to its own namespace, and looks that type up with
 * Type.GetType. If the type is found, it wraps the runtime object in it; if not, it returns the
 * raw object. The static constructor fills both sets once, before any member of the class is first
 * used, and nothing in this class changes them afterwards. Every lookup by name, in the dictionary
 * or the sets, is an exact, case-sensitive ordinal string match.
 */
using System.Collections.Generic;

namespace Scripting
{
    // ReSharper disable UnusedMethodReturnValue.Global
    public static class ScriptClassesInfo
    {
        /// <summary>
        /// Backing set for BaseClasses. The static constructor creates and fills it, so it is never
        /// null once the class can be used. readonly only stops the field from being pointed at
        /// another set; the set's contents can still change through the property.
        /// </summary>
        private static readonly HashSet<string> _baseClasses;
        /// <summary>
        /// Backing set for BaseInterfaces. It is a separate object from _baseClasses, even though
        /// the constructor fills both with the same names in the same order.
        /// </summary>
        private static readonly HashSet<string> _baseInterfaces;
        /// <summary>
        /// Wrapper class names of the content types whose wrapper is not named after the type: the
        /// content model (what shows store) names the ActionPad types Ap... (ApColorPicker, ...),
        /// their wrappers are named ActionPad...Control.
        /// </summary>
        private static readonly Dictionary<string, string> _wrapperNames = new Dictionary<string, string>
        {
            { "ApContent", "ActionPad" }, { "CodeEditorTabList", "ActionPadTabControl" }, { "ApButton", "ActionPadButtonControl" },
            { "ApToggleButton", "ActionPadToggleButtonControl" }, { "ApImage", "ActionPadImageControl" }, { "CodeEditorLabel", "ActionPadLabelControl" },
            { "ApSlider", "ActionPadFaderControl" }, { "ApIFrame", "ActionPadIFrameControl" }, { "ApColorPicker", "ActionPadColorPickerControl" },
            { "ApColorPickerWheel", "ActionPadColorPickerWheelControl" }, { "ApPageInformation", "ActionPadPageInformation" }
        };

        /// <summary>
        /// The name of the wrapper class of a content type (or class) identifier: the identifier
        /// itself, or the ActionPad wrapper's name for an ActionPad type.
        /// </summary>
        public static string GetWrapperName(string identifier)
        {
            // Receives the mapped wrapper name when TryGetValue finds the identifier; it is
            // ignored otherwise.
            string name;
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key; with the check, null simply comes back as null.
            // Matching is exact: "ApSlider" gives "ActionPadFaderControl", which GetObject turns
            // into Scripting.ActionPadFaderControl. "apslider" or "Sequence" are not keys and come
            // back unchanged. So for every type not in the map, the wrapper class must carry the
            // content type's own identifier as its name, or Type.GetType finds nothing and
            // GetObject returns the unwrapped object.
            return identifier != null && _wrapperNames.TryGetValue(identifier, out name) ? name : identifier;
        }

        /// <summary>
        /// Returns the single set built by the static constructor, not a copy. An Add or Remove by
        /// any caller is therefore seen by every other reader for as long as the process runs.
        /// </summary>
        public static HashSet<string> BaseClasses
        {
            // There is no setter, so the reference stays fixed; only the contents can be altered
            // through it.
            get { return _baseClasses; }
        }

        /// <summary>
        /// Shares its instance with callers in the same way as BaseClasses. It starts with exactly
        /// the names BaseClasses starts with, but a change to one set is not mirrored in the other.
        /// </summary>
        public static HashSet<string> BaseInterfaces
        {
            // Returns the field itself, never null after type initialization.
            get { return _baseInterfaces; }
        }

        /// <summary>
        /// Runs once, before the first access to any static member, and after the _wrapperNames
        /// initializer has already run. If this body threw, the type would become unusable and
        /// every later access would raise TypeInitializationException. The body makes only Add
        /// calls with literal strings.
        /// </summary>
        static ScriptClassesInfo()
        {
            // Initialize the hash sets
            _baseClasses = new HashSet<string>();
            // Both sets use the default string comparer, so a membership test needs the exact
            // spelling and casing listed below.
            _baseInterfaces = new HashSet<string>();

            // Add the base classes to _baseClass
            _baseClasses.Add("Sequence");
            // Adding a name that is already present makes Add return false and leaves the set as
            // it was, so a repeated line changes nothing. The return values are discarded
            // throughout.
            _baseClasses.Add("SequenceItem");
            _baseClasses.Add("FadeConfiguration");
            _baseClasses.Add("RuntimeContentObject");
            _baseClasses.Add("PropertyKeyframing");
            _baseClasses.Add("AnimationDescription");
            _baseClasses.Add("PropertyAnimator");
            _baseClasses.Add("SequenceCue");
            _baseClasses.Add("SequenceTriggerPoint");
            // From here the names come in runs per dimension and channel kind: a sequence item or
            // layer name, then its TransformEffect and Effect names, e.g.
            // ColorEffect2DSequenceItem, Color2DTransformEffect, Color2DEffect.
            _baseClasses.Add("ColorEffect2DSequenceItem");
            _baseClasses.Add("Color2DTransformEffect");
            _baseClasses.Add("Color2DEffect");
            _baseClasses.Add("TransformEffect");
            // The shared names TransformEffect and Effect appear once, after the first run that
            // brings them in. Later runs do not repeat them, and repeating them would not change
            // the set.
            _baseClasses.Add("Effect");
            _baseClasses.Add("ChannelGroupEffectSequenceItem");
            _baseClasses.Add("ChannelGroupEffect2DSequenceItem");
            _baseClasses.Add("ColorEffect3DSequenceItem");
            _baseClasses.Add("Color3DTransformEffect");
            _baseClasses.Add("Color3DEffect");
            _baseClasses.Add("ChannelGroupEffect3DSequenceItem");
            _baseClasses.Add("IntensityEffect2DSequenceItem");
            _baseClasses.Add("Intensity2DTransformEffect");
            _baseClasses.Add("Intensity2DEffect");
            _baseClasses.Add("IntensityEffect3DSequenceItem");
            _baseClasses.Add("Intensity3DTransformEffect");
            _baseClasses.Add("Intensity3DEffect");
            // Spellings are kept exactly as listed: RGBW is upper case here, but Rgbw in RgbwScene
            // and Span2DTo3DRgbwEffect. A test for "RgbwEffect2DSequenceItem" therefore finds
            // nothing.
            _baseClasses.Add("RGBWEffect2DSequenceItem");
            _baseClasses.Add("RGBW2DTransformEffect");
            _baseClasses.Add("RGBW2DEffect");
            _baseClasses.Add("RGBWEffect3DSequenceItem");
            _baseClasses.Add("RGBW3DTransformEffect");
            _baseClasses.Add("RGBW3DEffect");
            // MutexGroup and the four scene names sit between the 2D/3D runs and the 1D runs.
            // Position in a HashSet has no meaning for Contains, so entries can be moved freely
            // without changing any lookup.
            _baseClasses.Add("MutexGroup");
            _baseClasses.Add("ColorScene");
            _baseClasses.Add("ContentScene");
            _baseClasses.Add("IntensityScene");
            _baseClasses.Add("RgbwScene");
            // The 1D, 2D and 3D layer names for each channel kind are listed together. The shared
            // EffectLayer name appears once, after the first 1D intensity run.
            _baseClasses.Add("IntensityEffectLayer1D");
            _baseClasses.Add("Intensity1DTransformEffect");
            _baseClasses.Add("Intensity1DEffect");
            _baseClasses.Add("EffectLayer");
            _baseClasses.Add("IntensityEffectLayer2D");
            _baseClasses.Add("IntensityEffectLayer3D");
            _baseClasses.Add("ColorEffectLayer1D");
            _baseClasses.Add("Color1DTransformEffect");
            _baseClasses.Add("Color1DEffect");
            _baseClasses.Add("ColorEffectLayer2D");
            _baseClasses.Add("ColorEffectLayer3D");
            _baseClasses.Add("RGBWEffectLayer1D");
            _baseClasses.Add("RGBW1DTransformEffect");
            _baseClasses.Add("RGBW1DEffect");
            _baseClasses.Add("RGBWEffectLayer2D");
            _baseClasses.Add("RGBWEffectLayer3D");
            // Each Layered name is followed by the RenderEffect name of the same dimension and
            // channel kind, e.g. Layered2DColorEffect, then Color2DRenderEffect. The shared
            // RenderEffect and LayeredEffect names appear once, after the first pair.
            _baseClasses.Add("Layered1DIntensityEffect");
            _baseClasses.Add("Intensity1DRenderEffect");
            _baseClasses.Add("RenderEffect");
            _baseClasses.Add("LayeredEffect");
            _baseClasses.Add("Layered2DIntensityEffect");
            _baseClasses.Add("Intensity2DRenderEffect");
            _baseClasses.Add("Layered3DIntensityEffect");
            _baseClasses.Add("Intensity3DRenderEffect");
            _baseClasses.Add("Layered1DColorEffect");
            _baseClasses.Add("Color1DRenderEffect");
            _baseClasses.Add("Layered2DColorEffect");
            _baseClasses.Add("Color2DRenderEffect");
            _baseClasses.Add("Layered3DColorEffect");
            _baseClasses.Add("Color3DRenderEffect");
            _baseClasses.Add("Layered1DRgbwEffect");
            _baseClasses.Add("RGBW1DRenderEffect");
            _baseClasses.Add("Layered2DRgbwEffect");
            _baseClasses.Add("RGBW2DRenderEffect");
            _baseClasses.Add("Layered3DRgbwEffect");
            _baseClasses.Add("RGBW3DRenderEffect");
            // Each channel kind's BlendMode name appears once, right after the first Blended name
            // of that kind, e.g. IntensityBlendMode after Blended1DIntensityEffect, then the
            // shared BlendedIntensityEffect and BlendedEffect names.
            _baseClasses.Add("Blended1DIntensityEffect");
            _baseClasses.Add("IntensityBlendMode");
            _baseClasses.Add("BlendedIntensityEffect");
            _baseClasses.Add("BlendedEffect");
            _baseClasses.Add("Blended2DIntensityEffect");
            _baseClasses.Add("Blended3DIntensityEffect");
            _baseClasses.Add("Blended1DColorEffect");
            _baseClasses.Add("ColorBlendMode");
            _baseClasses.Add("BlendedColorEffect");
            _baseClasses.Add("Blended2DColorEffect");
            _baseClasses.Add("Blended3DColorEffect");
            _baseClasses.Add("Blended1DRGBWEffect");
            _baseClasses.Add("RgbwBlendMode");
            _baseClasses.Add("BlendedRGBWEffect");
            _baseClasses.Add("Blended2DRGBWEffect");
            _baseClasses.Add("Blended3DRGBWEffect");
            // The channel conversion runs follow a 1D, shared, 2D, 3D order, e.g.
            // RGBAChannel1DEffect, RGBAChannelEffect, RGBAChannel2DEffect, RGBAChannel3DEffect. In
            // the DecolorizeRGBW run, the shared name is DecolorizeRGBWAEffect.
            _baseClasses.Add("RGBAChannel1DEffect");
            _baseClasses.Add("RGBAChannelEffect");
            _baseClasses.Add("RGBAChannel2DEffect");
            _baseClasses.Add("RGBAChannel3DEffect");
            _baseClasses.Add("Colorized1DIntensityEffect");
            _baseClasses.Add("ColorizeEffect");
            _baseClasses.Add("Colorized2DIntensityEffect");
            _baseClasses.Add("Colorized3DIntensityEffect");
            _baseClasses.Add("RGBWAChannel1DEffect");
            _baseClasses.Add("RGBWAChannelEffect");
            _baseClasses.Add("RGBWAChannel2DEffect");
            _baseClasses.Add("RGBWAChannel3DEffect");
            _baseClasses.Add("DecolorizeRGBW1DEffect");
            _baseClasses.Add("DecolorizeRGBWAEffect");
            _baseClasses.Add("DecolorizeRGBW2DEffect");
            _baseClasses.Add("DecolorizeRGBW3DEffect");
            _baseClasses.Add("RGBWtoRGB1DEffect");
            _baseClasses.Add("RgbwToRgbEffect");
            _baseClasses.Add("RGBWtoRGB2DEffect");
            _baseClasses.Add("RGBWtoRGB3DEffect");
            _baseClasses.Add("Decolorize1DEffect");
            _baseClasses.Add("DecolorizeEffect");
            _baseClasses.Add("Decolorize2DEffect");
            _baseClasses.Add("Decolorize3DEffect");
            _baseClasses.Add("ColorToRgbw1DEffect");
            _baseClasses.Add("ColorToRgbwEffect");
            _baseClasses.Add("ColorToRgbw2DEffect");
            _baseClasses.Add("ColorToRgbw3DEffect");
            // Intensity effects follow, 1D first, then 2D, then 3D. Some 1D names carry the
            // dimension as a suffix (WhiteNoiseEffect1D) rather than in the middle
            // (Solid1DIntensityEffect), so each must be matched as written.
            _baseClasses.Add("Solid1DIntensityEffect");
            _baseClasses.Add("SolidChannelValueEffect");
            _baseClasses.Add("FadeIntensity1DEffect");
            _baseClasses.Add("FadeIntensityEffect");
            _baseClasses.Add("WhiteNoiseEffect1D");
            _baseClasses.Add("IntensityWipeEffect");
            _baseClasses.Add("TrigonometricIntensityEffect");
            _baseClasses.Add("IntensityGradientEffect");
            _baseClasses.Add("Solid2DIntensityEffect");
            _baseClasses.Add("FadeIntensity2DEffect");
            _baseClasses.Add("WhiteNoiseEffect2D");
            _baseClasses.Add("RunningTextEffect");
            // The shape and transform names come in pairs: a concrete intensity name, then its
            // shared form, e.g. TilingIntensityEffect, then TilingEffect. The color runs further
            // down reuse these shared names without listing them again.
            _baseClasses.Add("SimplexNoiseEffect");
            _baseClasses.Add("VoronoiNoiseEffect");
            _baseClasses.Add("CircularIntensityEffect");
            _baseClasses.Add("CircularEffect");
            _baseClasses.Add("RatioAdaptable");
            _baseClasses.Add("TangentialIntensityEffect");
            _baseClasses.Add("TangentialEffect");
            _baseClasses.Add("IntensitySpiralEffect");
            _baseClasses.Add("SpiralEffect");
            _baseClasses.Add("Span1DTo2DIntensityEffect");
            _baseClasses.Add("Span1DTo2DEffect");
            _baseClasses.Add("IntensitySceneEffect");
            _baseClasses.Add("SceneEffect");
            _baseClasses.Add("ClippingIntensityEffect");
            _baseClasses.Add("ClippingEffect");
            _baseClasses.Add("FlipIntensityEffect");
            _baseClasses.Add("FlipEffect");
            _baseClasses.Add("RotateIntensityEffect");
            _baseClasses.Add("RotateEffect");
            _baseClasses.Add("TilingIntensityEffect");
            _baseClasses.Add("TilingEffect");
            _baseClasses.Add("RectangleIntensityEffect");
            _baseClasses.Add("RectangleEffect");
            _baseClasses.Add("PolygonIntensityEffect");
            _baseClasses.Add("PolygonEffect");
            _baseClasses.Add("Solid3DIntensityEffect");
            _baseClasses.Add("FadeIntensity3DEffect");
            _baseClasses.Add("WhiteNoiseEffect3D");
            _baseClasses.Add("Span2DTo3DIntensityEffect");
            _baseClasses.Add("Span2DTo3DEffect");
            // Color effects repeat the dimension pattern. SolidColorFadeEffect has 2D and 3D names
            // with the dimension after Effect (SolidColorFadeEffect2D), unlike SolidColor2DEffect.
            // A name is found only with exactly the spelling callers test for.
            _baseClasses.Add("SolidColor1DEffect");
            _baseClasses.Add("ColorGradientEffect");
            _baseClasses.Add("SolidColorFadeEffect");
            _baseClasses.Add("SolidColor2DEffect");
            _baseClasses.Add("SolidColorFadeEffect2D");
            _baseClasses.Add("ParticleEffect");
            _baseClasses.Add("CircularColorEffect");
            _baseClasses.Add("TangentialColorEffect");
            _baseClasses.Add("ColorSpiralEffect");
            _baseClasses.Add("ColorSceneEffect");
            _baseClasses.Add("Span1DTo2DColorEffect");
            _baseClasses.Add("ClippingColorEffect");
            _baseClasses.Add("FlipColorEffect");
            _baseClasses.Add("RotateColorEffect");
            _baseClasses.Add("TilingColorEffect");
            _baseClasses.Add("VideoEffect");
            _baseClasses.Add("AspectRatioAdaptable");
            _baseClasses.Add("BitmapEffect");
            _baseClasses.Add("LiveVideoEffect");
            _baseClasses.Add("RectangleColorEffect");
            _baseClasses.Add("PolygonColorEffect");
            _baseClasses.Add("SolidColor3DEffect");
            _baseClasses.Add("SolidColorFadeEffect3D");
            _baseClasses.Add("Span2DTo3DColorEffect");
            // RGBW effects mix casings within one run: Span1DTo2DRGBWEffect for 2D but
            // Span2DTo3DRgbwEffect for 3D. A new entry needs the exact casing its counterpart
            // uses.
            _baseClasses.Add("SolidRGBW1DEffect");
            _baseClasses.Add("IntensityAsW1DEffect");
            _baseClasses.Add("IntensityAsWEffect");
            _baseClasses.Add("ColorAndIntensityAsRgbw1DEffect");
            _baseClasses.Add("ColorAndIntensityAsRgbwEffect");
            _baseClasses.Add("SolidRGBW2DEffect");
            _baseClasses.Add("IntensityAsW2DEffect");
            _baseClasses.Add("Span1DTo2DRGBWEffect");
            _baseClasses.Add("ColorAndIntensityAsRgbw2DEffect");
            _baseClasses.Add("RgbwSceneEffect");
            _baseClasses.Add("SolidRGBW3DEffect");
            _baseClasses.Add("IntensityAsW3DEffect");
            _baseClasses.Add("Span2DTo3DRgbwEffect");
            _baseClasses.Add("ColorAndIntensityAsRgbw3DEffect");
            // The four post-render names; the shared PostRenderEffect name is added only later,
            // next to ProjectInformation.
            _baseClasses.Add("PostRenderOpacityEffect");
            _baseClasses.Add("PostRenderChannelEffect");
            _baseClasses.Add("PostRenderIntensityEffect");
            _baseClasses.Add("PostRenderRgbwOpacityEffect");
            // Each value type has a Step name and a Linear name. StepAnimation, KeyFrameAnimation,
            // VectorAnimation and LinearAnimation appear once each, as shared names.
            _baseClasses.Add("BooleanStepAnimation");
            _baseClasses.Add("StepAnimation");
            _baseClasses.Add("KeyFrameAnimation");
            _baseClasses.Add("IntegerStepAnimation");
            _baseClasses.Add("LongStepAnimation");
            _baseClasses.Add("SingleStepAnimation");
            _baseClasses.Add("DoubleStepAnimation");
            _baseClasses.Add("AngleStepAnimation");
            _baseClasses.Add("VectorStepAnimation");
            _baseClasses.Add("VectorAnimation");
            _baseClasses.Add("IntegerLinearAnimation");
            _baseClasses.Add("LinearAnimation");
            _baseClasses.Add("LongLinearAnimation");
            _baseClasses.Add("SingleLinearAnimation");
            _baseClasses.Add("DoubleLinearAnimation");
            _baseClasses.Add("AngleLinearAnimation");
            _baseClasses.Add("VectorLinearAnimation");
            // ProjectInformation and PostRenderEffect stand outside the dimension runs.
            _baseClasses.Add("ProjectInformation");
            _baseClasses.Add("PostRenderEffect");
            // The ActionPad names include every value of _wrapperNames, from ActionPad and
            // ActionPadTabControl to ActionPadPageInformation, but none of its keys, such as
            // ApButton or CodeEditorLabel. A test against this set therefore needs the name
            // GetWrapperName returns, not the raw content identifier.
            _baseClasses.Add("ActionPadTabControl");
            _baseClasses.Add("ActionPad");
            _baseClasses.Add("ApItems");
            _baseClasses.Add("ActionPadBasic");
            _baseClasses.Add("ActionPadGridSettings");
            // Each control name is followed by the settings or helper names listed after it, e.g.
            // ActionPadButtonControl, then ActionPadButtonSettings, ActionPadControl,
            // ActionPadRect.
            _baseClasses.Add("ActionPadButtonControl");
            _baseClasses.Add("ActionPadButtonSettings");
            _baseClasses.Add("ActionPadControl");
            _baseClasses.Add("ActionPadRect");
            _baseClasses.Add("ActionPadTextSettings");
            _baseClasses.Add("ActionPadBackgroundImage");
            _baseClasses.Add("ActionPadImageAlignment");
            _baseClasses.Add("ActionPadToggleButtonControl");
            _baseClasses.Add("ActionPadImageControl");
            _baseClasses.Add("ActionPadLabelControl");
            _baseClasses.Add("ActionPadFaderControl");
            _baseClasses.Add("ActionPadIFrameControl");
            // The color picker controls are followed by their basic and advanced names; the wheel
            // control has only an advanced name listed.
            _baseClasses.Add("ActionPadColorPickerControl");
            _baseClasses.Add("ActionPadBasicColorPicker");
            _baseClasses.Add("ActionPadAdvanceColorPicker");
            _baseClasses.Add("ActionPadColorPickerWheelControl");
            _baseClasses.Add("ActionPadAdvanceColorPickerWheel");
            // Last class name; the interface list below starts again from Sequence.
            _baseClasses.Add("ActionPadPageInformation");

            // Add the base interfaces to _baseInterfaces
            _baseInterfaces.Add("Sequence");
            // The interface set is filled with the same names in the same order as the class set.
            // A name added to or removed from one list is not reflected in the other unless that
            // list is edited too.
            _baseInterfaces.Add("SequenceItem");
            _baseInterfaces.Add("FadeConfiguration");
            _baseInterfaces.Add("RuntimeContentObject");
            _baseInterfaces.Add("PropertyKeyframing");
            _baseInterfaces.Add("AnimationDescription");
            _baseInterfaces.Add("PropertyAnimator");
            _baseInterfaces.Add("SequenceCue");
            _baseInterfaces.Add("SequenceTriggerPoint");
            _baseInterfaces.Add("ColorEffect2DSequenceItem");
            _baseInterfaces.Add("Color2DTransformEffect");
            _baseInterfaces.Add("Color2DEffect");
            _baseInterfaces.Add("TransformEffect");
            _baseInterfaces.Add("Effect");
            _baseInterfaces.Add("ChannelGroupEffectSequenceItem");
            _baseInterfaces.Add("ChannelGroupEffect2DSequenceItem");
            _baseInterfaces.Add("ColorEffect3DSequenceItem");
            _baseInterfaces.Add("Color3DTransformEffect");
            _baseInterfaces.Add("Color3DEffect");
            _baseInterfaces.Add("ChannelGroupEffect3DSequenceItem");
            _baseInterfaces.Add("IntensityEffect2DSequenceItem");
            _baseInterfaces.Add("Intensity2DTransformEffect");
            _baseInterfaces.Add("Intensity2DEffect");
            _baseInterfaces.Add("IntensityEffect3DSequenceItem");
            _baseInterfaces.Add("Intensity3DTransformEffect");
            _baseInterfaces.Add("Intensity3DEffect");
            _baseInterfaces.Add("RGBWEffect2DSequenceItem");
            _baseInterfaces.Add("RGBW2DTransformEffect");
            _baseInterfaces.Add("RGBW2DEffect");
            _baseInterfaces.Add("RGBWEffect3DSequenceItem");
            _baseInterfaces.Add("RGBW3DTransformEffect");
            _baseInterfaces.Add("RGBW3DEffect");
            _baseInterfaces.Add("MutexGroup");
            _baseInterfaces.Add("ColorScene");
            _baseInterfaces.Add("ContentScene");
            _baseInterfaces.Add("IntensityScene");
            _baseInterfaces.Add("RgbwScene");
            _baseInterfaces.Add("IntensityEffectLayer1D");
            _baseInterfaces.Add("Intensity1DTransformEffect");
            _baseInterfaces.Add("Intensity1DEffect");
            _baseInterfaces.Add("EffectLayer");
            _baseInterfaces.Add("IntensityEffectLayer2D");
            _baseInterfaces.Add("IntensityEffectLayer3D");
            _baseInterfaces.Add("ColorEffectLayer1D");
            _baseInterfaces.Add("Color1DTransformEffect");
            _baseInterfaces.Add("Color1DEffect");
            _baseInterfaces.Add("ColorEffectLayer2D");
            _baseInterfaces.Add("ColorEffectLayer3D");
            _baseInterfaces.Add("RGBWEffectLayer1D");
            _baseInterfaces.Add("RGBW1DTransformEffect");
            _baseInterfaces.Add("RGBW1DEffect");
            _baseInterfaces.Add("RGBWEffectLayer2D");
            _baseInterfaces.Add("RGBWEffectLayer3D");
            // As in the class list, each Layered name is paired with its dimension's RenderEffect
            // name. The two lists line up entry by entry, which makes them easy to compare side by
            // side.
            _baseInterfaces.Add("Layered1DIntensityEffect");
            _baseInterfaces.Add("Intensity1DRenderEffect");
            _baseInterfaces.Add("RenderEffect");
            _baseInterfaces.Add("LayeredEffect");
            _baseInterfaces.Add("Layered2DIntensityEffect");
            _baseInterfaces.Add("Intensity2DRenderEffect");
            _baseInterfaces.Add("Layered3DIntensityEffect");
            _baseInterfaces.Add("Intensity3DRenderEffect");
            _baseInterfaces.Add("Layered1DColorEffect");
            _baseInterfaces.Add("Color1DRenderEffect");
            _baseInterfaces.Add("Layered2DColorEffect");
            _baseInterfaces.Add("Color2DRenderEffect");
            _baseInterfaces.Add("Layered3DColorEffect");
            _baseInterfaces.Add("Color3DRenderEffect");
            _baseInterfaces.Add("Layered1DRgbwEffect");
            _baseInterfaces.Add("RGBW1DRenderEffect");
            _baseInterfaces.Add("Layered2DRgbwEffect");
            _baseInterfaces.Add("RGBW2DRenderEffect");
            _baseInterfaces.Add("Layered3DRgbwEffect");
            _baseInterfaces.Add("RGBW3DRenderEffect");
            _baseInterfaces.Add("Blended1DIntensityEffect");
            _baseInterfaces.Add("IntensityBlendMode");
            _baseInterfaces.Add("BlendedIntensityEffect");
            _baseInterfaces.Add("BlendedEffect");
            _baseInterfaces.Add("Blended2DIntensityEffect");
            _baseInterfaces.Add("Blended3DIntensityEffect");
            _baseInterfaces.Add("Blended1DColorEffect");
            _baseInterfaces.Add("ColorBlendMode");
            _baseInterfaces.Add("BlendedColorEffect");
            _baseInterfaces.Add("Blended2DColorEffect");
            _baseInterfaces.Add("Blended3DColorEffect");
            _baseInterfaces.Add("Blended1DRGBWEffect");
            _baseInterfaces.Add("RgbwBlendMode");
            _baseInterfaces.Add("BlendedRGBWEffect");
            _baseInterfaces.Add("Blended2DRGBWEffect");
            _baseInterfaces.Add("Blended3DRGBWEffect");
            _baseInterfaces.Add("RGBAChannel1DEffect");
            _baseInterfaces.Add("RGBAChannelEffect");
            _baseInterfaces.Add("RGBAChannel2DEffect");
            _baseInterfaces.Add("RGBAChannel3DEffect");
            _baseInterfaces.Add("Colorized1DIntensityEffect");
            _baseInterfaces.Add("ColorizeEffect");
            _baseInterfaces.Add("Colorized2DIntensityEffect");
            _baseInterfaces.Add("Colorized3DIntensityEffect");
            _baseInterfaces.Add("RGBWAChannel1DEffect");
            _baseInterfaces.Add("RGBWAChannelEffect");
            _baseInterfaces.Add("RGBWAChannel2DEffect");
            _baseInterfaces.Add("RGBWAChannel3DEffect");
            _baseInterfaces.Add("DecolorizeRGBW1DEffect");
            _baseInterfaces.Add("DecolorizeRGBWAEffect");
            _baseInterfaces.Add("DecolorizeRGBW2DEffect");
            _baseInterfaces.Add("DecolorizeRGBW3DEffect");
            _baseInterfaces.Add("RGBWtoRGB1DEffect");
            _baseInterfaces.Add("RgbwToRgbEffect");
            _baseInterfaces.Add("RGBWtoRGB2DEffect");
            _baseInterfaces.Add("RGBWtoRGB3DEffect");
            _baseInterfaces.Add("Decolorize1DEffect");
            _baseInterfaces.Add("DecolorizeEffect");
            _baseInterfaces.Add("Decolorize2DEffect");
            _baseInterfaces.Add("Decolorize3DEffect");
            _baseInterfaces.Add("ColorToRgbw1DEffect");
            _baseInterfaces.Add("ColorToRgbwEffect");
            _baseInterfaces.Add("ColorToRgbw2DEffect");
            _baseInterfaces.Add("ColorToRgbw3DEffect");
            // The intensity effect names here match the class list's exactly, including the suffix
            // forms such as WhiteNoiseEffect1D.
            _baseInterfaces.Add("Solid1DIntensityEffect");
            _baseInterfaces.Add("SolidChannelValueEffect");
            _baseInterfaces.Add("FadeIntensity1DEffect");
            _baseInterfaces.Add("FadeIntensityEffect");
            _baseInterfaces.Add("WhiteNoiseEffect1D");
            _baseInterfaces.Add("IntensityWipeEffect");
            _baseInterfaces.Add("TrigonometricIntensityEffect");
            _baseInterfaces.Add("IntensityGradientEffect");
            _baseInterfaces.Add("Solid2DIntensityEffect");
            _baseInterfaces.Add("FadeIntensity2DEffect");
            _baseInterfaces.Add("WhiteNoiseEffect2D");
            _baseInterfaces.Add("RunningTextEffect");
            _baseInterfaces.Add("SimplexNoiseEffect");
            _baseInterfaces.Add("VoronoiNoiseEffect");
            _baseInterfaces.Add("CircularIntensityEffect");
            _baseInterfaces.Add("CircularEffect");
            _baseInterfaces.Add("RatioAdaptable");
            _baseInterfaces.Add("TangentialIntensityEffect");
            _baseInterfaces.Add("TangentialEffect");
            _baseInterfaces.Add("IntensitySpiralEffect");
            _baseInterfaces.Add("SpiralEffect");
            _baseInterfaces.Add("Span1DTo2DIntensityEffect");
            _baseInterfaces.Add("Span1DTo2DEffect");
            _baseInterfaces.Add("IntensitySceneEffect");
            _baseInterfaces.Add("SceneEffect");
            _baseInterfaces.Add("ClippingIntensityEffect");
            _baseInterfaces.Add("ClippingEffect");
            _baseInterfaces.Add("FlipIntensityEffect");
            _baseInterfaces.Add("FlipEffect");
            _baseInterfaces.Add("RotateIntensityEffect");
            _baseInterfaces.Add("RotateEffect");
            _baseInterfaces.Add("TilingIntensityEffect");
            _baseInterfaces.Add("TilingEffect");
            _baseInterfaces.Add("RectangleIntensityEffect");
            _baseInterfaces.Add("RectangleEffect");
            _baseInterfaces.Add("PolygonIntensityEffect");
            _baseInterfaces.Add("PolygonEffect");
            _baseInterfaces.Add("Solid3DIntensityEffect");
            _baseInterfaces.Add("FadeIntensity3DEffect");
            _baseInterfaces.Add("WhiteNoiseEffect3D");
            _baseInterfaces.Add("Span2DTo3DIntensityEffect");
            _baseInterfaces.Add("Span2DTo3DEffect");
            _baseInterfaces.Add("SolidColor1DEffect");
            _baseInterfaces.Add("ColorGradientEffect");
            _baseInterfaces.Add("SolidColorFadeEffect");
            _baseInterfaces.Add("SolidColor2DEffect");
            _baseInterfaces.Add("SolidColorFadeEffect2D");
            _baseInterfaces.Add("ParticleEffect");
            _baseInterfaces.Add("CircularColorEffect");
            _baseInterfaces.Add("TangentialColorEffect");
            _baseInterfaces.Add("ColorSpiralEffect");
            _baseInterfaces.Add("ColorSceneEffect");
            _baseInterfaces.Add("Span1DTo2DColorEffect");
            _baseInterfaces.Add("ClippingColorEffect");
            _baseInterfaces.Add("FlipColorEffect");
            _baseInterfaces.Add("RotateColorEffect");
            _baseInterfaces.Add("TilingColorEffect");
            _baseInterfaces.Add("VideoEffect");
            _baseInterfaces.Add("AspectRatioAdaptable");
            _baseInterfaces.Add("BitmapEffect");
            _baseInterfaces.Add("LiveVideoEffect");
            _baseInterfaces.Add("RectangleColorEffect");
            _baseInterfaces.Add("PolygonColorEffect");
            _baseInterfaces.Add("SolidColor3DEffect");
            _baseInterfaces.Add("SolidColorFadeEffect3D");
            _baseInterfaces.Add("Span2DTo3DColorEffect");
            _baseInterfaces.Add("SolidRGBW1DEffect");
            _baseInterfaces.Add("IntensityAsW1DEffect");
            _baseInterfaces.Add("IntensityAsWEffect");
            _baseInterfaces.Add("ColorAndIntensityAsRgbw1DEffect");
            _baseInterfaces.Add("ColorAndIntensityAsRgbwEffect");
            _baseInterfaces.Add("SolidRGBW2DEffect");
            _baseInterfaces.Add("IntensityAsW2DEffect");
            _baseInterfaces.Add("Span1DTo2DRGBWEffect");
            _baseInterfaces.Add("ColorAndIntensityAsRgbw2DEffect");
            _baseInterfaces.Add("RgbwSceneEffect");
            _baseInterfaces.Add("SolidRGBW3DEffect");
            _baseInterfaces.Add("IntensityAsW3DEffect");
            _baseInterfaces.Add("Span2DTo3DRgbwEffect");
            _baseInterfaces.Add("ColorAndIntensityAsRgbw3DEffect");
            _baseInterfaces.Add("PostRenderOpacityEffect");
            _baseInterfaces.Add("PostRenderChannelEffect");
            _baseInterfaces.Add("PostRenderIntensityEffect");
            _baseInterfaces.Add("PostRenderRgbwOpacityEffect");
            // The animation names match the class list's, with the same shared Step, KeyFrame,
            // Vector and Linear entries.
            _baseInterfaces.Add("BooleanStepAnimation");
            _baseInterfaces.Add("StepAnimation");
            _baseInterfaces.Add("KeyFrameAnimation");
            _baseInterfaces.Add("IntegerStepAnimation");
            _baseInterfaces.Add("LongStepAnimation");
            _baseInterfaces.Add("SingleStepAnimation");
            _baseInterfaces.Add("DoubleStepAnimation");
            _baseInterfaces.Add("AngleStepAnimation");
            _baseInterfaces.Add("VectorStepAnimation");
            _baseInterfaces.Add("VectorAnimation");
            _baseInterfaces.Add("IntegerLinearAnimation");
            _baseInterfaces.Add("LinearAnimation");
            _baseInterfaces.Add("LongLinearAnimation");
            _baseInterfaces.Add("SingleLinearAnimation");
            _baseInterfaces.Add("DoubleLinearAnimation");
            _baseInterfaces.Add("AngleLinearAnimation");
            _baseInterfaces.Add("VectorLinearAnimation");
            _baseInterfaces.Add("ProjectInformation");
            _baseInterfaces.Add("PostRenderEffect");
            _baseInterfaces.Add("ActionPadTabControl");
            _baseInterfaces.Add("ActionPad");
            // ApItems is the only name in either set that starts with Ap, and it is not a
            // _wrapperNames key, so GetWrapperName("ApItems") returns "ApItems" unchanged.
            _baseInterfaces.Add("ApItems");
            _baseInterfaces.Add("ActionPadBasic");
            _baseInterfaces.Add("ActionPadGridSettings");
            _baseInterfaces.Add("ActionPadButtonControl");
            _baseInterfaces.Add("ActionPadButtonSettings");
            _baseInterfaces.Add("ActionPadControl");
            _baseInterfaces.Add("ActionPadRect");
            _baseInterfaces.Add("ActionPadTextSettings");
            _baseInterfaces.Add("ActionPadBackgroundImage");
            _baseInterfaces.Add("ActionPadImageAlignment");
            _baseInterfaces.Add("ActionPadToggleButtonControl");
            _baseInterfaces.Add("ActionPadImageControl");
            _baseInterfaces.Add("ActionPadLabelControl");
            _baseInterfaces.Add("ActionPadFaderControl");
            _baseInterfaces.Add("ActionPadIFrameControl");
            _baseInterfaces.Add("ActionPadColorPickerControl");
            _baseInterfaces.Add("ActionPadBasicColorPicker");
            _baseInterfaces.Add("ActionPadAdvanceColorPicker");
            _baseInterfaces.Add("ActionPadColorPickerWheelControl");
            _baseInterfaces.Add("ActionPadAdvanceColorPickerWheel");
            // Closing entry. Once the constructor returns, both properties hand out these filled
            // sets.
            _baseInterfaces.Add("ActionPadPageInformation");
        }
    }
    // ReSharper restore UnusedMethodReturnValue.Global
}
