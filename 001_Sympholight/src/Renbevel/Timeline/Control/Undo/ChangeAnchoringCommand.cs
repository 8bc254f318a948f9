/*
 * Undoable command that sets or clears the left anchor, the right anchor or both on one timeline
 * item. Each change updates both the layout item's anchor flags and its effect item. Execute
 * applies the requested operation, and undo applies its opposite through the same ToggleAnchors
 * routine. The item is looked up by its GUID on every call, so the command acts on whatever layout
 * object carries that ID and does nothing if none does.
 */
using System;
using Renbevel.Timeline.Control.Model;
using Renbevel.Timeline.Control.TimelineVM;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	public class ChangeAnchoringCommand : AbstractCommand
	{
		#region Enums

		public enum Side
		{
			Left,
			Right,
			Both
		}
		#endregion Enums

		#region Fields

		private readonly TimeLineEditor _editor;
		private readonly Guid _ItemGuid;
		private readonly Side _side;
		private readonly Boolean _isAddOperation;

		#endregion Fields

		#region Constructors

		public ChangeAnchoringCommand(ItemVM itemContext, Side side, Boolean isAddOperation, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = itemContext.ItemModel.Editor;
			_ItemGuid = itemContext.ItemModel.ID;
			_side = side;
			_isAddOperation = isAddOperation;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			var item = _editor.GetLayoutObject(_ItemGuid) as TimelineLayoutItem;
			var add = _isAddOperation;

			if (null != item)
			{
				ToggleAnchors(item, add);
			}
		}

		protected override void UnExecuteCore()
		{
			var item = _editor.GetLayoutObject(_ItemGuid) as TimelineLayoutItem;
			var add = _isAddOperation;

			if (null != item)
			{
				// Undo inverts the flag, so an add becomes a removal and a removal becomes an add.
				ToggleAnchors(item, !add);
			}
		}

		#endregion AbstractCommand members

		#region Methods

		private void ToggleAnchors(TimelineLayoutItem obj, bool add)
		{
			switch (_side)
			{
				case Side.Both:
					obj.IsAnchoredLeft = add;
					obj.IsAnchoredRight = add;


					if (add)
					{
						obj.TimelineItem.EffectItem.AnchorLeft();
						// Right anchoring is made relative to the effect item of the layout object
						// two parent levels up, which is cast to TimelineLayoutItem.
						TimelineEffectItem parentEffectItem = ((TimelineLayoutItem)obj.Parent.Parent).TimelineItem.EffectItem;
						obj.TimelineItem.EffectItem.AnchorRight(parentEffectItem);
					}
					else
					{
						obj.TimelineItem.EffectItem.LoseAnchors();
					}

					break;
				case Side.Left:
					obj.IsAnchoredLeft = add;

					if (add)
					{
						obj.TimelineItem.EffectItem.AnchorLeft();
					}
					else
					{
						// Removing a single side calls LoseAnchors, the same call the Both case
						// uses.
						obj.TimelineItem.EffectItem.LoseAnchors();
					}

					break;
				case Side.Right:
					obj.IsAnchoredRight = add;

					if (add)
					{
						TimelineEffectItem parentEffectItem = ((TimelineLayoutItem)obj.Parent.Parent).TimelineItem.EffectItem;

						obj.TimelineItem.EffectItem.AnchorRight(parentEffectItem);
					}
					else
					{
						obj.TimelineItem.EffectItem.LoseAnchors();
					}

					break;
			}
		}

		#endregion Methods
	}
}
