/*
 * Binds a workflow block to a rectangle render object, so that three positions, a visibility flag
 * and a boolean value flow from the block into the rectangle, and visibility flows back out.
 * Inputs reach the rectangle on three paths. When a new rectangle is attached, the current values
 * of all connected upstream ports are pushed. When a connection is made, the block's property or
 * port value is pushed. When a block property changes, its value is pushed. IsVisibleOut and
 * ValueOut mirror the matching property or input when they are created and at initialization, and
 * IsVisibleOut also follows the rectangle's own Visible property. Event subscriptions belong to
 * the attached rectangle, so they move in OnSetRuntimeObject and are removed in OnDestroy.
 */
using System;
using Torverex.Content;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.SkdGeneric.ActionPad
{
  internal sealed partial class RectStateEngine : RenderObjectEngine<IRect>
  {
    private bool mFirstUpdate;

    public RectStateEngine(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, RuntimeContent runtimeContent,
      Guid blockId, object createConfig, WorkflowScheduleModes scheduleMode, Guid processId, string targetId)
      : base(workflowModel, notifyInitialized, RectStateBlockDescriptor.Instance, runtimeContent, blockId, createConfig,
        scheduleMode, processId, targetId)
    {
      // If the base constructor already yields a rectangle, its events are hooked here; rectangles
      // attached later are hooked in OnSetRuntimeObject instead.
      IRect rectObject = this.RuntimeObject;
      if (rectObject != null)
      {
        this.SubscribePositionAndVisibiltyChanges(rectObject);
      }
    }

    protected override void OnDestroy()
    {
      // Detaches this block's handlers from the rectangle so it no longer calls back into a
      // destroyed block; with no rectangle attached there is nothing to detach.
      IRect rectObject = this.RuntimeObject;
      if (rectObject != null)
      {
        this.UnsubscribePositionAndVisibilityChanges(rectObject);
      }

      base.OnDestroy();
    }

    /// <summary>
    /// Seeds the output ports from property values as the properties are created: IsVisible feeds
    /// IsVisibleOut and Value feeds ValueOut. Both properties are cast to bool without a check, so
    /// their descriptors must define boolean properties; an output port that does not exist yet is
    /// skipped.
    /// </summary>
    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
      base.OnPropertyCreated(property);
      if (property.Descriptor.Identifier == RectStateBlockDescriptor.IsVisible.PropertyDescriptor.Identifier)
      {
        RuntimeBlockProperty<bool> booleanProperty = (RuntimeBlockProperty<bool>)property;
        RuntimeDataPort<bool> isVisiblePort = this.GetPort(RectStateBlockDescriptor.IsVisibleOut);
        if (isVisiblePort != null)
        {
          isVisiblePort.SetValueFromOwner(this, booleanProperty.Value);
        }
      }
      else if (property.Descriptor.Identifier == RectStateBlockDescriptor.Value.PropertyDescriptor.Identifier)
      {
        RuntimeBlockProperty<bool> booleanProperty = (RuntimeBlockProperty<bool>)property;
        RuntimeDataPort<bool> valuePort = this.GetPort(RectStateBlockDescriptor.ValueOut);
        if (valuePort != null)
        {
          valuePort.SetValueFromOwner(this, booleanProperty.Value);
        }
      }
    }

    /// <summary>
    /// Same seeding as OnPropertyCreated, but for the input ports: when the IsVisible or Value
    /// input port is created, its CurrentValue is copied to the matching output port. Ports that
    /// are not data ports, and missing output ports, are skipped.
    /// </summary>
    protected override void OnPortCreated(RuntimePort port)
    {
      base.OnPortCreated(port);
      if (port.PortDescriptor == RectStateBlockDescriptor.IsVisible.PortDescriptor)
      {
        RuntimeDataPort inPort = port as RuntimeDataPort;
        if (inPort != null)
        {
          RuntimeDataPort<bool> isVisiblePort = this.GetPort(RectStateBlockDescriptor.IsVisibleOut);
          if (isVisiblePort != null)
          {
            isVisiblePort.SetValueFromOwner(this, inPort.CurrentValue);
          }
        }
      }
      else if (port.PortDescriptor == RectStateBlockDescriptor.Value.PortDescriptor)
      {
        RuntimeDataPort inPort = port as RuntimeDataPort;
        if (inPort != null)
        {
          RuntimeDataPort<bool> valuePort = this.GetPort(RectStateBlockDescriptor.ValueOut);
          if (valuePort != null)
          {
            valuePort.SetValueFromOwner(this, inPort.CurrentValue);
          }
        }
      }
    }

    protected override void OnInitialized()
    {
      base.OnInitialized();
      RuntimeDataPort isVisiblePort = this.GetPort(RectStateBlockDescriptor.IsVisibleOut);
      // The rectangle is cast to RuntimeContentObject to read its Visible content property; with
      // no rectangle the null-conditional yields null and the port falls back to its own value.
      RuntimeProperty isVisibleProperty = ((RuntimeContentObject)this.RuntimeObject)?.GetProperty(ApRect.PropertyVisible);
      if (isVisiblePort != null)
      {
        // Example: the rectangle's Visible is false and the port holds true, so the port is set to
        // false; with no rectangle, true is simply sent again.
        isVisiblePort.SetValueFromOwner(this, isVisibleProperty != null ? isVisibleProperty.Value : isVisiblePort.CurrentValue);
      }

      RuntimeDataPort valuePort = this.GetPort(RectStateBlockDescriptor.ValueOut);
      if (valuePort != null)
      {
        // ValueOut has no content-side source, so its current value is published again as it is.
        valuePort.SetValueFromOwner(this, valuePort.CurrentValue);
      }
    }

    /// <summary>
    /// Moves the event subscriptions from the old rectangle to the new one and then brings the new
    /// rectangle up to date with every connected input. The old rectangle is unhooked before
    /// base.OnSetRuntimeObject and the new one is hooked after it.
    /// </summary>
    protected override void OnSetRuntimeObject(IRect oldObject, IRect newObject)
    {
      if (oldObject != null)
      {
        this.UnsubscribePositionAndVisibilityChanges(oldObject);
      }

      base.OnSetRuntimeObject(oldObject, newObject);

      if (newObject != null)
      {
        this.SubscribePositionAndVisibiltyChanges(newObject);
        
        // Each input port is walked over all its connections, and the upstream port's CurrentValue
        // is applied. With several connections the last one applied wins, and with none the
        // rectangle keeps what it had. Block property values are not consulted here, unlike in
        // OnPortConnected. GetPort's result is cast directly, so these descriptors must yield
        // string ports.
        RuntimeDataPort<string> xPortTopLeftPort = (RuntimeDataPort<string>)base.GetPort(RectStateBlockDescriptor.PXTopLeft.PortDescriptor);
        if (xPortTopLeftPort != null)
        {
          for (Int32 i = 0; i < xPortTopLeftPort.Connections.Count; i++)
          {
            WorkflowConnection<RuntimePort> connection = xPortTopLeftPort.Connections[i];
            RuntimeDataPort<string> outPort = connection.OutPort as RuntimeDataPort<string>;
            if (outPort != null)
            {
              // Connections whose upstream port is not a string data port are passed over.
              newObject.SetPositionTopLeftX(outPort.CurrentValue);
            }
          }
        }

        RuntimeDataPort<string> yPortTopLeftPort = (RuntimeDataPort<string>)base.GetPort(RectStateBlockDescriptor.PYTopLeft.PortDescriptor);
        if (yPortTopLeftPort != null)
        {
          for (Int32 i = 0; i < yPortTopLeftPort.Connections.Count; i++)
          {
            WorkflowConnection<RuntimePort> connection = yPortTopLeftPort.Connections[i];
            RuntimeDataPort<string> outPort = connection.OutPort as RuntimeDataPort<string>;
            if (outPort != null)
            {
              newObject.SetPositionTopLeftY(outPort.CurrentValue);
            }
          }
        }

        RuntimeDataPort<string> xPortTopRightPort = (RuntimeDataPort<string>)base.GetPort(RectStateBlockDescriptor.PTopRight.PortDescriptor);
        if (xPortTopRightPort != null)
        {
          for (Int32 i = 0; i < xPortTopRightPort.Connections.Count; i++)
          {
            WorkflowConnection<RuntimePort> connection = xPortTopRightPort.Connections[i];
            RuntimeDataPort<string> outPort = connection.OutPort as RuntimeDataPort<string>;
            if (outPort != null)
            {
              newObject.SetPositionTopRight(outPort.CurrentValue);
            }
          }
        }

        // Visibility and Value use bool ports, with the same last-connection-wins pattern as the
        // three position ports above.
        RuntimeDataPort<bool> isVisiblePort = (RuntimeDataPort<bool>)base.GetPort(RectStateBlockDescriptor.IsVisible.PortDescriptor);
        if (isVisiblePort != null)
        {
          for (Int32 i = 0; i < isVisiblePort.Connections.Count; i++)
          {
            WorkflowConnection<RuntimePort> connection = isVisiblePort.Connections[i];
            RuntimeDataPort<bool> outPort = connection.OutPort as RuntimeDataPort<bool>;
            if (outPort != null)
            {
              newObject.SetIsVisible(outPort.CurrentValue);
            }
          }
        }

        RuntimeDataPort<bool> valuePort = (RuntimeDataPort<bool>)base.GetPort(RectStateBlockDescriptor.Value.PortDescriptor);
        if (valuePort != null)
        {
          for (Int32 i = 0; i < valuePort.Connections.Count; i++)
          {
            WorkflowConnection<RuntimePort> connection = valuePort.Connections[i];
            RuntimeDataPort<bool> outPort = connection.OutPort as RuntimeDataPort<bool>;
            if (outPort != null)
            {
              newObject.SetValue(outPort.CurrentValue);
            }
          }
        }
      }
    }

    /// <summary>
    /// A new connection only affects the rectangle when it targets one of the five input ports. The
    /// value comes from GetInputPortValue, which uses a block property of the right type when one
    /// exists, so a set property overrides the wired value. Nothing happens while no rectangle is
    /// attached.
    /// </summary>
    protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
    {
      base.OnPortConnected(connection);
      
      IRect rectObject = this.RuntimeObject;
      if (rectObject != null)
      {
        if (connection.InPort.PortDescriptor == RectStateBlockDescriptor.PXTopLeft.PortDescriptor)
        {
          rectObject.SetPositionTopLeftX(this.GetInputPortValue(RectStateBlockDescriptor.PXTopLeft));
        }
        else if (connection.InPort.PortDescriptor == RectStateBlockDescriptor.PYTopLeft.PortDescriptor)
        {
          rectObject.SetPositionTopLeftY(this.GetInputPortValue(RectStateBlockDescriptor.PYTopLeft));
        }
        else if (connection.InPort.PortDescriptor == RectStateBlockDescriptor.PTopRight.PortDescriptor)
        {
          rectObject.SetPositionTopRight(this.GetInputPortValue(RectStateBlockDescriptor.PTopRight));
        }
        else if (connection.InPort.PortDescriptor == RectStateBlockDescriptor.IsVisible.PortDescriptor)
        {
          rectObject.SetIsVisible(this.GetInputPortValue(RectStateBlockDescriptor.IsVisible));
        }
        else if (connection.InPort.PortDescriptor == RectStateBlockDescriptor.Value.PortDescriptor)
        {
          rectObject.SetValue(this.GetInputPortValue(RectStateBlockDescriptor.Value));
        }
      }
    }

    /// <summary>
    /// Pushes block property changes straight to the rectangle, matched by descriptor identifier. A
    /// property whose runtime type is not the expected bool or string is ignored.
    /// </summary>
    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      base.OnPropertyChanged(property);
      IRect rectObject = this.RuntimeObject;
      if (rectObject != null)
      {
        if (property.Descriptor.Identifier == RectStateBlockDescriptor.IsVisible.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<bool> booleanProperty = property as RuntimeBlockProperty<bool>;
          if (booleanProperty != null)
          {
            rectObject.SetIsVisible(booleanProperty.Value);
          }
        }
        else if (property.Descriptor.Identifier == RectStateBlockDescriptor.Value.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<bool> booleanProperty = property as RuntimeBlockProperty<bool>;
          if (booleanProperty != null)
          {
            rectObject.SetValue(booleanProperty.Value);
          }
        }
        else if (property.Descriptor.Identifier == RectStateBlockDescriptor.PXTopLeft.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<string> method = property as RuntimeBlockProperty<string>;
          if (method != null)
          {
            rectObject.SetPositionTopLeftX(method.Value);
          }
        }
        else if (property.Descriptor.Identifier == RectStateBlockDescriptor.PYTopLeft.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<string> method = property as RuntimeBlockProperty<string>;
          if (method != null)
          {
            rectObject.SetPositionTopLeftY(method.Value);
          }
        }
        else if (property.Descriptor.Identifier == RectStateBlockDescriptor.PTopRight.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<string> method = property as RuntimeBlockProperty<string>;
          if (method != null)
          {
            rectObject.SetPositionTopRight(method.Value);
          }
        }
      }
    }

    /// <summary>
    /// Only the three position inputs are reset on disconnect; the rectangle's visibility and value
    /// stay at whatever was last applied.
    /// </summary>
    protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
    {
      base.OnPortDisconnected(ownPort, targetPort);

      IRect rectObject = this.RuntimeObject;
      if (rectObject != null)
      {
        if (ownPort.PortDescriptor == RectStateBlockDescriptor.PXTopLeft.PortDescriptor)
        {
          rectObject.ResetPositionTopLeftX();
        }
        else if (ownPort.PortDescriptor == RectStateBlockDescriptor.PYTopLeft.PortDescriptor)
        {
          rectObject.ResetPositionTopLeftY();
        }
        else if (ownPort.PortDescriptor == RectStateBlockDescriptor.PTopRight.PortDescriptor)
        {
          rectObject.ResetPositionTopRight();
        }
      }
    }

    private void SubscribePositionAndVisibiltyChanges(IRect rectObject)
    {
      // The two position events are hooked on the argument, while PropertyChanged is hooked on
      // this.RuntimeObject. The order of this call relative to base.OnSetRuntimeObject therefore
      // decides which object that subscription lands on.
      rectObject.PositionAndVisibiltyChanged += this.RectObjectPositionChanged;
      rectObject.PositionAndVisibilityResetted += this.RectObjectPositionResetted;
      this.RuntimeObject.PropertyChanged += this.RectObjectPropertyChanged;
    }

    private void UnsubscribePositionAndVisibilityChanges(IRect rectObject)
    {
      rectObject.PositionAndVisibiltyChanged -= this.RectObjectPositionChanged;
      rectObject.PositionAndVisibilityResetted -= this.RectObjectPositionResetted;
      // PropertyChanged is read from RuntimeObject rather than the argument, so it is only
      // detached while RuntimeObject is non-null.
      if (this.RuntimeObject != null)
      {
        this.RuntimeObject.PropertyChanged -= this.RectObjectPropertyChanged;
      }
    }

    /// <summary>
    /// Forwards changes of the rectangle's Visible content property to IsVisibleOut. The owner
    /// check drops events whose property belongs to any object other than the attached rectangle,
    /// and all other properties are ignored.
    /// </summary>
    private void RectObjectPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
    {
      IRect rectObject = this.RuntimeObject;
      if (rectObject != null && rectObject == e.Value.OwnerObject)
      {
        if (e.Value.Description == ApRect.PropertyVisible)
        {
          RuntimeDataPort isVisiblePort = this.GetPort(RectStateBlockDescriptor.IsVisibleOut);
          if (isVisiblePort != null)
          {
            RuntimeProperty currentPropery = e.Value;
            isVisiblePort.SetValueFromOwner(this, currentPropery.Value);
          }
        }
      }
    }

    /// <summary>
    /// Resolves the string to push for a position input: the block property if a string one exists,
    /// else the input port's CurrentValue, else an empty string. Example: with no property and a
    /// port holding "40", the result is "40"; with neither, it is "".
    /// </summary>
    private String GetInputPortValue(InterchangeableInputDescriptor descriptor)
    {
      String defaultValue = "";

      // prefer property value if there is any
      RuntimeBlockProperty<String> property = this.GetProperty(descriptor.PropertyDescriptor) as RuntimeBlockProperty<String>;
      if (property != null)
      {
        defaultValue = property.Value;
      }
      else
      {
        // else use current value of input port
        RuntimeDataPort<String> runtimeDataPort = this.GetPort(descriptor.PortDescriptor) as RuntimeDataPort<String>;
        if (runtimeDataPort != null)
        {
          defaultValue = runtimeDataPort.CurrentValue;
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Boolean counterpart with the same order of preference. When neither a bool property nor a
    /// bool port exists, the result is true, so the rectangle is then made visible or its value set
    /// to true.
    /// </summary>
    private Boolean GetInputPortValue(BooleanPropertyDescriptor descriptor)
    {
      Boolean defaultValue = true;

      // prefer property value if there is any
      RuntimeBlockProperty<Boolean> property = this.GetProperty(descriptor.PropertyDescriptor) as RuntimeBlockProperty<Boolean>;
      if (property != null)
      {
        defaultValue = property.Value;
      }
      else
      {
        // else use current value of input port
        RuntimeDataPort<Boolean> runtimeDataPort = this.GetPort(descriptor.PortDescriptor) as RuntimeDataPort<Boolean>;
        if (runtimeDataPort != null)
        {
          defaultValue = runtimeDataPort.CurrentValue;
        }
      }

      return defaultValue;
    }
  }
}
