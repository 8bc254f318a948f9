/*
 * Lets single-line and multi-line text properties share one accessor. For properties marked with
 * the multi-line attribute, the plain string is wrapped in MultiLineString for the grid, which
 * selects the multi-line editor. On write, the wrapper is unwrapped back to a string. Properties
 * without the attribute pass straight through to the base accessor.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System;
  using System.ComponentModel;
  using Torverex.Content.Model;
  using Torverex.Content.Model.Attributes;
  using Sympholight.Commands;
  using Sympholight.Commands.Content;
  using Sympholight.PropertyEditor.ValueEditors.SimpleMultiLineTextEditor;

  public class MultiLineTextDataAccessor : ContentObjectPropertyDataAccesssor
  {
    private readonly bool multiLine;

    public MultiLineTextDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category) : base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
    {
      // Checked once at construction. Attributes added later are not picked up.
      this.multiLine = this.Property.Description.HasAttribute(ContentObjectPropertyMultiLineAttribute.AttributeID);
    }

    public override Type ValueType
    {
      get
      {
        if (!this.multiLine)
          return base.ValueType;
        return typeof(MultiLineString);
      }
    }

    protected override object ValueInternal
    {
      get
      {
        // The cast requires the stored value to be a string or null.
        if (this.multiLine)
          return new MultiLineString((string)base.ValueInternal);
        return base.ValueInternal;
      }
      set
      {
        if (this.multiLine)
        {
          var multiLine = value as MultiLineString;
          // Values that are not a MultiLineString are stored unchanged, so a raw string set by
          // code still works.
          base.ValueInternal = multiLine != null ? multiLine.Text : value;
        }
        else
          base.ValueInternal = value;
      }
    }
  }
}
