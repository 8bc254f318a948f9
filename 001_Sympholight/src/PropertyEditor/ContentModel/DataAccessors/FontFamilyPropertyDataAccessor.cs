/*
 * Shows a content property as a WPF FontFamily by running its stored value through a TypeConverter
 * supplied by the caller. Reads take the raw value from the design-time property and convert it to
 * FontFamily. Writes convert the edited value back with ConvertFrom and store it through the
 * inherited PropertyDescriptor.
 */
namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using System;
  using System.ComponentModel;
  using System.Windows.Media;
  using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
  using Torverex.Content.Model;
  using Sympholight.Commands;
  using Sympholight.Commands.Content;

  public class FontFamilyPropertyDataAccessor : ContentObjectPropertyDataAccesssor
  {
    /// <summary>
    /// The same converter handles both directions. It is also exposed through Converter, so the
    /// grid converts values the same way this accessor does.
    /// </summary>
    private readonly TypeConverter converter;

    /// <summary>
    /// The getter reads this property directly, while the setter writes through PropertyDescriptor.
    /// </summary>
    private readonly DesignTimeProperty designTimeProperty;
    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="target">details the property refers to</param>
    public FontFamilyPropertyDataAccessor(DesignTimeProperty target, bool showAutomationInfo, RuntimeContent runtime, string category, TypeConverter converter, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus) :
      base(target, showAutomationInfo, runtime, undoRedoManager, focus, category)
    {
      this.converter = converter;
      this.designTimeProperty = target;
    }

    public override Type ValueType
    {
      get { return typeof(FontFamily); }
    }

    public override TypeConverter Converter
    {
      get { return this.converter; }
    }

    public override object Value
    {
      get
      {
        object value = this.designTimeProperty.Value;
        return this.ConvertToFont(value);
      }
      set
      {
        this.PropertyDescriptor.SetValue(this.Target, this.converter.ConvertFrom(value));
      }
    }

    private FontFamily ConvertToFont(object value)
    {
      // A converter that cannot produce a FontFamily throws here, and so does one that returns
      // some other type, because of the cast.
      return (FontFamily)this.converter.ConvertTo(value, typeof(FontFamily));
    }
  }
}
