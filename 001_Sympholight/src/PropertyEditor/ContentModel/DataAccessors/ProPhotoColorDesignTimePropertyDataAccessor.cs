/*
 * Edits a color property stored as a ProPhoto color while the grid works with WPF Color values.
 * ProPhotoHelper converts in both directions, and reads and writes go through the inherited
 * PropertyDescriptor.
 */
using Torverex.Content.Model.Attributes;
using Sympholight.Commands;
using Sympholight.Common.Utils;
using System;
using System.Windows.Media;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  using global::Torverex.Content.Model;

  public sealed class ProPhotoColorDesignTimePropertyDataAccessor : ContentObjectPropertyDataAccesssor
  {
    public ProPhotoColorDesignTimePropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category) : 
      base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
    {
    }

    public override object Value
    {
        get
        {
            // The stored value is returned as null when unset; otherwise it must be a
            // ProPhotoColor for the cast below.
            var color=this.PropertyDescriptor.GetValue(this.Target);
            if (color != null)
                return ProPhotoHelper.ToColor((Torverex.Scripting.Compatibility.ProPhotoColor) color);
            return null;
        }
      set
      {
        // Clearing the value in the grid stores black rather than null.
        var proPhotoColor = Torverex.Scripting.Compatibility.ProPhotoColors.Black;
        if (value != null)
          proPhotoColor = ProPhotoHelper.FromColor((Color)value);
        this.PropertyDescriptor.SetValue(this.Target, proPhotoColor);
      }
    }

    public override Type ValueType
    {
      get { return typeof(Color); }
    }
  }
}
