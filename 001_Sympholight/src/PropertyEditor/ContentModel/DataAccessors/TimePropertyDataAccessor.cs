/*
 * Presents a time property stored as a long count of 10 ms units as a TimeSpan. The getter
 * multiplies by 100000 ticks, and the setter divides, which truncates.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System;
  using Torverex.Content.Model;
  using Sympholight.Commands;

  /// <summary>
  /// PropertyDataAccessor to handle the edition of time properties.
  /// </summary>
  public class TimePropertyDataAccessor : ContentObjectPropertyDataAccesssor
  {
    public TimePropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category) : 
      base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
    {
    }

    public override Type ValueType
    {
      get { return typeof(TimeSpan); }
    }

    public override object Value
    {
      // Example: a stored 150 gives 15,000,000 ticks, or 1.5 s. The stored value must be a boxed
      // long.
      get { return new TimeSpan((long)base.Value * 100000); }
      set
      {
        if (value is TimeSpan)
          base.Value = ((TimeSpan)value).Ticks / 100000;
        else if (value is long)
          base.Value = value;
        else
          base.Value = 0;
      }
    }
  }
}
