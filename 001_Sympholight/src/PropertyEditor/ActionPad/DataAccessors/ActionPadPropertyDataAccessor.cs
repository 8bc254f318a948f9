/*
 * Wraps one design-time property of an action pad content object as a property-grid accessor. The
 * base receives an ActionPadPropertyDescriptor built around the descriptor that TypeDescriptor
 * finds under the name in Resources.ValueProperty, matched ignoring case. This class supplies the
 * name, category, description text, template key and merge support. Values written through
 * ValueInternal are converted and clamped when the property declares a value range, and changes
 * raised by the owning content refresh the grid row.
 */
using System;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Sympholight.Commands;
using Sympholight.Properties;

namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    public class ActionPadPropertyDataAccessor : PropertyDescriptorDataAccessor, IComparable<ActionPadPropertyDataAccessor>
    {
        private readonly string templateKey;
        private readonly DesignTimeProperty property;
        private readonly string category;

        public ActionPadPropertyDataAccessor(DesignTimeProperty targetProperty, string category, string targetTemplateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(targetProperty, new ActionPadPropertyDescriptor(System.ComponentModel.TypeDescriptor.GetProperties(targetProperty).Find(Resources.ValueProperty, !false), targetProperty, undoRedoManager, focus))
        {
            this.property = targetProperty;
            this.category = category;
            this.templateKey = targetTemplateKey;
            // Subscribes through WeakEventManager so the owning content does not keep this
            // accessor alive. The handler fires for every property change on that content and is
            // narrowed in OnDesignTimePropertyChanged.
            System.Windows.WeakEventManager<DesignTimeContent, DesignTimePropertyEventArgs>.AddHandler(targetProperty.OwnerObject.Owner, Resources.DesignTimePropertyChangedEvent, new EventHandler<DesignTimePropertyEventArgs>(this.OnDesignTimePropertyChanged));
        }

        public int CompareTo(ActionPadPropertyDataAccessor other)
        {
            // Ordinal comparison sorts by character code, so "Zoom" sorts before "alpha".
            return string.CompareOrdinal(this.DisplayName, other.DisplayName);
        }

        protected DesignTimeProperty Property => this.property;

        public override string DisplayName => this.Property.Description.DisplayName;

        public override string Category => this.category;

        public override string Description
        {
            get
            {
                ContentObjectPropertyDescriptor propDescriptor = this.Property.Description;
                string designInfoProperties;
                // Runtime properties describe how they are bound at runtime; design-time
                // properties use one fixed resource text.
                if (propDescriptor.IsRuntimeProperty)
                {
                    string identifier = this.Property.OwnerObject.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                    if (identifier == null)
                    {
                        // When the owning object has no identifier, a generic explanation is used
                        // instead of the formatted binding info.
                        designInfoProperties = Resources.DescriptionForNonIdentifiedRuntimeProperty;
                    }
                    else
                    {
                        string referencedRuntimeClass;
                        // For object references, the referenced content class identifier is shown;
                        // for other types, the name of the runtime value type is shown.
                        if (propDescriptor.Type is ObjectRefPropertyType)
                        {
                            referencedRuntimeClass = (propDescriptor.Type as ObjectRefPropertyType).ContentClass.Identifier;
                        }
                        else if (propDescriptor.Type is ObjectRefCollectionPropertyType)
                        {
                            referencedRuntimeClass = (propDescriptor.Type as ObjectRefCollectionPropertyType).ContentClass.Identifier;
                        }
                        else
                        {
                            referencedRuntimeClass = propDescriptor.Type.RuntimeValueType.Name;
                        }

                        designInfoProperties = string.Format(Torverex.Content.Model.Properties.Resources.RuntimePropertyDesignInfoDisplayFormat, identifier, propDescriptor.Identifier, referencedRuntimeClass);
                    }
                }
                else
                {
                    designInfoProperties = Torverex.Content.Model.Properties.Resources.DesignTimePropertyDesignInfoDisplay;
                }

                // Joined as type prefix, type name, description prefix, description text, a line
                // break, then the design info.
                string[] Descriptions = new string[6];
                Descriptions[0] = Resources.DescriptionTypePrefix;
                Descriptions[1] = propDescriptor.Type.Name;
                Descriptions[2] = Resources.DescriptionPrefix;
                Descriptions[3] = propDescriptor.Description;
                Descriptions[4] = Environment.NewLine;
                Descriptions[5] = designInfoProperties;
                return string.Concat(Descriptions);
            }
        }

        /// <summary>
        ///     The template key to use to locate a template for rendering the editor value element.
        /// </summary>
        public override object ValueTemplateKey
        {
            get
            {
                // A null or empty key from the constructor falls back to the base template.
                if (!string.IsNullOrEmpty(this.templateKey))
                {
                    return this.templateKey;
                }

                return base.ValueTemplateKey;
            }
        }

        /// <summary>
        ///     Returns whether this data accessor can support merging with other data accessors or whether multiple
        ///     selected object values are all different.
        /// </summary>
        public override bool IsMergable => ! false;

        public bool IsExpanded => false;

        protected override object ValueInternal
        {
            get => base.ValueInternal;
            set
            {
                // Range clamping applies only when the property carries a value-range attribute;
                // otherwise the value is stored as given.
                if (this.Property.Description.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID) is ContentObjectPropertyValueRangeAttribute valueRangeAttribute)
                {
                    var convertedValue = value;

                    // A value of another type is first converted to the design-time value type, so
                    // a double 42.0 for an integer property becomes 42. Convert.ChangeType throws
                    // if no conversion exists.
                    if (convertedValue != null && convertedValue.GetType() != this.Property.Description.Type.DesignTimeValueType)
                    {
                        convertedValue = Convert.ChangeType(value, this.Property.Description.Type.DesignTimeValueType);
                    }

                    // Out-of-range values are clamped rather than rejected: with Min 0 and Max
                    // 100, 150 is stored as 100 and -5 as 0.
                    if (valueRangeAttribute.Min.CompareTo(convertedValue) > 0)
                    {
                        base.ValueInternal = valueRangeAttribute.Min;
                    }
                    else if (valueRangeAttribute.Max.CompareTo(convertedValue) < 0)
                    {
                        base.ValueInternal = valueRangeAttribute.Max;
                    }
                    else
                    {
                        base.ValueInternal = convertedValue;
                    }
                }
                else
                {
                    base.ValueInternal = value;
                }
            }
        }

        private void OnDesignTimePropertyChanged(object obj, DesignTimePropertyEventArgs e)
        {
            // Refreshes only for this accessor's own property, and only when the accessor's value
            // no longer matches the property's current value.
            if (e.Property == this.Property && this.Value != this.Property.Value)
            {
                this.Refresh(PropertyRefreshReason.ValueChanged);
            }
        }
    }
}
