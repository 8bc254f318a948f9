/*
 * Defines a workflow design-time block that invokes a method on a chosen content object. Selecting
 * a content object subscribes the block to its owner's release, property and element-collection
 * events. It then rebuilds the property list so it offers only methods whose every argument can be
 * turned into workflow descriptors. Selecting a method fills two index-aligned lists of argument
 * property and port descriptors. UpdateInputs turns those lists into interchangeable inputs, plain
 * ports or plain properties. The owner events are unhooked both on destroy and before the content
 * object is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.Model;
using SympholightCore.Workflow.Blocks.ContentModel.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

// Block for invoking content property methods
namespace A
{
	internal sealed class ContentObjectMethodBlock : DesignTimeBlock
  {
    /// <summary>
    /// Content object currently referenced by the block; the handlers are attached to its Owner, so
    /// the old owner must be unhooked before this field is overwritten.
    /// </summary>
    private DesignTimeContentObject contentObject;
    /// <summary>
    /// Design-time property holding the selected method name; set to null whenever the content
    /// object is cleared.
    /// </summary>
    private StringDesignTimeBlockProperty methodProperty;
    /// <summary>
    /// Argument property descriptors, paired by index with argumentPorts; an entry is null where
    /// the argument only has an output port.
    /// </summary>
    private readonly List<BlockPropertyDescriptor> argumentProperties = new List<BlockPropertyDescriptor>(); 
    private readonly List<DataPortDescriptor> argumentPorts = new List<DataPortDescriptor>();
    
    /// <summary>
    /// Uses the shared block type from ContentObjectMethodBlockDefinitions; the method selection
    /// and argument inputs are only built later in OnPropertyChanged.
    /// </summary>
    public ContentObjectMethodBlock(IDesignTimeWorkflowModel model, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(model, ContentObjectMethodBlockDefinitions.BlockTypeDefinition, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
    {
    }
    
    protected override void OnDestroy()
    {
      base.OnDestroy();
      // Detaching the three owner handlers stops the owner's events from reaching a destroyed
      // block and from keeping it referenced.
      if (contentObject != null)
      {
        contentObject.Owner.ReleaseSuggested -= OnReleaseSuggested;
        contentObject.Owner.PropertyChanged -= OnOwnerPropertyChanged;
        contentObject.Owner.ElementsChanged -= OnElementsChanged;
      }
    }
    
    protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
    {
      if (property.Descriptor == ContentObjectMethodBlockDefinitions.ContentObjectProperty)
      {
        if (contentObject != null)
        {
          // Unhook from the previous object's owner first, otherwise the old owner would keep
          // calling into this block after the switch.
          contentObject.Owner.ReleaseSuggested -= OnReleaseSuggested;
          contentObject.Owner.PropertyChanged -= OnOwnerPropertyChanged;
          contentObject.Owner.ElementsChanged -= OnElementsChanged;
        }
        contentObject = ((IContentObjectDesignTimeBlockProperty) property).Value;
        // The method name shown after the execute port belongs to the previous object, so it is
        // cleared here.
        GetPort(ContentObjectMethodBlockDefinitions.ExecuteInPort).Postfix = string.Empty;
        if (contentObject != null)
        {
          contentObject.Owner.ReleaseSuggested += OnReleaseSuggested;
          contentObject.Owner.PropertyChanged += OnOwnerPropertyChanged;
          contentObject.Owner.ElementsChanged += OnElementsChanged;
          TargetDisplayName = contentObject.ToString();
        }
        // With no content object, all method-related state is dropped and only the first property
        // is kept.
        if (contentObject == null)
        {
          methodProperty = null;
          argumentProperties.Clear();
          argumentPorts.Clear();
          IDesignTimeBlockProperty[] properties = new IDesignTimeBlockProperty[] {
            Properties[0]
          };
          SetProperties(properties);
          TargetDisplayName = string.Empty;
        }
        else
        {
          argumentProperties.Clear();
          argumentPorts.Clear();
          string selectedMethod = null;
					// The earlier method choice is read from the second property when one exists,
					// so it can survive if the new class still offers a supported method of that
					// name.
					if (Properties.Count > 1)
					{
						selectedMethod = ((StringDesignTimeBlockProperty) Properties[1]).Value;
					}
					var methodNames = new List<string>();
          var methodArgumentProperties = new List<BlockPropertyDescriptor>();
          var methodArgumentPorts = new List<DataPortDescriptor>();
          // Every inherited method is checked; a method is offered only if all its arguments
          // convert. For example, a method with arguments (In a, Out b), where b's type yields no
          // port descriptor, is left out entirely.
          for (var methodIndex = 0; methodIndex < contentObject.Type.ContentClass.InheritedMethods.Count; methodIndex++)
          {
            var method = contentObject.Type.ContentClass.InheritedMethods[methodIndex];
            var supported = true;
            // The scratch lists are reused for each method, so they must be emptied before that
            // method's arguments are added.
            methodArgumentProperties.Clear();
            methodArgumentPorts.Clear();
            for (var argumentIndex = 0; argumentIndex < method.Arguments.Count; argumentIndex++)
            {
              var argument = method.Arguments[argumentIndex];
              if (!TryAddArgument(methodArgumentProperties, methodArgumentPorts, argument.Type, argument.Name, argument.Direction, argument.Description))
              {
                supported = false;
                break;
              }
            }
            if (supported)
            {
              methodNames.Add(method.Name);
              // Only the method matching the earlier selection copies its descriptors into the
              // fields; any return value is appended after its arguments.
              if (method.Name == selectedMethod)
              {
                argumentProperties.AddRange(methodArgumentProperties);
                argumentPorts.AddRange(methodArgumentPorts);
                if (method.ReturnType != null)
                {
                  // The return value goes through the Out branch, adding a null property slot and
                  // an output port.
                  TryAddArgument(argumentProperties, argumentPorts, method.ReturnType, OPS.K(86640), ContentObjectMethodArgumentDirection.Out, OPS.K(86663));
                }
              }
            }
          }
          var properties = new List<IDesignTimeBlockProperty>(new IDesignTimeBlockProperty[] {
            Properties[0]
          });
          // A fresh selection descriptor takes selectedMethod as its default, so the old choice
          // carries over; the supported names are then handed to the new property.
          var methodDescriptor = new StringBlockPropertyDescriptor(OPS.K(141347), OPS.K(141372), selectedMethod, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(141399), OPS.K(139972), Array.Empty<IBlockDataType>());
          methodProperty = (StringDesignTimeBlockProperty) CreateDesignTimeProperties(new BlockPropertyDescriptor[] { methodDescriptor })[0];
          methodProperty.UpdateAvailableValues(methodNames);
          properties.Add(methodProperty);
          SetProperties(properties);
        }
        // Ports and inputs are rebuilt from the argument lists just filled or cleared.
        UpdateInputs();
      }
      else if (property == methodProperty)
      {
        var target = GetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(ContentObjectMethodBlockDefinitions.ContentObjectProperty);
        // A null content object yields a null method through the null-conditional access, which
        // leads to the postfix being cleared below.
        var method = target?.Type.ContentClass.GetMethodDescriptionByName(methodProperty.Value);
        argumentProperties.Clear();
        argumentPorts.Clear();
        if (method != null)
        {
          // The execute port's postfix shows the chosen method's name.
          GetPort(ContentObjectMethodBlockDefinitions.ExecuteInPort).Postfix = method.Name;
          for (var argumentIndex = 0; argumentIndex < method.Arguments.Count; argumentIndex++)
          {
            var argument = method.Arguments[argumentIndex];
            if (!TryAddArgument(argumentProperties, argumentPorts, argument.Type, argument.Name, argument.Direction, argument.Description))
            {
              // If any argument cannot be converted, every argument descriptor gathered so far is
              // discarded.
              argumentProperties.Clear();
              argumentPorts.Clear();
              break;
            }
          }
          if (method.ReturnType != null)
          {
            TryAddArgument(argumentProperties, argumentPorts, method.ReturnType, OPS.K(86640), ContentObjectMethodArgumentDirection.Out, OPS.K(86663));
          }
        }
        else
        {
          GetPort(ContentObjectMethodBlockDefinitions.ExecuteInPort).Postfix = string.Empty;
        }
        UpdateInputs();
      }
    }

    /// <summary>
    /// Converts one argument into entries in the two lists and reports success. Each direction
    /// appends the same number of entries to both lists, and a failure appends none, so indexes
    /// stay paired.
    /// </summary>
    private static bool TryAddArgument(List<BlockPropertyDescriptor> properties, List<DataPortDescriptor> ports, ContentObjectPropertyType type, string name, ContentObjectMethodArgumentDirection direction, string description)
    {
      switch (direction)
      {
        case ContentObjectMethodArgumentDirection.In:
          // An In argument yields a property and an input port, both named after the argument; it
          // fails only when both descriptors are null.
          var propertyDescriptor = ContentModelDescriptorConverter.CreateWorkflowBlockPropertyDescriptor(type, name, name, WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, OPS.K(86466) + name);
          var portDescriptor = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(type, name, name, PortDirection.In, AllowedPortModes.Active, OPS.K(86466) + name);
          if (propertyDescriptor == null && portDescriptor == null)
          {
            return false;
          }
          properties.Add(propertyDescriptor);
          ports.Add(portDescriptor);
          return true;
        case ContentObjectMethodArgumentDirection.Out:
          // An Out argument has no property, so null is added as its property slot to keep the
          // lists aligned; its port identifier is the name plus a suffix.
          portDescriptor = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(type, name + OPS.K(61847), name, PortDirection.Out, AllowedPortModes.Active, OPS.K(86466) + name);
          if (portDescriptor == null)
          {
            return false;
          }
          properties.Add(null);
          ports.Add(portDescriptor);
          return true;
        case ContentObjectMethodArgumentDirection.InOut:
          // InOut produces two pairs: an input property and port under the argument name, then an
          // output port whose identifier uses the same suffix as the Out case. It fails only when
          // all three descriptors are null.
          propertyDescriptor = ContentModelDescriptorConverter.CreateWorkflowBlockPropertyDescriptor(type, name, name + OPS.K(87021), WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, OPS.K(87028) + name);
          portDescriptor = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(type, name, name + OPS.K(87021), PortDirection.In, AllowedPortModes.Active, OPS.K(87028) + name);
          var outPortDescriptor = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(type, name + OPS.K(61847), name + OPS.K(87055), PortDirection.Out, AllowedPortModes.Active, OPS.K(87064) + name);
          if (propertyDescriptor == null && portDescriptor == null && outPortDescriptor == null)
          {
            return false;
          }
          properties.Add(propertyDescriptor);
          ports.Add(portDescriptor);
          properties.Add(null);
          ports.Add(outPortDescriptor);
          return true;
      }
      // Any other direction value is treated as unsupported.
      return false;
    }

    /// <summary>
    /// Rebuilds the block's ports, properties and interchangeable inputs from scratch. It keeps the
    /// first property and first port, and adds the method selection when one exists.
    /// </summary>
    private void UpdateInputs()
    {
      var properties = new List<IDesignTimeBlockProperty>( new IDesignTimeBlockProperty[] { Properties[0] });
      var ports = new List<IDesignTimePort>(new IDesignTimePort[] { Ports[0] });
      var inputs = new List<IDesignTimeInterchangeableInput>();
      if (methodProperty != null)
      {
        properties.Add(methodProperty);
      }
			// The argument lists are used only when their lengths match; otherwise just the kept
			// entries are applied.
			if (argumentProperties.Count == argumentPorts.Count)
			{
				for (var index = 0; index < argumentProperties.Count; index++)
				{
					var propertyDescriptor = argumentProperties[index];
					var portDescriptor = argumentPorts[index];
					// For example, an InOut argument contributes (property, in port), which
					// becomes one interchangeable input, then (null, out port), which becomes a
					// plain port.
					if (propertyDescriptor != null && portDescriptor != null)
					{
						inputs.AddRange(CreateDesignTimeInterchangableInputs(new[] { new InterchangeableInputDescriptor(portDescriptor, propertyDescriptor, InterchangeableInputType.Property) }));
					}
					else if (portDescriptor != null)
					{
						ports.AddRange(CreateDesignTimePorts(new IPortDescriptor[] { portDescriptor }));
					}
					else if (propertyDescriptor != null)
					{
						properties.AddRange(CreateDesignTimeProperties(new[] { propertyDescriptor }));
					}
				}
			}
			SetInterchangeableInputs(inputs);
			SetPorts(ports);
			SetProperties(properties);
    }
    
    private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      // OldItems is null for additions and resets, hence the null check before looking for the
      // referenced object among the removed items.
      if (contentObject != null && args.OldItems != null && args.OldItems.Contains(contentObject))
      {
        SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(ContentObjectMethodBlockDefinitions.ContentObjectProperty, null);
      }
    }
    
    private void OnReleaseSuggested(object sender, ValueEventArgs<DesignTimeContentObject> args)
    {
      // Only reacts when the object being released is the one this block references.
      if (args.Value == contentObject)
      {
        SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(ContentObjectMethodBlockDefinitions.ContentObjectProperty, null);
      }
    }
    
    private void OnOwnerPropertyChanged(object sender, DesignTimePropertyEventArgs args)
    {
      if (args.Property != null)
      {
        // Only changes to the identifier or display name of the referenced object refresh the
        // shown target name; other properties and other objects of the same owner are ignored.
        if (args.Property == args.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyIdentifier) || args.Property == args.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyDisplayName))
        {
          if (args.Property.OwnerObject == contentObject)
          {
            TargetDisplayName = contentObject.ToString();
          }
        }
      }
    }
  }
}
