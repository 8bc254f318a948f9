using Torverex.Content.Model;
using Sympholight.Commands;
using Sympholight.Common;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using System;
using System.ComponentModel;
using System.Windows;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
  /// <summary>
  /// Data accessor for the Mute bool property of an object.
  /// The accessor is readonly if the track of the target object is not muted and its editor is locked.
  /// </summary>
  public class MutePropertyDataAccessor : ContentObjectPropertyDataAccesssor
  {
    /// <summary>
    /// Null when the object has no layout entry or its parent is not a track; the accessor is then
    /// never read-only.
    /// </summary>
    private readonly TimelineLayoutTrack targetTrack;

    public MutePropertyDataAccessor(DesignTimeProperty targetProperty, TimeLineEditor editor,
      bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager,
      CommandManager.FocusDelegate focus, string category = null, TypeConverter converter = null) : base(targetProperty,
      showAutomationInfo, runtime, undoRedoManager, focus, category, converter)
    {
      var targetObject = editor.CurrentSequenceLayout.FindInLayout(targetProperty.OwnerObject);
      this.targetTrack = targetObject?.Parent as TimelineLayoutTrack;
      // Weak subscription so the content does not keep this accessor alive; any property change on
      // the content re-raises IsReadOnly so the grid re-queries it.
      WeakEventManager<DesignTimeContent, DesignTimePropertyEventArgs>.AddHandler(targetProperty.OwnerObject.Owner, 
        nameof(DesignTimeContent.PropertyChanged), new EventHandler<DesignTimePropertyEventArgs>(this.ReassessReadOnly));
    }

    private void ReassessReadOnly(object sender, DesignTimePropertyEventArgs e)
    {
      this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsReadOnly)));
    }

    /// <inheritdoc />
    public override bool IsReadOnly
    {
      get
      {
        // Read-only only when the track exists, is not muted and its editor is locked; a muted
        // track can always be unmuted.
        return this.targetTrack != null && !this.targetTrack.IsMuted
          ? this.targetTrack.Editor.HasSoloTracks()
          : false;
      }
    }
  }
}
