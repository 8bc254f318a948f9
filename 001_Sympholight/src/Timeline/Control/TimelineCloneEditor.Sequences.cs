using System;
using System.Collections.Generic;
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
		/// Clears the editor's selection of the show's content.
		/// </summary>
		internal void TopLevelClearFocus()
		{
			this.Editor.UpdateCurrentSelectedItems(null);
		}

		/// <summary>
		/// Selects an object of the show's content (a scene, a sequence) in the editor's selection.
		/// </summary>
		internal void RefreshOpReferencesAndFocusSec(DesignTimeContentObject obj)
		{
			this.Editor.UpdateCurrentSelectedItems(new List<object> { obj });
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
