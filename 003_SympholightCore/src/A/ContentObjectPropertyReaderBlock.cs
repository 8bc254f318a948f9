/*
 * Defines a design-time block that reads one runtime property of a chosen content object through
 * an output port. Choosing the content object hooks its owner's events and rebuilds the property
 * list. The new list holds the base properties plus a selection of every runtime property that can
 * become a port. Choosing a property then sets valuePort, and the UseOuterPort property toggles
 * eventPort. UpdatePorts always rebuilds the block's ports from both fields together.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.Model;
using SympholightCore.Workflow.Blocks.ContentModel.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

// Block for reading custom content property values
namespace A
{
  internal sealed class ContentObjectPropertyReaderBlock : TriggerPortDesignTimeBlock
  {
    /// <summary>
    /// Referenced content object; the handlers are attached to its Owner and must be removed before
    /// the field changes.
    /// </summary>
    private DesignTimeContentObject contentObject;
    private OVM<StringDescriptionPair> propertySelection;
    /// <summary>
    /// Output port for the selected property's value, or null when nothing valid is selected.
    /// </summary>
    private DataPortDescriptor valuePort;
    /// <summary>
    /// Extra event port that is present only while the UseOuterPort property is true.
    /// </summary>
    private EventInPortDescriptor eventPort;
    
    public ContentObjectPropertyReaderBlock(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid ownerId, WorkflowScheduleModes scheduleMode, Guid sourceId) : base(model, YJS.bgg, x, y, id, ownerId, scheduleMode, sourceId, null)
    {
      eventPort = null;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      // Unhook the owner events so the destroyed block stops receiving them.
      if (contentObject != null)
      {
        contentObject.Owner.ReleaseSuggested -= OnReleaseSuggested;
        contentObject.Owner.PropertyChanged -= OnOwnerPropertyChanged;
        contentObject.Owner.ElementsChanged -= OnElementsChanged;
      }
    }

    protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
    {
      if (property.Descriptor == YJS.bgh)
      {
        if (contentObject != null)
        {
          contentObject.Owner.ReleaseSuggested -= OnReleaseSuggested;
          contentObject.Owner.PropertyChanged -= OnOwnerPropertyChanged;
          contentObject.Owner.ElementsChanged -= OnElementsChanged;
        }
        contentObject = ((PFM) property).Value;
        if (contentObject != null)
        {
          contentObject.Owner.ReleaseSuggested += OnReleaseSuggested;
          contentObject.Owner.PropertyChanged += OnOwnerPropertyChanged;
          contentObject.Owner.ElementsChanged += OnElementsChanged;
          TargetDisplayName = contentObject.ToString();
        }
        if (contentObject == null)
        {
          propertySelection = null;
          valuePort = null;
          // Without a content object only the base properties remain; the selection and value port
          // are dropped.
          IDesignTimeBlockProperty[] properties = GetBaseProperties().ToArray();
          SetProperties(properties);
          TargetDisplayName = string.Empty;
        }
        else
        {
          // The current selection is read before the properties are rebuilt, so it can be kept if
          // the new class still has a runtime property with the same identifier.
          StringDescriptionPair selectedPair = GetSelectedPropertyPair();
          var found = false;
          var availablePairs = new List<StringDescriptionPair>();
          for (var index = 0; index < contentObject.Type.ContentClass.InheritedProperties.Count; index++)
          {
            var propertyDescriptor = contentObject.Type.ContentClass.InheritedProperties[index];
            // Only runtime properties that convert into an output port descriptor are offered in
            // the selection.
            if (propertyDescriptor.IsRuntimeProperty)
            {
              var port = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(propertyDescriptor, PortDirection.Out, AllowedPortModes.Active, OPS.K(81770), OPS.K(76362));
              if (port != null)
              {
                availablePairs.Add(new StringDescriptionPair(propertyDescriptor.Identifier, propertyDescriptor.DisplayName));
                if (selectedPair != null && propertyDescriptor.Identifier == selectedPair.Id)
                {
                  // The selected property's port is marked to push its value when resuming after a
                  // pause.
                  port.AddAttributes(new IPortAttribute[] {
                    new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue)
                  });
                  valuePort = port;
                  found = true;
                }
              }
            }
          }
          // If the earlier choice is missing from the new class, it is reset so no stale value
          // port remains.
          if (!found)
          {
            selectedPair = null;
            valuePort = null;
            propertySelection = null;
          }
          var properties = GetBaseProperties();
          // The surviving choice, or null, becomes the default of the rebuilt selection property.
          var selectionDescriptor = new StringDescriptionPairBlockPropertyDescriptor(OPS.K(140217), OPS.K(140246), selectedPair, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(140835), OPS.K(139972), Array.Empty<IBlockDataType>());
          propertySelection = (OVM<StringDescriptionPair>) CreateDesignTimeProperties(selectionDescriptor)[0];
          propertySelection.D(availablePairs);
          properties.Add(propertySelection);
          SetProperties(properties);
        }
        UpdatePorts();
      }
      else if (property == propertySelection)
      {
        var target = GetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(YJS.bgh);
        // A missing identifier is filled in from the display name first, so a selection holding
        // only a name can still be resolved.
        ResolvePropertyId(target, ref propertySelection);
        var descriptor = target?.Type.ContentClass.GetPropertyDescriptionByIdentifier(propertySelection.Value?.Id);
        // Non-runtime or unknown properties clear the value port; a runtime property that converts
        // gets a port marked to push its value after a pause.
        if (descriptor != null && descriptor.IsRuntimeProperty)
        {
          var port = ContentModelDescriptorConverter.CreateWorkflowPortDescriptor(descriptor, PortDirection.Out, AllowedPortModes.Active, OPS.K(81770), OPS.K(76362));
          if (port != null)
          {
            port.AddAttributes(new IPortAttribute[] {
              new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue)
            });
            valuePort = port;
          }
        }
        else
        {
          valuePort = null;
        }
        UpdatePorts();
      }
      // The base handling runs for every property, after this block's own handling.
      base.OnPropertyChanged(property);
      if (property.Descriptor == TriggerPortDescriptors.UseOuterPort)
      {
        // For example, setting UseOuterPort to true adds the replacement execute port beside the
        // value port, and setting it to false removes that port again.
        eventPort = ((IDesignTimeBlockProperty<bool>) property).Value ? TriggerPortDescriptors.ExecuteReplacement : null;
        UpdatePorts();
      }
    }

    /// <summary>
    /// Acts only on pairs with a null or empty identifier; the identifier is written into the
    /// existing pair object, so the selection's value changes in place.
    /// </summary>
    private static void ResolvePropertyId(DesignTimeContentObject target, ref OVM<StringDescriptionPair> selection)
    {
      var pair = selection.Value;
      if (pair != null && string.IsNullOrEmpty(pair.Id))
      {
        var descriptor = target?.Type.ContentClass.GetPropertyDescriptionByDisplayName(((ValueDescriptionPair) pair).Name);
        if (descriptor != null)
        {
          pair.Id = descriptor.Identifier;
        }
      }
    }

    private StringDescriptionPair GetSelectedPropertyPair()
    {
      foreach (var property in Properties)
      {
        // Finds the selection property by the same identifier used for its descriptor when it was
        // created.
        if (property.Descriptor.Identifier == OPS.K(140217))
        {
          return ((OVM<StringDescriptionPair>) property).Value;
        }
      }
      return null;
    }

    // Locates a passed in property by looking it up using the passed in identifier
    private IDesignTimeBlockProperty FindProperty(string identifier)
    {
      foreach (var property in Properties)
      {
        if (property.Descriptor.Identifier == identifier)
        {
          return property;
        }
      }
      return null;
    }

    // Obtains list of necessary properties used to contribute to this block's framework
    private List<IDesignTimeBlockProperty> GetBaseProperties()
    {
      var properties = new List<IDesignTimeBlockProperty>();
      // The UseOuterPort property comes first, then the property found by the identifier the
      // definitions classes use for their content object descriptors; a missing one is skipped.
      var property = FindProperty(TriggerPortDescriptors.UseOuterPort.Identifier);
      if (property != null)
      {
        properties.Add(property);
      }
      property = FindProperty(OPS.K(139884));
      if (property != null)
      {
        properties.Add(property);
      }
      return properties;
    }

    // Dynamically adds or removes ports from this block based on the availability of content class properties
    private void UpdatePorts()
    {
      // Ports are replaced as a set, with the value port first and the event port second.
      var ports = new List<IPortDescriptor>();
      if (valuePort != null)
      {
        ports.Add(valuePort);
      }
      if (eventPort != null)
      {
        ports.Add(eventPort);
      }
      SetPorts(CreateDesignTimePorts(ports));
    }

    // If the content model object being referenced is removed, then also remove the reference from this block's property
    private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      // OldItems is null for additions and resets, hence the null check.
      if (contentObject != null && args.OldItems != null && args.OldItems.Contains(contentObject))
      {
        SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(YJS.bgh, null);
      }
    }

    // If the identifier or display name of the referenced content model object changes, then update the target display name
    private void OnOwnerPropertyChanged(object sender, DesignTimePropertyEventArgs args)
    {
      if (args.Property != null)
      {
        if (args.Property == args.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyIdentifier) || args.Property == args.Property.OwnerObject.GetProperty<string, string>(BaseContentClass.PropertyDisplayName))
        {
          if (args.Property.OwnerObject == contentObject)
          {
            TargetDisplayName = contentObject.ToString();
          }
        }
      }
    }

    // If an asset in the design tab is suggested to be released, then also remove any references of it from this block's property
    private void OnReleaseSuggested(object sender, ValueEventArgs<DesignTimeContentObject> args)
    {
      if (args.Value == contentObject)
      {
        SetPropertyValue<DesignTimeContentObject, RuntimeContentObject>(YJS.bgh, null);
      }
    }
  }
}
