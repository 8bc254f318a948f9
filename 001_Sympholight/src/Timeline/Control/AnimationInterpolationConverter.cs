/*
 * Switches a property animation between step and linear interpolation by replacing its animation
 * spec with a new object of the matching type. The two public entry points differ only in which
 * lookup table they pass to the shared ConvertTo. The tables pair the six value kinds (int, long,
 * float, double, angle, vector) one to one in each direction. ConvertTo creates the replacement in
 * the same owner, copies the keyframes over, stores it on the animation and releases it. A spec
 * whose type is not a key of the chosen table is left untouched, logged as an error and reported
 * by returning false.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using log4net;

namespace Sympholight.Timeline.Control
{
    public static class AnimationInterpolationConverter
    {
        /// <summary>
        /// Filled on first use by the Logger property and not assigned anywhere else.
        /// </summary>
        private static ILog logger;

        /// <summary>
        /// Keys are step types and values their linear counterparts; each entry must stay the exact
        /// inverse of one in LinearToStep, so that a round trip restores the original type.
        /// </summary>
        private static readonly Dictionary<ContentObjectType, ContentObjectType> StepToLinear =
            new Dictionary<ContentObjectType, ContentObjectType>
            {
                { KeyFrameAnimationTypes.IntStepAnimation, KeyFrameAnimationTypes.IntLinearAnimation },
                { KeyFrameAnimationTypes.LongStepAnimation, KeyFrameAnimationTypes.LongLinearAnimation },
                { KeyFrameAnimationTypes.FloatStepAnimation, KeyFrameAnimationTypes.FloatLinearAnimation },
                { KeyFrameAnimationTypes.DoubleStepAnimation, KeyFrameAnimationTypes.DoubleLinearAnimation },
                { KeyFrameAnimationTypes.AngleStepAnimation, KeyFrameAnimationTypes.AngleLinearAnimation },
                { KeyFrameAnimationTypes.VectorStepAnimation, KeyFrameAnimationTypes.VectorLinearAnimation }
            };

        private static readonly Dictionary<ContentObjectType, ContentObjectType> LinearToStep =
            new Dictionary<ContentObjectType, ContentObjectType>
            {
                { KeyFrameAnimationTypes.IntLinearAnimation, KeyFrameAnimationTypes.IntStepAnimation },
                { KeyFrameAnimationTypes.LongLinearAnimation, KeyFrameAnimationTypes.LongStepAnimation },
                { KeyFrameAnimationTypes.FloatLinearAnimation, KeyFrameAnimationTypes.FloatStepAnimation },
                { KeyFrameAnimationTypes.DoubleLinearAnimation, KeyFrameAnimationTypes.DoubleStepAnimation },
                { KeyFrameAnimationTypes.AngleLinearAnimation, KeyFrameAnimationTypes.AngleStepAnimation },
                { KeyFrameAnimationTypes.VectorLinearAnimation, KeyFrameAnimationTypes.VectorStepAnimation }
            };

        private static ILog Logger
        {
            // Creates the log4net logger for this class on first access and reuses it afterwards.
            get { return logger ?? (logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType)); }
        }

        public static bool ConvertToLinear(DesignTimeContentObject propertyAnimation)
        {
            return ConvertTo(propertyAnimation, StepToLinear);
        }

        public static bool ConvertToStep(DesignTimeContentObject propertyAnimation)
        {
            return ConvertTo(propertyAnimation, LinearToStep);
        }

        private static bool ConvertTo(DesignTimeContentObject propertyAnimation,
            Dictionary<ContentObjectType, ContentObjectType> converter)
        {
            var currentSpec = propertyAnimation
                                .GetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(PropertyKeyframing.PropertyAnimationSpec);

            ContentObjectType currentAnimationType;
            // An already linear spec passed to ConvertToLinear misses here, because that table has
            // only step keys, so it falls through to the error path.
            if (converter.TryGetValue(currentSpec.Type, out currentAnimationType))
            {
                var newSpec = propertyAnimation.Owner.CreateObject(currentAnimationType);
                // Only the keyframe collection is carried over; other properties of the new spec
                // stay as CreateObject left them.
                newSpec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames).Value = currentSpec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames).Value;

                propertyAnimation.SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(
                    PropertyKeyframing.PropertyAnimationSpec, newSpec);

                // Release comes after SetPropertyValue, so the animation has already taken the new
                // spec when this reference is given up.
                newSpec.Release();

                return true;
            }

            Logger.Error("INTERNAL ERROR could not convert animation!");
            return false;
        }
    }
}
