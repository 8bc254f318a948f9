using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine.Animation
{
    /// <summary>
    /// Animates one property of an object: a property keyframing on the animation parent per
    /// animated value (one per component of a vector), whose key frame animation holds the
    /// property's value at the start and at the end of the parent's duration. Switches are
    /// animated in steps, numbers, angles and vectors linearly; other properties get none.
    /// </summary>
    public sealed class PropertyKeyframingCreator
    {
        private readonly DesignTimeProperty _property;
        private readonly DesignTimeContentObject _animationParent;
        private readonly long _duration;

        public PropertyKeyframingCreator(DesignTimeProperty property, DesignTimeContentObject animationParent, long duration)
        {
            _property = property;
            _animationParent = animationParent;
            _duration = duration;
        }

        /// <summary>
        /// Creates the keyframings and returns their IDs; they take the given IDs in their order
        /// where there are any (a redo creates them again under the same IDs).
        /// </summary>
        public List<Guid> CreatePropertyKeyframing(List<Guid> ids)
        {
            var created = new List<Guid>();
            switch (_property.Value)
            {
                case bool value:
                    Create(KeyFrameAnimationTypes.BoolStepAnimation, value, ids, created);
                    break;
                case int value:
                    Create(KeyFrameAnimationTypes.IntLinearAnimation, value, ids, created);
                    break;
                case long value:
                    Create(KeyFrameAnimationTypes.LongLinearAnimation, value, ids, created);
                    break;
                case float value:
                    Create(KeyFrameAnimationTypes.FloatLinearAnimation, value, ids, created);
                    break;
                case double value:
                    Create(_property.Description.Type == AngleProperty.Type ? KeyFrameAnimationTypes.AngleLinearAnimation : KeyFrameAnimationTypes.DoubleLinearAnimation, value, ids, created);
                    break;
                case Vector2D value:
                    CreateComponent(VectorAnimationComponent.X, 2, value.X, ids, created);
                    CreateComponent(VectorAnimationComponent.Y, 2, value.Y, ids, created);
                    break;
                case Vector3D value:
                    CreateComponent(VectorAnimationComponent.X, 3, value.X, ids, created);
                    CreateComponent(VectorAnimationComponent.Y, 3, value.Y, ids, created);
                    CreateComponent(VectorAnimationComponent.Z, 3, value.Z, ids, created);
                    break;
            }
            return created;
        }

        private void CreateComponent(VectorAnimationComponent component, int dimensions, double value, List<Guid> ids, List<Guid> created)
        {
            DesignTimeContentObject spec = Create(KeyFrameAnimationTypes.VectorLinearAnimation, value, ids, created);
            spec.FindPropertyByIdentifier("Component").Value = component;
            spec.FindPropertyByIdentifier("Dimensions").Value = dimensions;
        }

        private DesignTimeContentObject Create<T>(ContentObjectType animationType, T value, List<Guid> ids, List<Guid> created)
        {
            DesignTimeContent content = _animationParent.Owner;
            DesignTimeContentObject spec = content.CreateObject(animationType);
            spec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames).Value =
                new CollectionPropertyValue<KeyValuePair<long, T>>(new KeyValuePair<long, T>(0, value), new KeyValuePair<long, T>(_duration, value));

            Guid id = created.Count < ids.Count ? ids[created.Count] : Guid.NewGuid();
            DesignTimeContentObject keyframing = content.CreateObject(PropertyKeyframing.Type, id);
            keyframing.SetPropertyValue(BaseContentClass.PropertyIdentifier, content.GetUniqueIdentifier(PropertyKeyframing.Type, PropertyKeyframing.Type.Identifier));
            keyframing.SetPropertyValue(PropertyKeyframing.PropertyTarget, _property.OwnerObject);
            keyframing.SetPropertyValue(PropertyKeyframing.PropertyTargetPropertyId, _property.Description.Identifier);
            keyframing.SetPropertyValue(PropertyKeyframing.PropertyAnimationSpec, spec);
            ((ObjectRefCollectionDesignTimeProperty)_animationParent.GetProperty(PropertyAnimator.PropertyAnimations)).AddCollectionValue(keyframing);
            created.Add(id);
            return spec;
        }
    }
}
