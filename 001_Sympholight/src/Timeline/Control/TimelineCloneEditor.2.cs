using System;
using Torverex.Content.Model;

namespace Sympholight.Timeline.Control
{
	public partial class TimelineCloneEditor
	{
		/// <summary>
		/// Raised when another sequence is opened for editing (the sequence the info area shows).
		/// </summary>
		internal event EventHandler EditedSequenceChanged
		{
			add => this._infoControlHolder.ContentChanged += value;
			remove => this._infoControlHolder.ContentChanged -= value;
		}

		/// <summary>
		/// Deletes a sequence, with its timeline layout, from the show's content; not undoable. The
		/// edited sequence is closed first and its unsaved edits go with it.
		/// </summary>
		internal void DeleteSequence(DesignTimeContentObject sequence)
		{
			if (sequence == this.OriginalSequence)
			{
				this.Model.IsDirty = false;
				this.SetEditedSequence(null);
			}
			this._guidsForUndo.Remove(sequence.ID);
			this.Editor.Model.LayoutDict.Remove(sequence.ID);
			this.OriginalContent.Remove(sequence);
			this.OriginalContent.Cleanup();
		}
	}
}
