using System;
using System.Diagnostics;
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Content.Model.Scenes;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;

namespace Sympholight.Commands.Timeline
{
	/// <summary>
	/// A command that resize a fading.
	/// </summary>
	public class ResizeFadingCommand : AbstractCommand
	{
		#region Fields

		readonly TimeLineEditor editor;

		/// <summary>
		/// Gets the design content.
		/// </summary>
		readonly DesignTimeContent designContent;

		/// <summary>
		/// Gets a value that represents the fading id.
		/// </summary>
		readonly Guid fadingID;

		/// <summary>
		/// Gets a value that represents the fading parent id.
		/// </summary>
		readonly Guid parentID;

		/// <summary>
		/// Gets a value that represents the length before the particular command has been executed.
		/// </summary>
		readonly Int64 oldLength;

		/// <summary>
		/// Gets the new fading length.
		/// </summary>
		Int64 newLength;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="ResizeFadingCommand"/>
		/// </summary>
		/// <param name="fadeConfig">The fading configuration.</param>
		/// <param name="size">The new size.</param>
		/// <param name="parentID">The id of the owner layout element.</param>
		/// <param name="focus" >FocusDelegate</param>
		public ResizeFadingCommand(DesignTimeContentObject fadeConfig, Int64 size, Guid parentID, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			this.editor = editor;
			this.designContent = fadeConfig.Owner;
			this.fadingID = fadeConfig.ID;
			this.parentID = parentID;
			// The old length is read once here, while the new length can change through merging;
			// undo therefore always restores the length from before the first resize.
			this.oldLength = fadeConfig.GetPropertyValue(FadeConfiguration.PropertyLength);
			this.newLength = size;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Merges any following resize of the same fading, with no merge handle, so consecutive
		/// resizes of one fading collapse into one undo step.
		/// </summary>
		public override bool TryToMerge(ICommand followingCommand)
		{
			var command = followingCommand as ResizeFadingCommand;

			if (command != null)
			{
				if (this.fadingID == command.fadingID)
				{
					this.newLength = command.newLength;

					return true;
				}
			}
			return false;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Execute the resize command.
		/// </summary>
		protected override void ExecuteCore()
		{
			this.ResizeFading(this.newLength);
		}

		/// <summary>
		/// Unexecute the resize command.
		/// </summary>
		protected override void UnExecuteCore()
		{
			this.ResizeFading(this.oldLength);
		}

		/// <summary>
		/// Resize the fading.
		/// </summary>
		/// <param name="size">The new size.</param>
		void ResizeFading(Int64 size)
		{
			Trace.WriteLine("resetting fading size to: " + size);

			DesignTimeContentObject fadeConfig = this.designContent.Find(this.fadingID);

			// Nothing happens if the fading no longer exists in the content.
			if (fadeConfig != null)
			{
				// The time cursor is hidden while the length and its view model change, and shown
				// again afterwards.
				this.editor.DisableModifiedFlagMonitoring();

				fadeConfig.SetPropertyValue(FadeConfiguration.PropertyLength, size);

				// Refresh the timeline element
				var element = this.editor.FindTreeItemFromTimeline(this.parentID) as TimelineLayoutItem;

				if (element != null && element.ItemViewModel != null)
				{
					TimeLineEditor.FadeRegion faderVM = element.ItemViewModel.FadeInVM;

					// The fading may be either the fade in or the fade out of the parent element;
					// the view model whose config ID matches is refreshed, the other is left
					// alone.
					if (faderVM != null && faderVM.FadeConfig.ID == fadingID)
					{
						faderVM.UpdateView();
					}
					else
					{
						faderVM = element.ItemViewModel.FadeOutVM;

						if (faderVM != null && faderVM.FadeConfig.ID == fadingID)
						{
							faderVM.UpdateView();
						}
					}
				}

				this.editor.EnableModifiedFlagMonitoring();
			}
		}

		#endregion
	}
}
