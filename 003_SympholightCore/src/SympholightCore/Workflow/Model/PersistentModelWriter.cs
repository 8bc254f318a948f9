namespace SympholightCore.Workflow.Model
{
  using System;
  using System.Collections.Generic;
  using Torverex.Contracts.Internal.ShowManagement.Persistence;
  using SympholightCore.ShowManagement.Persistence.WorkflowModel;

  /// <summary>
  /// An <see cref="IPersistentModelWriter"/> for Sympholight Engine's workflow model.
  /// </summary>
  public sealed class PersistentModelWriter : IPersistentModelWriter
  {
    /// <summary>
    /// The persistent model version of <see cref="PersistentWorkflowModel"/>.
    /// </summary>
    public static int PersistentModelVersion = 13;

    private readonly IDesignTimeWorkflowModel model;

    /// <summary>
    /// Constructs a new instance of the <see cref="PersistentModelWriter"/> class.
    /// </summary>
    /// <param name="designTimeWorkflowModel">The workflow model to write.</param>
    public PersistentModelWriter(IDesignTimeWorkflowModel designTimeWorkflowModel)
    {
      this.model = designTimeWorkflowModel;
    }

    /// <inheritdoc/>
    public Type GetEditableModelType()
    {
      return typeof(DesignTimeWorkflowModel);
    }

    /// <inheritdoc/>
    public Type GetPersistentModelType()
    {
      return typeof(PersistentWorkflowModel);
    }

    /// <inheritdoc/>
    public int GetPersistentModelVersion()
    {
      return 13;
    }

    /// <inheritdoc/>
    public IPersistentModel SaveToPersistentModel()
    {
      // The version stamped here matches GetPersistentModelVersion; both must change together when
      // the persistent layout changes.
      PersistentWorkflowModel pModel = new PersistentWorkflowModel() {
          Version = 13,
          Tabs = new List<PersistentWorkflowTab>(),
          Blocks = new List<PersistentWorkflowBlock>(),
          Connections = new List<PersistentWorkflowConnection>(),
          SignalFlags = new List<PersistentWorkflowSignalFlag>()
      };

      
      foreach (IWorkflowTabModel tab in this.model.TabList)
      {
        pModel.Tabs.Add(PersistentModelWriter.SavePersistentTab(tab));
      }

      // A set rather than a list because a connection is reachable from both its ports; each block
      // adds every connection it touches, so without deduplication a connection between two saved
      // blocks would be written twice.
      HashSet<IDesignTimeConnection> connections = new HashSet<IDesignTimeConnection>();

      foreach (IDesignTimeBlock block in this.model.Blocks)
      {
        pModel.Blocks.Add(PersistentModelWriter.SavePersistentBlock(block, connections));
      }

      // Connections are written only after all blocks, since the set is complete only once every
      // block's ports have been visited.
      foreach (IDesignTimeConnection connection in connections)
      {
        pModel.Connections.Add(PersistentModelWriter.SavePersistentConnection(connection));
      }

      foreach (ISignalFlag signalFlag in this.model.SignalFlags)
      {
        pModel.SignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(signalFlag));
      }

      return pModel;
    }


    /// <summary>
    /// Saves the workflow tab view to its persistent form.
    /// </summary>
    /// <param name="source">The workflow tab view to persist.</param>
    /// <returns>The current tab view in its persistent form.</returns>
    public static PersistentWorkflowTab SavePersistentTab(IWorkflowTabModel source)
    {
      return new PersistentWorkflowTab() {
        Id = source.TabIdentifier,         
        Name = source.TabName
      };
    }


    /// <summary>
    /// Saves the workflow block template to it's persistent form.
    /// </summary>
    /// <param name="source">The workflow block template to persist.</param>
    /// <returns>The workflow block template in its persistent form.</returns>
    public static PersistentWorkflowTemplate SavePersistentTemplate(WorkflowTemplateModel source)
    {
      // The template's name is taken from the tab name, not from the template block's display name
      // as the other overload does.
      PersistentWorkflowTemplate template = new PersistentWorkflowTemplate() {
        TabId = source.TabIdentifier,
        TemplateId = source.TemplateBlock.TemplateId,
        TemplateBlockId = source.TemplateBlock.Id,
        Name = source.TabName,
        Category = Resources.WorkflowModelResources.UserBlockCategory,
        Version = source.TemplateBlock.Version,
        PersistentWorkflowTemplateVersion = 0,
        TargetWorkflowModelVersion = 13,
        Blocks = new List<PersistentWorkflowBlock>(),
        Connections = new List<PersistentWorkflowConnection>(),
        SignalFlags = new List<PersistentWorkflowSignalFlag>()
      };

      HashSet<IDesignTimeConnection> connections = new HashSet<IDesignTimeConnection>();

      // The template block is saved first so it is always the first entry in Blocks.
      template.Blocks.Add(PersistentModelWriter.SavePersistentBlock(source.TemplateBlock, connections));

      // Fill the template model with blocks that live on the template's tab.
      for (int i = 0; i < source.TemplateBlock.Owner.Blocks.Count; i++)
      {
        IDesignTimeBlock block = source.TemplateBlock.Owner.Blocks[i];
        // Skips blocks on other tabs and the template block itself, which was already added above.
        if (block.ShowTab != source.TabIdentifier || block.Id == source.TemplateBlock.Id) { continue; }
        template.Blocks.Add(PersistentModelWriter.SavePersistentBlock(block, connections));
      }

      // Save the connections from the working workflow model.
      foreach (IDesignTimeConnection connection in connections)
      {
        template.Connections.Add(PersistentModelWriter.SavePersistentConnection(connection));
      }

      // Persist all signal flags in the working model.
      for (int i = 0; i < source.TemplateBlock.Owner.SignalFlags.Count; i++)
      {
        ISignalFlag signalFlag = source.TemplateBlock.Owner.SignalFlags[i];
        template.SignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(signalFlag));
      }
      
      return template;
    }

    /// <summary>
    /// Saves the workflow block template to it's persistent form.
    /// </summary>
    /// <param name="model">The workflow model that contains above the passed in template <paramref name="templateBlockId"/>.</param>
    /// <param name="templateBlockId">The unique indentifier of the template to persist.</param>
    /// <returns>The workflow block template in its persistent form.</returns>
    public static PersistentWorkflowTemplate SavePersistentTemplate(IDesignTimeWorkflowModel model, Guid templateBlockId) 
    {
      // First lets grab the template block from the model
      DesignTimeBlockTemplateModel templateBlock = model.FindBlockByBlockId(templateBlockId) as DesignTimeBlockTemplateModel;
      PersistentWorkflowTemplate template = null;
      
      // When the id is unknown or does not belong to a template block, null is returned instead of
      // a template.
      if (templateBlock != null)
      {
        // Now lets start building out the persistent  model
        template = new PersistentWorkflowTemplate() {
          TabId = templateBlock.ShowTab,
          TemplateId = templateBlock.TemplateId,
          TemplateBlockId = templateBlock.Id,
          Name = templateBlock.DisplayName,
          Category = Resources.WorkflowModelResources.UserBlockCategory,
          Version = templateBlock.Version,
          PersistentWorkflowTemplateVersion = 0,
          TargetWorkflowModelVersion = 13,
          Blocks = new List<PersistentWorkflowBlock>(),
          Connections = new List<PersistentWorkflowConnection>(),
          SignalFlags = new List<PersistentWorkflowSignalFlag>()
        };

        HashSet<IDesignTimeConnection> connections = new HashSet<IDesignTimeConnection>();
        
        template.Blocks.Add(PersistentModelWriter.SavePersistentBlock(templateBlock, connections));

        // Fill the template model with blocks that live on the template's tab.
        for (int i = 0; i < templateBlock.Owner.Blocks.Count; i++)
        {
          IDesignTimeBlock block = templateBlock.Owner.Blocks[i];
          // Here a block belongs to the template when its ShowTab equals the template block's Id,
          // so the template block's id doubles as the id of its inner tab.
          if (block.ShowTab != templateBlock.Id || block.Id == templateBlock.Id) { continue; }
          template.Blocks.Add(PersistentModelWriter.SavePersistentBlock(block, connections));
        }

        // Save the connections from the working workflow model.
        foreach (IDesignTimeConnection connection in connections)
        {
          // Need to make sure we actually want to persist this uh fancy connection, yeah?
          if (connection.InPort.Owner.Id == templateBlockId || connection.OutPort.Owner.Id == templateBlockId)
          {
            continue;
          }
          template.Connections.Add(PersistentModelWriter.SavePersistentConnection(connection));
        }

        // Persist all signal flags in the working model.
        for (int i = 0; i < templateBlock.Owner.SignalFlags.Count; i++)
        {
          ISignalFlag signalFlag = templateBlock.Owner.SignalFlags[i];
          
          //Do we want to record this signal flag? 
          Guid signalFlagTabOwnerID = signalFlag?.OwningPort?.Owner.ShowTab != null ? signalFlag.OwningPort.Owner.ShowTab : Guid.Empty;
          // Only flags whose owning port sits on a block inside the template's tab are kept.
          if (signalFlagTabOwnerID != Guid.Empty && signalFlagTabOwnerID == templateBlock.Id)
          {
            template.SignalFlags.Add(PersistentModelWriter.SavePersistentSignalFlag(signalFlag));
          }
        }        
      }
      return template;
    }

    /// <summary>
    /// Saves the given workflow block model to the persistent format.
    /// </summary>
    /// <param name="source">The workflow block model to persist.</param>
    /// <param name="connections">The set of connections in the workflow model, which will be updated with the set of connections on this block.</param>
    /// <returns>The workflow block model in its persistent form.</returns>
    public static PersistentWorkflowBlock SavePersistentBlock(IDesignTimeBlock source, HashSet<IDesignTimeConnection> connections)
    {
      // Setup a basic persistent model for our block
      PersistentWorkflowBlock pBlock = new PersistentWorkflowBlock() {
        InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
        Ports = new List<PersistentWorkflowPort>(),
        Properties = new List<PersistentWorkflowProperty>(),
        Id = source.Id,
        Type = source.Identifier,
        DisplayName = source.DisplayName.Equals(source.Type.DisplayName) ? null : source.DisplayName,
        PosX = source.X,
        PosY = source.Y,
        TabView = source.ShowTab,
        TargetId = source.TargetId,
        ScheduleMode = source.ScheduleMode,
        ScheduleInstance = source.CollaborationInstance
      };

      // Check if we are a template block and if so lets update our persistent model
      DesignTimeBlockTemplateModel templateBlock = source as DesignTimeBlockTemplateModel;
      if (templateBlock != null)
      {
        pBlock.TemplateId = templateBlock.TemplateId;
        pBlock.TemplateVersion = templateBlock.Version.ToString();
      }

      // Loop through block properties
      for (int i = 0; i < source.Properties.Count; i++)
      {
        // Properties marked not serializable are left out entirely, so they take their default
        // value when the model is read back.
        if (source.Properties[i].Descriptor.HasAttribute(BlockPropertyPropertyNotSerializableAttribute.AttributeID))
        {
          continue; //Do not save this property
        }

        PersistentWorkflowProperty property = PersistentModelWriter.SavePersistentProperty(source.Properties[i]);
        // The block may replace the text written for a property; this runs after
        // SavePersistentProperty, so it overrides the value it produced.
        source.OverrideSavedPropertyValue(source.Properties[i], ref property.Value);
        pBlock.Properties.Add(property);
      }

      // Loop through block ports
      for (int i = 0; i < source.Ports.Count; i++)
      {
        IDesignTimePort port = source.Ports[i];
        PersistentWorkflowPort portPersistentModel = SavePersistentPort(port);

        // If the port has no display name and we are a template block we want to update the display name to the port's raw display name
        if (templateBlock != null && string.IsNullOrWhiteSpace(portPersistentModel.DisplayName))
        {
          portPersistentModel.DisplayName = port.DisplayName;
        }

        pBlock.Ports.Add(portPersistentModel);

        // Add the port's connections to our collection
        for (int j = 0; j < port.Connections.Count; j++)
        {
          connections.Add(port.Connections[j]);
        }
      }

      // Now loop through the block's interchangaable inputs
      for (int i = 0; i < source.InterchangeableInputs.Count; i++)
      {
        IDesignTimeInterchangeableInput input = source.InterchangeableInputs[i];
        pBlock.InterchangeableInputs.Add(PersistentModelWriter.SavePersistentInput(input));

        // An interchangeable input currently acting as a port has connections that are not in
        // source.Ports, so they are collected separately.
        if (input.CurrentContentType == InterchangeableInputType.Port)
        {
          IDesignTimePort port = (IDesignTimePort)input.CurrentContent;
          for (int j = 0; j < port.Connections.Count; j++)
          {
            connections.Add(port.Connections[j]);
          }
        }
      }

      return pBlock;
    }

    /// <summary>
    /// Saves the given block property to its persistent form.
    /// </summary>
    /// <param name="source">The block property object to persist.</param>
    /// <returns>The property object in its persistent form.</returns>
    public static PersistentWorkflowProperty SavePersistentProperty(IDesignTimeBlockProperty source)
    {
      
      // Array values are stored element by element in Values, each through ToString; Value stays
      // unset on this path.
      if( source.Value != null && source.Value.GetType().IsArray)
      {
        PersistentWorkflowProperty pArrayProperty = new PersistentWorkflowProperty() 
        {
          Identifier   = source.Identifier,
          DisplayName  = source.DisplayName.Equals(source.Descriptor.DisplayName) ? null : source.DisplayName,
          Values       = new List<string>(),
          ValueType    = source.CurrentDataType.Name
        };
        System.Collections.IEnumerable arrayValues = (System.Collections.IEnumerable)source.Value;
        foreach( var val in arrayValues)
        {
          // A null array element would throw here.
          pArrayProperty.Values.Add(val.ToString());
        }
        return pArrayProperty;
      }

      return new PersistentWorkflowProperty() {
        Identifier = source.Identifier,
        DisplayName = source.DisplayName.Equals(source.Descriptor.DisplayName) ? null : source.DisplayName,
        Value = source.GetTextValue(),
        ValueType = source.CurrentDataType.Name
      };
    }

    /// <summary>
    /// Saves the given port from a workflow model into its persistent form.
    /// </summary>
    /// <param name="source">The workflow port model to persist.</param>
    /// <returns>The workflow port in its persistent form.</returns>
    public static PersistentWorkflowPort SavePersistentPort(IDesignTimePort source)
    {
      PersistentWorkflowPort pPort = new PersistentWorkflowPort() {
        Identifier = source.Identifier,
        DisplayName = source.DisplayName.Equals(source.PortDescriptor.DisplayName) ? null : source.DisplayName,
        Direction = source.PortDescriptor.Direction,
        Type = source.PortDescriptor.PortClass,
        Mode = PortMode.Passive // Default to passive
      };

      IDesignTimeDataPort dataPort = source as IDesignTimeDataPort;
      if (dataPort != null)
      {
        pPort.Mode = dataPort.CurrentPortMode;
        pPort.ValueType = dataPort.CurrentDataType.Name;
      }

      IReadOnlyCollection<IPortAttribute> attributes = source.Attributes;
      // The Attributes list is created only when there are attributes, so a port without any
      // leaves it null rather than empty.
      if (attributes.Count > 0)
      {
        pPort.Attributes = new List<PersistentWorkflowModelAttribute>(attributes.Count);
        foreach (IPortAttribute iAttribute in attributes)
        {
          // Null entries are skipped, so the list can end up shorter than the capacity it was
          // sized with.
          if (iAttribute == null) { continue; }
          PersistentWorkflowModelAttribute pAttribute = new PersistentWorkflowModelAttribute() {
            Name = iAttribute.Name,
            Value = iAttribute.ValueText
          };
          pPort.Attributes.Add(pAttribute);
        }
      }

      // As with Attributes, SignalFlags stays null when the port has none.
      if( source.SignalFlags.Count > 0)
      {
        pPort.SignalFlags = new List<Guid>(source.SignalFlags.Count);
        for (int i = 0; i < source.SignalFlags.Count; ++i)
        {
          pPort.SignalFlags.Add(source.SignalFlags[i]);
        }
      }
      
      return pPort;
    }

    /// <summary>
    /// Saves the given interchangeable input to its persistent form.
    /// </summary>
    /// <param name="source">The interchangeable input model to persist.</param>
    /// <returns>The interchangeable input in its persistent form.</returns>
    public static PersistentWorkflowInterchangeableInput SavePersistentInput(IDesignTimeInterchangeableInput source)
    {
      PersistentWorkflowInterchangeableInput pInput = new PersistentWorkflowInterchangeableInput() {
        Type = source.CurrentContentType
      };

      // Any content type other than Port is cast to a block property; a mismatched content object
      // makes the cast throw.
      if (source.CurrentContentType == InterchangeableInputType.Port)
      {
        pInput.Port = PersistentModelWriter.SavePersistentPort((IDesignTimePort)source.CurrentContent);
      }
      else
      {
        pInput.Property = PersistentModelWriter.SavePersistentProperty((IDesignTimeBlockProperty)source.CurrentContent);
      }

      return pInput;
    }

    /// <summary>
    /// Saves the given ports connection to its persistent form.
    /// </summary>
    /// <param name="source">The port connection to persist.</param>
    /// <returns>The persistent form of the given port connection.</returns>
    public static PersistentWorkflowConnection SavePersistentConnection(IDesignTimeConnection source)
    {
      PersistentWorkflowConnection pConnection = new PersistentWorkflowConnection() {
        InBlockId = source.InPort.Owner.Id,
        InPortIdentifier = source.InPort.PortDescriptor.Identifier,
        OutBlockId = source.OutPort.Owner.Id,
        OutPortIdentifier = source.OutPort.PortDescriptor.Identifier,
        SignalFlagId = source.SignalFlagId,
        SignalFlagIdSpecified = source.SignalFlagId != Guid.Empty
      };

      // A connection carrying a signal flag stores no color of its own; otherwise a default color
      // is stored as null.
      if ( !pConnection.SignalFlagIdSpecified)
      {
        pConnection.Color = source.Color.Equals(DesignTimeConnection.DefaultColor) ? null : source.Color.ToHtmlString();
      }

      return pConnection;
    }


    /// <summary>
    /// Save the signal flag to its persistent form.
    /// </summary>
    /// <param name="source">The signal flag to save.</param>
    /// <returns>The persistent form of the given signal flag.</returns>
    public static PersistentWorkflowSignalFlag SavePersistentSignalFlag(ISignalFlag source)
    {
      return new PersistentWorkflowSignalFlag()
        {
          Id = source.Id,
          Name = source.Name,
          Color = source.Color != SignalFlag.DefaultColor ? source.Color.ToHtmlString() : null
        };
    }
  }
}
