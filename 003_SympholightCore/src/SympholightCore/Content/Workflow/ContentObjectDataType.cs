/*
 * Describes workflow block properties whose values are content objects, with one instance per
 * content class or one unfiltered instance. It keeps no content of its own: creating properties,
 * parsing text and applying values all read the design-time and runtime content held statically in
 * ContentObjectDataTypeDynamicInstanceSource, so that holder's Init must have run first. A value
 * is stored as text by its object ID and parsed back by looking that GUID up in the current
 * content. Only block properties are supported; port creation and value conversion throw.
 */
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;

namespace SympholightCore.Content.Workflow
{
    /// <summary>
    /// The data type that represents content object data.
    /// </summary>
    /// <remarks>
    /// The data type uses the content class.  Any method that takes a parameter of 
    /// type <see cref="DesignTimeContentObject"/> or <see cref="RuntimeContentObject"/> may safely 
    /// accept a <c>null</c>, which represents the empty content object.
    /// </remarks>
    internal sealed class ContentObjectDataType
        : A.BlockDataType<DesignTimeContentObject, RuntimeContentObject>
    {
        /// <summary>
        /// The content class that descriptors must match in CreateConvertedDescriptor; null for the
        /// unfiltered instance.
        /// </summary>
        private readonly ContentClass m_ContentClass;
        /// <summary>
        /// With a null class the identifier passed to the base falls back to a fixed string instead
        /// of a class identifier.
        /// </summary>
        internal ContentObjectDataType(ContentClass contentClass)
            : base(contentClass != null ? contentClass.Identifier : "SympholightCore.Content", false)
        {
            m_ContentClass = contentClass;
        }
        
        public ContentClass ContentClass
        {
            get { return m_ContentClass; }
        }

        /// <summary>
        /// Ports cannot carry content objects, so any attempt to build one fails at once.
        /// </summary>
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            throw new InvalidOperationException(Strings.UnableToCreatePortsForContentDataType);
        }

        /// <summary>
        /// Throws unless design-time content has been set through Init; the cast throws
        /// InvalidCastException if the descriptor is not a ContentObjectBlockPropertyDescriptor.
        /// </summary>
        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            DesignTimeContent designTimeContent = ContentObjectDataTypeDynamicInstanceSource.DesignTimeContent;
            if (designTimeContent == null)
            {
                throw new InvalidOperationException(Strings.NoDesignTimeContentAvailableForType);
            }
            ContentObjectBlockPropertyDescriptor contentObjectBlockProperty = (ContentObjectBlockPropertyDescriptor)description;
            return new A.ContentObjectDesignTimeBlockProperty(designTimeContent, contentObjectBlockProperty, owner);
        }

        /// <summary>
        /// A null object gives null text; otherwise the ID's string form, which
        /// ParseTextValueForDesignTime reads back.
        /// </summary>
        public override string GetTextValueForDesignTime(DesignTimeContentObject value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ID.ToString();
        }

        /// <summary>
        /// Runtime counterpart of GetTextValueForDesignTime, with the same null handling.
        /// </summary>
        public override string GetTextValueForRuntime(RuntimeContentObject value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ID.ToString();
        }

        /// <summary>
        /// Value starts as the fallback, so every false return and the empty-text case leave the
        /// fallback in place. Without design-time content it returns false even for empty text.
        /// Example: "abc" fails Guid.TryParse, so false with the fallback; a well-formed GUID not
        /// found by Find also gives false.
        /// </summary>
        public override bool ParseTextValueForDesignTime(string textValue, DesignTimeContentObject fallbackValue, out DesignTimeContentObject value)
        {
            value = fallbackValue;

            DesignTimeContent dynamicContent = ContentObjectDataTypeDynamicInstanceSource.DesignTimeContent;
            if (dynamicContent == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(textValue))
            {
                // null is OK
                return true;
            }

            Guid contentObjectID;
            if (Guid.TryParse(textValue, out contentObjectID))
            {
                // textValue is actually a guid
                DesignTimeContentObject foundValue = dynamicContent.Find(contentObjectID);
                if (foundValue != null)
                {
                    value = foundValue;
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same steps as the design-time parse, but the lookup goes through the runtime content's
        /// GetInstance.
        /// </summary>
        public override bool ParseTextValueForRuntime(string textValue, RuntimeContentObject fallbackValue, out RuntimeContentObject value)
        {
            value = fallbackValue;

            RuntimeContent runtimeContent = ContentObjectDataTypeDynamicInstanceSource.RuntimeContent;
            if (runtimeContent == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(textValue))
            {
                // null is OK
                return true;
            }

            Guid contentObjectID;
            if (Guid.TryParse(textValue, out contentObjectID))
            {
                // textValue is actually a guid
                RuntimeContentObject foundValue = runtimeContent.GetInstance(contentObjectID, true);
                if (foundValue != null)
                {
                    value = foundValue;
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A null design-time value clears the runtime property without needing runtime content.
        /// Otherwise the matching runtime object is obtained with EnforceInstance, handed to the
        /// property, and then Release is called on it; the null-conditional covers a null result
        /// from EnforceInstance.
        /// </summary>
        protected override void ApplyValue(DesignTimeContentObject designTimeValue, RuntimeBlockProperty<RuntimeContentObject> runtimeBlockProperty, object owner)
        {
            if (designTimeValue == null)
            {
                runtimeBlockProperty.UpdatePropertyFromOwner(owner, null);
                return;
            }

            RuntimeContent runtimeContent = ContentObjectDataTypeDynamicInstanceSource.RuntimeContent;
            if (runtimeContent == null)
            {
                throw new InvalidOperationException(Strings.NoDesignTimeContentAvailableForType);
            }

            RuntimeContentObject runtimeValue = runtimeContent.EnforceInstance(designTimeValue);
            runtimeBlockProperty.UpdatePropertyFromOwner(owner, runtimeValue);
            runtimeValue?.Release();
        }

        /// <summary>
        /// No type converts into this data type in either direction, so ConvertFromDesignTime and
        /// ConvertFromRuntime throw if they are reached.
        /// </summary>
        protected override bool CanConvertFromDesignTime(Type type)
        {
            return false;
        }

        protected override bool CanConvertFromRuntime(Type type)
        {
            return false;
        }

        protected override object ConvertFromDesignTime<T>(T value)
        {
            throw new InvalidOperationException();
        }

        protected override object ConvertFromRuntime<T>(T value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] allAttributes)
        {
            throw new InvalidOperationException(Strings.UnableToCreatePortsForContentDataType);
        }

        /// <summary>
        /// The cast throws InvalidCastException for any descriptor that is not a
        /// ContentObjectBlockPropertyDescriptor.
        /// </summary>
        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            ContentObjectBlockPropertyDescriptor contentObjectBlockProperty = (ContentObjectBlockPropertyDescriptor)description;
            return new FeatureBlockProperty(owner, contentObjectBlockProperty);
        }

        /// <summary>
        /// Accepts only content object descriptors whose type has this instance's content class
        /// (compared with !=); a match is returned as is, not copied. For the unfiltered instance
        /// only descriptors whose class is null pass.
        /// </summary>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor source)
        {
            ContentObjectBlockPropertyDescriptor contentObjectProperty = source as ContentObjectBlockPropertyDescriptor;
            if (contentObjectProperty == null)
            {
                throw new InvalidOperationException(Strings.DescriptorMustBeOfContentObjectType);
            }
            if (contentObjectProperty.Type.ContentClass != ContentClass)
            {
                throw new InvalidOperationException(Strings.DescriptorMustBeOfContentClass);
            }
            return source;
        }
    }
}
