/*
 * Intercepts writes to two sequence properties: mutex group membership and position within a
 * group. Each is turned into an undoable command recorded in the command manager instead of a
 * direct write. Every other property, and any component that is not a DesignTimeProperty, falls
 * back to the wrapped descriptor. Nothing is recorded when the old and new values are equal.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System.ComponentModel;
  using Torverex.Content.Model;
  using Sympholight.Commands;
  using Sympholight.Commands.Content;
  using Sympholight.Timeline.Control;

  /// <summary>
  /// A subset of <see cref="PropertyDescriptor"/> that applies to mutually exclusive group properties.
  /// </summary>
  public class MutexGroupPropertyDescriptor : ContentObjectPropertyDescriptor
  {
    /// <summary>
    /// This is the original "Value" descriptor. Writes that are not intercepted go to it directly
    /// rather than to the inherited ContentObjectPropertyDescriptor.SetValue.
    /// </summary>
    private readonly PropertyDescriptor baseDescriptor;

    /// <summary>
    /// This supplies the original content for group-membership commands and the editor itself for
    /// position commands.
    /// </summary>
    private readonly TimelineCloneEditor cloneEditor;

    /// <summary>
    /// Kept because SetValue records commands with it.
    /// </summary>
    private readonly ICommandManager undoRedoManager;

    /// <summary>
    /// Passed into each command so focus can be restored when it runs.
    /// </summary>
    private readonly CommandManager.FocusDelegate focus;
    /// <summary>
    /// ctor
    /// </summary>
    public MutexGroupPropertyDescriptor(PropertyDescriptor baseDescriptor, DesignTimeProperty property, TimelineCloneEditor cloneEditor, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus) :
      base(baseDescriptor, property, runtimeContent: null, undoRedoManager: undoRedoManager, focus: focus)
    {
      this.baseDescriptor = baseDescriptor;
      this.cloneEditor = cloneEditor;
      this.undoRedoManager = undoRedoManager;
      this.focus = focus;
    }

    /// <summary>
    /// Applies a new property value to a component.
    /// </summary>
    /// <param name="component">The component to which the value is applied.</param>
    /// <param name="value">The value to apply to the mutex group.</param>
    public override void SetValue(object component, object value)
    {
      DesignTimeProperty property = component as DesignTimeProperty;
      if (property != null && property.Description == Torverex.Content.Model.Sequence.PropertyExcludeCollection)
      {
        // Both the stored value and the new value must be boxed ints, or the casts throw. Example:
        // an old value of 2 and a new value of 2 record nothing, while 2 followed by 3 records one
        // ChangeMutexGroupCommand.
        int oldValue = (int)property.Value, newValue = (int)value;
        if (oldValue != newValue)
          this.undoRedoManager.RecordCommand(new ChangeMutexGroupCommand(this.cloneEditor.OriginalContent,
                                                                         property.OwnerObject.Owner,
                                                                         property.OwnerObject.ID,
                                                                         oldValue,
                                                                         newValue,
                                                                         this.focus));
      }
      else if (property != null && property.Description == Torverex.Content.Model.Sequence.PropertyMutexPosition)
      {
        // The same int rule applies, and a position change is recorded only when the position
        // differs.
        int oldValue = (int)property.Value, newValue = (int)value;
        if (oldValue != newValue)
          this.undoRedoManager.RecordCommand(new ChangePositionInMutexGroupCommand(this.cloneEditor,
                                                                                   property.OwnerObject.ID,
                                                                                   oldValue,
                                                                                   newValue,
                                                                                   this.focus));
      }
      else
        this.baseDescriptor.SetValue(component, value);
    }
  }
}
