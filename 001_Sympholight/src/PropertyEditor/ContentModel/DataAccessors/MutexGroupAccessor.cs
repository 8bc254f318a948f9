/*
 * Shows a mutex (ganging) group property in the grid under the fixed "Ganging" category. Values
 * are stored through a MutexGroupPropertyDescriptor wrapped around the design-time property's own
 * "Value" descriptor, so edits become undoable commands. A weak handler on the owning content
 * refreshes the grid when this property changes outside the grid.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using Torverex.Content.Model;
  using Sympholight.Commands;
  using Sympholight.Timeline.Control;

  public class MutexGroupAccessor : RoundingPropertyDataAccessor
  {
    private readonly DesignTimeProperty targetProperty;

    private readonly bool isMergeable;

    public MutexGroupAccessor(DesignTimeProperty targetProperty, TimelineCloneEditor cloneEditor, bool isMergeable, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus) :
      base(targetProperty, new MutexGroupPropertyDescriptor(TypeDescriptor.GetProperties(targetProperty).Find("Value", true), targetProperty, cloneEditor, undoRedoManager, focus))
    {
      this.targetProperty = targetProperty;
      this.isMergeable = isMergeable;
      WeakEventManager<DesignTimeContent, DesignTimePropertyEventArgs>.AddHandler(targetProperty.OwnerObject.Owner, "PropertyChanged", new EventHandler<DesignTimePropertyEventArgs>(this.ReassessReadOnly));
    }

    public override bool IsMergable { get { return this.isMergeable; } }

    public override string DisplayName
    {
      get { return this.targetProperty.Description.DisplayName; }
    }

    public override string Category
    {
      get { return "Ganging"; }
    }

    public override bool CanReset
    {
      // Reset is disabled, so group membership only changes through explicit edits.
      get { return false; }
    }

    public override string Description
    {
      get
      {
        Torverex.Content.Model.ContentObjectPropertyDescriptor descriptor = this.targetProperty.Description;
        // This puts the property type's name in bold above the model's description text.
        return "**The display name is " + descriptor.Type.Name + "**\n" + descriptor.Description;
      }
    }

    private void ReassessReadOnly(object sender, DesignTimePropertyEventArgs e)
    {
      // The check skips notifications for other properties, and for cases where the accessor
      // already shows the model's value.
      if (e.Property == this.targetProperty && this.Value != this.targetProperty.Value)
        this.Refresh(ActiproSoftware.Windows.Controls.PropertyGrid.Primitives.PropertyRefreshReason.External);
    }
  }
}
