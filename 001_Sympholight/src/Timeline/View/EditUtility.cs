/*
 * Turns mouse drags on timeline effect items into changes of Start, Length, Offset and DockOffset.
 * It handles moving one item, moving the whole TimelineSelection, resizing either end, and
 * dragging the border between two items. Each public method turns the pointer position into a
 * signed offset and snaps it with SnapOffset against the caller's snap positions. It then clamps
 * that offset by minimal and maximal size, neighbouring items and GetMaximumEnd. DockOffset is
 * state kept on the item: when a drag runs into a neighbour, the excess goes there instead of
 * moving the item, and later movement the other way uses it up first.
 */
namespace Sympholight.Timeline.View
{
	using Sympholight.Timeline.View;
	using Sympholight.Timeline.ViewModel;
	using log4net;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal static class EditUtility
	{
		/// <summary>
		/// Size in pixels of the sticky zone past a neighbour, scaled by TimeUnitsPerPixel in
		/// DockToNextItem and DockToPreviousItem; ResizeEnd and ResizeStart set it to 500.
		/// </summary>
		public static long DockDistance = 200L;
		/// <summary>
		/// Subtracted from the dragged edge to get the reference point that resize pointer
		/// positions are measured against.
		/// </summary>
		public static long HandleOffset = 1000L;
		private static readonly ILog log = LogManager.GetLogger("EditUtility");
		/// <summary>
		/// A null snapPositions is treated as an empty list; a non-moveable item gets a zero offset
		/// from SnapItemOffset and does not move.
		/// </summary>
		public static void MoveItem(TimelineEffectItem item, long position, IList<long> snapPositions)
		{
			if (item == null)
			{
				log.Error("EffectItem is null.");
				return;
			}
			if (snapPositions == null)
			{
				snapPositions = new List<long>();
			}
			// Requested shift from the current Start: the pointer, minus the grab point inside the
			// item, minus what DockOffset already holds.
			long num = position - item.MouseOffsetX - item.DockOffset - item.Start;
			long num2 = EditUtility.SnapItemOffset(item, num, snapPositions);
			if (num2 > 0L)
			{
				// A negative DockOffset is slack from docking to the previous item, and rightward
				// movement uses it up first. With DockOffset -50, a shift of 30 leaves -20 and the
				// item stays put; a shift of 80 clears it and moves the item by 30.
				if (item.DockOffset < 0L)
				{
					long num3 = item.DockOffset + num2;
					if (num3 <= 0L)
					{
						item.DockOffset = num3;
						return;
					}
					num2 += item.DockOffset;
					item.DockOffset = 0L;
				}
				num2 = EditUtility.DockToNextItem(item, num2);
				EditUtility.MoveItemBy(item, num2);
				return;
			}
			if (num2 < 0L)
			{
				num2 = -num2;
				// Mirror of the rightward case: positive DockOffset left by docking to the next
				// item is used up before the item moves left.
				if (item.DockOffset > 0L)
				{
					long num4 = item.DockOffset - num2;
					if (num4 >= 0L)
					{
						item.DockOffset = num4;
						return;
					}
					num2 -= item.DockOffset;
					item.DockOffset = 0L;
				}
				num2 = EditUtility.DockToPreviousItem(item, num2);
				EditUtility.MoveItemBy(item, -num2);
			}
		}

		/// <summary>
		/// Rightward moves are limited by GetMaximumEnd; leftward moves pass 0 as the limit.
		/// </summary>
		public static void MoveItemBy(TimelineEffectItem item, long offset)
		{
			if (!item.Moveable)
			{
				return;
			}
			long longQuantity = 0L;
			if (offset >= 0L)
			{
				longQuantity = EditUtility.GetMaximumEnd(item);
			}
			item.MoveItemBy(offset, longQuantity);
		}

		/// <summary>
		/// The offset is snapped first and then limited, so a snap can never push the selection
		/// into an unselected neighbour or past the layer end.
		/// </summary>
		public static void MoveSelection(long offset, IList<long> snapPositions)
		{
			long num = EditUtility.SnapSelectionOffset(snapPositions, offset);
			EditUtility.ShiftSelection(EditUtility.LimitSelectionOffset(num));
		}

		/// <summary>
		/// Resizes by moving End while Start stays fixed. Shrinking stops at MinimalSize, and
		/// growing docks to and then pushes the next item.
		/// </summary>
		public static void ResizeEnd(TimelineEffectItem item, long position, IList<long> snapPositions)
		{
			if (item == null || snapPositions == null)
			{
				EditUtility.log.Error("EffectItem or Moveable line positions is null.");
				return;
			}
			long mediaLength = item.Length;
			long num = item.End;
			long num2 = num - EditUtility.HandleOffset;
			// Zero means the pointer sits at End - HandleOffset + DockOffset, which leaves the
			// length unchanged.
			long num3 = position - num2 - item.DockOffset;
			long minimalSize = item.MinimalSize;
			// The fade-out boundary is snapped before End, so a snap found at End overrides it.
			if (item.FadeOutLength > 0L)
			{
				num3 = EditUtility.SnapOffset(num - item.FadeOutLength, num3, snapPositions);
			}
			num3 = EditUtility.SnapOffset(num, num3, snapPositions);
			if (num3 < 0L)
			{
				num3 = -num3;
				if (item.DockOffset > 0L)
				{
					long num4 = item.DockOffset - num3;
					if (num4 >= 0L)
					{
						item.DockOffset = num4;
						return;
					}
					num3 -= item.DockOffset;
					item.DockOffset = 0L;
				}
				EditUtility.DockDistance = 500L;
				// Clamp, e.g. Length 300, shrink 250, MinimalSize 100 gives Length 100 rather than
				// 50.
				if (mediaLength - num3 < minimalSize)
				{
					item.Length = minimalSize;
					return;
				}
				item.Length = mediaLength - num3;
				return;
			}
			else
			{
				if (mediaLength + num3 > item.MaximalSize)
				{
					num3 = item.MaximalSize - mediaLength;
				}
				num3 = EditUtility.DockToNextItem(item, num3);
				long longQuantity = EditUtility.GetMaximumEnd(item);
				// Growth beyond the gap pushes the next item, and only the distance it actually
				// moved counts. With gap 100 and growth 300, the next item is asked to move 200;
				// if it moves 150, the growth becomes 250.
				if (num3 > 0L && item.NextItem != null)
				{
					long num5 = item.NextItem.Start - item.End;
					long num6 = num3 - num5;
					if (num6 > 0L)
					{
						num6 = item.NextItem.MoveItemBy(num6, longQuantity);
						num3 = num5 + num6;
					}
				}
				// The end never goes past the layer or timeline limit.
				if (item.End + num3 > longQuantity)
				{
					num3 = longQuantity - item.End;
				}
				item.Length = mediaLength + num3;
				return;
			}
		}

		/// <summary>
		/// Resizes by moving Start while End stays fixed; with moveOffset, Offset follows Start so
		/// the same source content stays under End.
		/// </summary>
		public static void ResizeStart(TimelineEffectItem item, long position, IList<long> snapPositions, bool moveOffset)
		{
			long start = item.Start;
			long length = item.Length;
			long end = item.End;
			long offset = item.Offset;
			long sourceLength = item.SourceLength;
			long num = start - EditUtility.HandleOffset;
			long num2 = position - num - item.DockOffset;
			if (item.FadeInLength > 0L)
			{
				num2 = EditUtility.SnapOffset(start + item.FadeInLength, num2, snapPositions);
			}
			num2 = EditUtility.SnapOffset(start, num2, snapPositions);
			if (num2 > 0L)
			{
				// The source is already fully consumed from the front, so no further trim is
				// possible.
				if (moveOffset && sourceLength != 0L && offset >= sourceLength)
				{
					return;
				}
				if (item.DockOffset < 0L)
				{
					long num3 = item.DockOffset + num2;
					if (num3 <= 0L)
					{
						item.DockOffset = num3;
						return;
					}
					num2 += item.DockOffset;
					item.DockOffset = 0L;
				}
				long minimalSize = item.MinimalSize;
				EditUtility.DockDistance = 500L;
				// Clamp keeps End fixed: Start becomes End - MinimalSize.
				if (length - num2 < minimalSize)
				{
					item.Start = end - minimalSize;
					item.Length = minimalSize;
					return;
				}
				item.Start = start + num2;
				item.Length = length - num2;
				if (moveOffset)
				{
					item.Offset = offset + num2;
					if (sourceLength != 0L)
					{
						// With a known SourceLength the offset is capped to it; SourceLength 0
						// means no cap.
						item.Offset = Math.Min(sourceLength, item.Offset);
						return;
					}
				}
			}
			else
			{
				// Extending left needs source content before Offset; at 0 there is none.
				if (moveOffset && offset <= 0L)
				{
					return;
				}
				num2 = -num2;
				if (length + num2 > item.MaximalSize)
				{
					num2 = item.MaximalSize - length;
				}
				// Free room on the left: the gap to the previous item, or the distance to time 0
				// when there is no previous item.
				long num4 = item.Start;
				if (item.PrevItem != null)
				{
					num4 = item.Start - item.PrevItem.End;
				}
				num2 = EditUtility.DockToPreviousItem(item, num2);
				if (item.PrevItem != null)
				{
					long num5 = num2 - num4;
					if (num5 > 0L)
					{
						// The previous item is pushed left by the excess with limit 0, and only
						// what it actually moved is added to the gap.
						num5 = item.PrevItem.MoveItemBy(-num5, 0L);
						num2 = num4 + num5;
					}
				}
				else if (num4 < num2)
				{
					num2 = num4;
				}
				item.Start = start - num2;
				item.Length = length + num2;
				if (moveOffset)
				{
					// Offset is floored at 0, e.g. Offset 40 and growth 100 gives 0.
					item.Offset = Math.Max(0L, offset - num2);
					return;
				}
			}
		}

		/// <summary>
		/// Moves the shared border at second.Start, so one item grows by exactly what the other
		/// loses and the total span stays the same; DockOffset is not used here.
		/// </summary>
		public static void ResizeBorder(TimelineEffectItem first, TimelineEffectItem second, long position, List<long> snapPositions)
		{
			long start = second.Start;
			long length = second.Length;
			long length2 = first.Length;
			long num = start - EditUtility.HandleOffset;
			long num2 = position - num;
			if (first.FadeOutLength > 0L)
			{
				num2 = EditUtility.SnapOffset(start - first.FadeOutLength, num2, snapPositions);
			}
			if (second.FadeInLength > 0L)
			{
				num2 = EditUtility.SnapOffset(start + second.FadeInLength, num2, snapPositions);
			}
			num2 = EditUtility.SnapOffset(start, num2, snapPositions);
			if (num2 > 0L)
			{
				// Moving right shrinks second, and the move is cut so second keeps its
				// MinimalSize.
				if (length - num2 < second.MinimalSize)
				{
					num2 = length - second.MinimalSize;
				}
				second.Start = start + num2;
				second.Length = length - num2;
				first.Length = length2 + num2;
				return;
			}
			// Moving left, num2 is negative; it is raised so that first keeps its MinimalSize.
			if (length2 + num2 < first.MinimalSize)
			{
				num2 = first.MinimalSize - length2;
			}
			first.Length = length2 + num2;
			second.Start = start + num2;
			second.Length = length - num2;
		}

		/// <summary>
		/// Moving right is handed to ResizeEnd on first, which docks to or pushes second. Moving
		/// left shrinks first and shifts second and the items after it left by the same amount, so
		/// the gaps stay as they are.
		/// </summary>
		public static void ResizeBorderAndShift(TimelineEffectItem first, TimelineEffectItem second, long position, IList<long> snapPositions)
		{
			long start = second.Start;
			long num = start - EditUtility.HandleOffset;
			long num2 = position - num;
			if (first.FadeOutLength > 0L)
			{
				num2 = EditUtility.SnapOffset(start - first.FadeOutLength, num2, snapPositions);
			}
			if (second.FadeInLength > 0L)
			{
				num2 = EditUtility.SnapOffset(start + second.FadeInLength, num2, snapPositions);
			}
			num2 = EditUtility.SnapOffset(start, num2, snapPositions);
			if (num2 > 0L)
			{
				EditUtility.ResizeEnd(first, position, snapPositions);
				return;
			}
			num2 = -num2;
			// E.g. Length 500, MinimalSize 100 and a shrink of 450 is cut to 400; if first is
			// already at minimum, nothing changes.
			if (first.Length - num2 <= first.MinimalSize)
			{
				num2 = first.Length - first.MinimalSize;
				if (num2 == 0L)
				{
					return;
				}
			}
			first.Length -= num2;
			// The shift stops at the first non-moveable item or at the end of the chain.
			while (second != null && second.Moveable)
			{
				second.Start -= num2;
				second = (second.NextItem as TimelineEffectItem);
			}
		}

		private static void ShiftSelection(long offset)
		{
			foreach (IItemContent current in TimelineSelection.Instance.Items)
			{
				current.Start += offset;
			}
		}

		/// <summary>
		/// Tries every stop position of every selected item and keeps the snapped offset closest to
		/// the request. Offset 100, stop 1000 and snap point 1090 give 90, at distance 10.
		/// </summary>
		private static long SnapSelectionOffset(IList<long> snapPositions, long offset)
		{
			List<IItemContent> items = TimelineSelection.Instance.Items;
			long num = long.MaxValue;
			long result = offset;
			foreach (IItemContent current in items)
			{
				foreach (long current2 in current.EffectItem.GetStopPositionsForVerticalLine(0))
				{
					long num2 = SnapUtility.GetSnapPosition(current2 + offset, snapPositions);
					if (num2 >= 0L)
					{
						long num3 = num2 - current2;
						long num4 = Math.Abs(offset - num3);
						if (num4 < num)
						{
							num = num4;
							result = num3;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Positive offsets are capped to the smallest room before GetMaximumEnd or before an
		/// unselected next item. Negative offsets are raised to the largest limit from time 0 or an
		/// unselected previous item: Start 300, previous end 250 and offset -200 give -50.
		/// </summary>
		private static long LimitSelectionOffset(long offset)
		{
			List<IItemContent> items = TimelineSelection.Instance.Items;
			long num2;
			if (offset > 0L)
			{
				num2 = offset;
				using (IEnumerator<IItemContent> enumerator = items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IItemContent current = enumerator.Current;
						long num = EditUtility.GetMaximumEnd(current.EffectItem) - current.End;
						TimelineEffectItem timelineEffectItem = current.EffectItem.NextItem as TimelineEffectItem;
						if (timelineEffectItem != null && !items.Contains(timelineEffectItem.Context))
						{
							num = timelineEffectItem.Start - current.End;
						}
						if (num < num2)
						{
							num2 = num;
						}
					}
					return num2;
				}
			}
			num2 = offset;
			foreach (IItemContent current2 in items)
			{
				long num = -current2.Start;
				TimelineEffectItem timelineEffectItem2 = current2.EffectItem.PrevItem as TimelineEffectItem;
				if (timelineEffectItem2 != null && !items.Contains(timelineEffectItem2.Context))
				{
					num = timelineEffectItem2.End - current2.Start;
				}
				if (num > num2)
				{
					num2 = num;
				}
			}
			return num2;
		}

		/// <summary>
		/// Snaps run fade-out, fade-in, End, then Start; each snap found overrides the earlier
		/// ones, so Start snapping comes last and wins.
		/// </summary>
		private static long SnapItemOffset(TimelineEffectItem item, long offset, IList<long> snapPositions)
		{
			if (!item.Moveable)
			{
				return 0L;
			}
			if (item.FadeOutLength > 0L)
			{
				offset = EditUtility.SnapOffset(item.End - item.FadeOutLength, offset, snapPositions);
			}
			if (item.FadeInLength > 0L)
			{
				offset = EditUtility.SnapOffset(item.Start + item.FadeInLength, offset, snapPositions);
			}
			offset = EditUtility.SnapOffset(item.End, offset, snapPositions);
			offset = EditUtility.SnapOffset(item.Start, offset, snapPositions);
			return offset;
		}

		/// <summary>
		/// A negative result from GetSnapPosition means no snap, and the offset is kept. Number
		/// 1000, offset 95 and snap point 1100 give 100.
		/// </summary>
		private static long SnapOffset(long number, long snapMovementOffset, IList<long> snapPoints)
		{
			long num = SnapUtility.GetSnapPosition(number + snapMovementOffset, snapPoints);
			if (num >= 0L)
			{
				snapMovementOffset = num - number;
			}
			return snapMovementOffset;
		}

		/// <summary>
		/// Items inside an ItemLayer are bounded by that layer's length; otherwise by
		/// TimeLine.MaxShowLength.
		/// </summary>
		private static long GetMaximumEnd(TimelineEffectItem item)
		{
			long sourceLength = TimeLine.MaxShowLength;
			TimelineLayer parentLayer = item.ParentLayer;
			if (parentLayer is ItemLayer)
			{
				sourceLength = parentLayer.Length;
			}
			return sourceLength;
		}

		/// <summary>
		/// Past the gap, up to DockDistance pixels (in time units, minus existing DockOffset) is
		/// stored in DockOffset instead. Gap 100, offset 300, allowance 200: 200 is absorbed and
		/// the item moves 100, touching the next item.
		/// </summary>
		private static long DockToNextItem(TimelineEffectItem item, long offset)
		{
			if (item.NextItem != null)
			{
				long num = item.NextItem.Start - item.End;
				if (num < offset)
				{
					long num2 = (long)Math.Round(EditUtility.DockDistance * item.TimeUnitsPerPixel) - item.DockOffset;
					if (num2 > 0L)
					{
						long num3 = offset - num;
						if (num3 <= num2)
						{
							item.DockOffset += num3;
							offset = num;
						}
						else
						{
							item.DockOffset += num2;
							offset -= num2;
						}
					}
				}
			}
			return offset;
		}

		/// <summary>
		/// Mirror of DockToNextItem toward the previous item; DockOffset grows negative, and
		/// existing negative DockOffset shrinks the allowance.
		/// </summary>
		private static long DockToPreviousItem(TimelineEffectItem item, long offset)
		{
			if (item.PrevItem != null)
			{
				long num = item.Start - item.PrevItem.End;
				if (num < offset)
				{
					long num2 = (long)Math.Round(EditUtility.DockDistance * item.TimeUnitsPerPixel) + item.DockOffset;
					if (num2 > 0L)
					{
						long num3 = offset - num;
						if (num3 <= num2)
						{
							item.DockOffset -= num3;
							offset = num;
						}
						else
						{
							item.DockOffset -= num2;
							offset -= num2;
						}
					}
				}
			}
			return offset;
		}
	}
}
