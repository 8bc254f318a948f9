/*
 * Binds a design-time block to one widget content object and lets the user pick one of its
 * properties. Setting the widget subscribes to the widget owner's events. It then rebuilds a
 * selection property listing the widget's DtrRtr properties that convert to a block property or a
 * data port, and keeps the earlier choice only if it is still offered. The choice becomes an
 * interchangeable input when both descriptors exist, or else a plain input port. The boolean URI
 * property adds or drops the print event port. Removing or releasing the widget on its owner
 * clears the widget property.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Model.DataTypes;
using System.Diagnostics.CodeAnalysis;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{

    internal sealed class WidgetObjectDesignTimeBlock : DesignTimeBlock
    {
        // Instance fields

        private DesignTimeContentObject _targetContentObject;

        /// <summary>
        /// The selection property listing the widget's usable properties; null when no widget is
        /// set.
        /// </summary>
        private SelectionBlockProperty<StringDescriptionPair> _propertyParam;

        /// <summary>
        /// Descriptors for the chosen widget property. Both are reset to null before each
        /// recomputation, and together they decide between an interchangeable input and a plain
        /// port.
        /// </summary>
        private BlockPropertyDescriptor _widgetProperty;

        private DataPortDescriptor _widgetPort;

        /// <summary>
        /// Set to EventInPortPrint while the URI property is true, otherwise null.
        /// </summary>
        private EventInPortDescriptor _eventInPort;

        /// <summary>
        /// The last content type chosen for the interchangeable input. It starts as Port and is
        /// reused whenever the input is rebuilt.
        /// </summary>
        private InterchangeableInputType _inputType = InterchangeableInputType.Port;

        // Constructors

        public WidgetObjectDesignTimeBlock(IDesignTimeWorkflowModel workflow, double x, double y, 
            Guid id, Guid properties, WorkflowScheduleModes schedulingMode, Guid typeId)
            : base(workflow, WidgetObjectBlockType.BlockType, x, y, id, properties, schedulingMode, typeId, null)
        { }


        // Protected overrides

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Mirrors the unsubscription in OnPropertyChanged, so the widget owner stops calling
            // into a destroyed block.
            if (_targetContentObject != null)
            {
                _targetContentObject.Owner.ReleaseSuggested -= Owner_ReleaseSuggested_ValueHandler;
                _targetContentObject.Owner.PropertyChanged -= Owner_PropertyChanged_GenericHandler;
                _targetContentObject.Owner.ElementsChanged -= Owner_ElementsChanged_GenericHandler;
            }
        }

        /// <summary>
        /// Handles the widget and selection properties first and base.OnPropertyChanged afterwards,
        /// for every property; the URI check runs last.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == WidgetObjectBlockType.PropertyWidget)
            {
                // Unregister events from the old value

                if (_targetContentObject != null)
                {
                    _targetContentObject.Owner.ReleaseSuggested -= Owner_ReleaseSuggested_ValueHandler;
                    _targetContentObject.Owner.PropertyChanged -= Owner_PropertyChanged_GenericHandler;
                    _targetContentObject.Owner.ElementsChanged -= Owner_ElementsChanged_GenericHandler;
                }
                

                // Update

                _targetContentObject = ((DesignTimeContentObjectBlockProperty)property).Value;


                // Register events for the new value

                if (_targetContentObject != null)
                {
                    _targetContentObject.Owner.ReleaseSuggested += Owner_ReleaseSuggested_ValueHandler;
                    _targetContentObject.Owner.PropertyChanged += Owner_PropertyChanged_GenericHandler;
                    _targetContentObject.Owner.ElementsChanged += Owner_ElementsChanged_GenericHandler;
                    // TargetDisplayName follows the widget's ToString and is refreshed when the
                    // widget's Identifier or DisplayName changes.
                    this.TargetDisplayName = _targetContentObject.ToString();
                }


                // Update the properties and ports that depend on the widget

                if (_targetContentObject == null)
                {
                    _propertyParam = null;
                    _widgetProperty = null;
                    _widgetPort = null;

                    // With no widget, only the URI and category properties remain, so the
                    // selection property disappears.
                    IDesignTimeBlockProperty[] newProperties = GetBaseProperties().ToArray();
                    this.SetProperties(newProperties);

                    this.TargetDisplayName = string.Empty;
                }
                else
                {
                    // The previous choice is read before the property list is rebuilt, because
                    // GetSelectedPropertyParam searches the current Properties.
                    StringDescriptionPair selectedPropertyParamProxy = GetSelectedPropertyParam();
                    var paramOptions = new List<StringDescriptionPair>();

                    _widgetProperty = null;
                    _widgetPort = null;

                    bool selectedPropertyParamMatchExists = false;

                    // For example, a widget class with three inherited properties, two of them
                    // DtrRtr and convertible, yields two options. If the previous choice's Id
                    // matches one of those two, its descriptors become the widget property and
                    // port; otherwise the choice is dropped.
                    for (int i = 0; i < _targetContentObject.Type.ContentClass.InheritedProperties.Count; ++i)
                    {
                        ContentObjectPropertyDescriptor curPropertyDescriptor = _targetContentObject.Type.ContentClass.InheritedProperties[i];

                        if (curPropertyDescriptor.Access.HasFlag(ContentObjectPropertyAccess.DtrRtr))
                        {
                            BlockPropertyDescriptor curWidgetPropertyDescriptor =
                                ContentModelDescriptorConverter.CreateWorkflowBlockPropertyDescriptor(
                                    curPropertyDescriptor, WorkflowPropertyAccess.DesignTimeRuntimeReadable, 
                                    StringResources.QPropertyCategoryContentObject, StringResources.QPropertyCategoryContentObject_Info);

                            DataPortDescriptor curWidgetPortDescriptor = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(curPropertyDescriptor,
                                PortDirection.In, AllowedPortModes.Passive, StringResources.QPropertyCategoryContentObject, StringResources.QPropertyCategoryContentObject_Info);

                            // A property is offered when at least one of the two descriptors could
                            // be created, so either descriptor may still be null.
                            if (curWidgetPortDescriptor != null || curWidgetPropertyDescriptor != null)
                            {
                                paramOptions.Add(new StringDescriptionPair(curPropertyDescriptor.Identifier, curPropertyDescriptor.DisplayName));

                                if ((selectedPropertyParamProxy != null) && 
                                    (curPropertyDescriptor.Identifier == selectedPropertyParamProxy.Id))
                                {
                                    _widgetProperty = curWidgetPropertyDescriptor;
                                    _widgetPort = curWidgetPortDescriptor;

                                    selectedPropertyParamMatchExists = true;
                                }
                            }
                        }
                    }


                    // Without a match, the new selection property starts empty instead of keeping
                    // an id the widget lacks.
                    if (!selectedPropertyParamMatchExists)
                    {
                        selectedPropertyParamProxy = null;
                        _propertyParam = null;
                    }


                    List<IDesignTimeBlockProperty> availableProperties = this.GetBaseProperties();

                    // A fresh descriptor is built on each widget change and seeded with the
                    // surviving choice, or with null.
                    var propertyParam = new StringDescriptionPairBlockPropertyDescriptor(
                    StringResources.PropertyPropretyParamETI_Id,
                    StringResources.PropertyPropretyParamETI_Name,
                        selectedPropertyParamProxy,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    StringResources.QPropertyCategoryWidget,
                    StringResources.QPropertyCategoryWidget_Info,
                    new IBlockDataType[0]);

                    // The cast expects CreateDesignTimeProperties to return a
                    // SelectionBlockProperty for this descriptor; anything else throws
                    // InvalidCastException.
                    _propertyParam = (SelectionBlockProperty<StringDescriptionPair>)CreateDesignTimeProperties(new BlockPropertyDescriptor[] { propertyParam })[0];
                    _propertyParam.SetAvailableValues(paramOptions);
                    availableProperties.Add(_propertyParam);
                    this.SetProperties(availableProperties);
                }

                // Rebuilds ports and inputs from the fields set above, then sets the property list
                // again from the base properties plus _propertyParam.
                PropagateChanges();
            }
            else if (property == _propertyParam)
            {
                // This is a reference comparison, so only the selection property this block
                // created lands here.
                _widgetProperty = null;
                _widgetPort = null;

                DesignTimeContentObject value = this.GetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(
                    WidgetObjectBlockType.PropertyWidget);

                // May fill in an empty Id from the display name before that Id is used for the
                // lookup below.
                CheckSelectedProperty(value, ref this._propertyParam);

                // With no widget, propertyOnWidget is null and both descriptors stay cleared, so
                // only the event port can remain.
                ContentObjectPropertyDescriptor propertyOnWidget =
                    value != null ? value.Type.ContentClass.GetPropertyDescriptionByIdentifier(this._propertyParam.Value?.Id) : null;

                if (propertyOnWidget != null &&
                    propertyOnWidget.Access.HasFlag(ContentObjectPropertyAccess.DtrRtr))
                {
                    BlockPropertyDescriptor widgetPropertyDescriptor =
                        ContentModelDescriptorConverter.CreateWorkflowBlockPropertyDescriptor(
                            propertyOnWidget, WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringResources.QPropertyCategoryContentObject, StringResources.QPropertyCategoryContentObject_Info);

                    DataPortDescriptor widgetPortDescriptor =
                        ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(propertyOnWidget,
                            PortDirection.In, AllowedPortModes.Passive, StringResources.QPropertyCategoryContentObject, StringResources.QPropertyCategoryContentObject_Info);

                    if (widgetPortDescriptor != null || widgetPropertyDescriptor != null)
                    {
                        _widgetProperty = widgetPropertyDescriptor;
                        _widgetPort = widgetPortDescriptor;
                    }
                }

                PropagateChanges();
            }

            base.OnPropertyChanged(property);

            // The URI value decides whether EventInPortPrint is offered. Ports are rebuilt right
            // after the value is read.
            if (property.Descriptor == WidgetBlockDescriptors.PropertyURI)
            {
                _eventInPort = ((IDesignTimeBlockProperty<bool>)property).Value ?
                    WidgetBlockDescriptors.EventInPortPrint : null;
                // Only ports and interchangeable inputs are rebuilt here; the property list is
                // left as it is.
                UpdatePortsAndInterchangeableInputs();
            }
        }

        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            // Only records the choice. The current input is not rebuilt here, but the next rebuild
            // uses the recorded type.
            _inputType = interchangeableInput.CurrentContentType;
        }






        // Private methods

        private static void CheckSelectedProperty(DesignTimeContentObject contentObject, ref SelectionBlockProperty<StringDescriptionPair> property)
        {
            // Changes the StringDescriptionPair in place; the ref parameter itself is never
            // reassigned. For example, a selection with an empty Id and the Name Brightness gets
            // the Identifier of the widget property whose display name is Brightness. With no
            // widget or no match, the selection stays as it was.
            StringDescriptionPair selectedProperty = property.Value;
            if (selectedProperty != null)
            {
                // If the id of the selected property is null or empty, sync it from the
                // property that has the same display name
                if (string.IsNullOrEmpty(selectedProperty.Id))
                {
                    // Look for the matching property using the name of the selected property
                    ContentObjectPropertyDescriptor matchingProperty = contentObject?.Type.ContentClass.
                        GetPropertyDescriptionByDisplayName(selectedProperty.Name);
                    
                    if (matchingProperty != null)
                    {
                        // This means we found a matching property, so we can safely sync the id
                        selectedProperty.Id = matchingProperty.Identifier;
                    }               
                }
            }
        }
        
        /// <summary>
        /// Returns the value of the first property whose identifier is the selection property's id,
        /// or null when there is none.
        /// </summary>
        private StringDescriptionPair GetSelectedPropertyParam()
        {
            foreach (IDesignTimeBlockProperty curProperty in this.Properties)
            {
                if (curProperty.Descriptor.Identifier == StringResources.PropertyPropretyParamETI_Id)
                {
                    return ((SelectionBlockProperty<StringDescriptionPair>)curProperty).Value;
                }
            }
            return null;
        }

        private IDesignTimeBlockProperty GetProperty(string identifier)
        {
            foreach (IDesignTimeBlockProperty curProperty in this.Properties)
            {
                if (curProperty.Descriptor.Identifier == identifier)
                {
                    return curProperty;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the properties that survive every rebuild: the URI property, then the one
        /// identified by WidgetBlockCategory, each only if present.
        /// </summary>
        private List<IDesignTimeBlockProperty> GetBaseProperties()
        {
            List<IDesignTimeBlockProperty> availableProperties = new List<IDesignTimeBlockProperty>();

            IDesignTimeBlockProperty curProperty = this.GetProperty(WidgetBlockDescriptors.PropertyURI.Identifier);
            if (curProperty != null)
            {
                availableProperties.Add(curProperty);
            }

            curProperty = this.GetProperty(StringResources.WidgetBlockCategory);
            if (curProperty != null)
            {
                availableProperties.Add(curProperty);
            }
            return availableProperties;
        }

        /// <summary>
        /// For example, with URI true and only a port descriptor, the ports are EventInPortPrint
        /// and then the widget port, with no interchangeable input. With both descriptors, the
        /// widget port moves into the interchangeable input instead.
        /// </summary>
        private void UpdatePortsAndInterchangeableInputs()
        {
            var availablePorts = new List<IPortDescriptor>();
            
            if (this._eventInPort != null)
            {
                availablePorts.Add(_eventInPort);
            }

            if (this._widgetProperty != null && this._widgetPort != null)
            {
                this.SetInterchangeableInputs(this.CreateDesignTimeInterchangableInputs(new InterchangeableInputDescriptor[] { new InterchangeableInputDescriptor(
                    this._widgetPort, this._widgetProperty, this._inputType) }));
            }
            else
            {
                // Clearing the inputs keeps a previously chosen property from lingering as an
                // interchangeable input.
                this.SetInterchangeableInputs(new List<IDesignTimeInterchangeableInput>());

                if (this._widgetPort != null)
                {
                    availablePorts.Add(_widgetPort);
                }
            }


            this.SetPorts(this.CreateDesignTimePorts(availablePorts));
        }

        /// <summary>
        /// Ports are updated before properties; the property list becomes the base properties plus
        /// the selection property when one exists.
        /// </summary>
        private void PropagateChanges()
        {
            // Update / create dynamic ports and interchangeable inputs
            UpdatePortsAndInterchangeableInputs();

            // Update dynamic properties
            List<IDesignTimeBlockProperty> availableProperties = GetBaseProperties();

            if (_propertyParam != null)
            {
                availableProperties.Add(_propertyParam);
            }

            this.SetProperties(availableProperties);
        }


        // Private event handlers

        private void Owner_ElementsChanged_GenericHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clears the widget property only when the target itself is among the owner's removed
            // items.
            if ((_targetContentObject != null) && (e.OldItems != null) && (e.OldItems.Contains(_targetContentObject)))
            {
                SetPropertyValue<DesignTimeContentObject,RuntimeContentObject>(WidgetObjectBlockType.PropertyWidget, null);
            }
        }

        private void Owner_PropertyChanged_GenericHandler(object sender, DesignTimePropertyEventArgs e)
        {
            if (e.Property != null)
            {
                // Compares property objects by reference with the owner's Identifier and
                // DisplayName properties, then refreshes the name only for the target.
                if ((e.Property == e.Property.OwnerObject.GetProperty<string,string>(BaseContentClass.PropertyIdentifier)) ||
                    (e.Property == e.Property.OwnerObject.GetProperty<string,string>(BaseContentClass.PropertyDisplayName)))
                {
                    // Identifier or Name changed

                    if (e.Property.OwnerObject == this._targetContentObject)
                    {
                        this.TargetDisplayName = _targetContentObject.ToString();
                    }
                }
            }
        }
        private void Owner_ReleaseSuggested_ValueHandler(object sender, ValueEventArgs<DesignTimeContentObject> e)
        {
            // Clears the widget property when the owner suggests releasing the targeted object.
            if (e.Value == _targetContentObject)
            {
                SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(WidgetObjectBlockType.PropertyWidget, null);
            }
        }
    }
}
