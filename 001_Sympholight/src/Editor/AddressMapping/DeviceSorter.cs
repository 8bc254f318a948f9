/*
 * Orders the devices that have a sole interface of one bus interface type by their position in a
 * layout and returns their IDs in that order. SortDevices gathers each qualifying device's PosX
 * and PosY. Sort then picks a rows-first or columns-first ordering from the constructor flags, and
 * a serpentine pass may flip alternate rows or columns. Throughout, coordinates within 0.01 of
 * each other count as the same row or column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Sympholight.Editor.AddressMapping
{
    internal sealed class DeviceSorter
    {
        /// <summary>
        /// The flags are stored as given and combined later: topToBottom and leftToRight choose
        /// both the comparer and whether the sorted array is reversed.
        /// </summary>
        public DeviceSorter(bool rowsFirst, bool serpentine, bool topToBottom, bool leftToRight, IBusInterfaceType interfaceType)
        {
            this.rowsFirst = rowsFirst;
            this.serpentine = serpentine;
            this.topToBottom = topToBottom;
            this.leftToRight = leftToRight;
            this.interfaceType = interfaceType;
        }

        /// <summary>
        /// Devices with no sole interface of the configured type, or with no entry in
        /// layout.DeviceToIndex, are left out, so the result can be shorter than devices; an empty
        /// list yields an empty result.
        /// </summary>
        public List<Guid> SortDevices(Layout layout, IList<ISystemDevice> devices)
        {
            List<DevicePosition> positions = new List<DevicePosition>(devices.Count);
            for (int i = 0; i < devices.Count; i++)
            {
                ISystemDevice systemDevice = devices[i];
                IBusInterface soleInterface = systemDevice.FindSoleInterface(this.interfaceType);
                if (soleInterface != null)
                {
                    Guid id = systemDevice.ID;
                    int index;
                    if (layout.DeviceToIndex.TryGetValue(id, out index))
                    {
                        LayoutElement element = layout.Elements[index];
                        positions.Add(new DevicePosition(id, element));
                    }
                }
            }
            DevicePosition[] positionArray = positions.ToArray();
            // Sort may swap in a new array during the serpentine pass, hence ref.
            this.Sort(ref positionArray);
            List<Guid> list = new List<Guid>(positionArray.Length);
            foreach (DevicePosition position in positionArray)
            {
                list.Add(position.ID);
            }
            return list;
        }

        private void Sort(ref DevicePosition[] positions)
        {
            // Zero or one position needs no ordering, and returning here also keeps the serpentine
            // passes from reading positions[0] of an empty array.
            if (positions.Length <= 1)
            {
                return;
            }
            if (this.rowsFirst)
            {
                this.SortRowsFirst(ref positions);
                if (this.serpentine)
                {
                    this.ApplySerpentineRows(ref positions);
                    return;
                }
            }
            else
            {
                this.SortColumnsFirst(ref positions);
                if (this.serpentine)
                {
                    this.ApplySerpentineColumns(ref positions);
                }
            }
        }

        private void SortRowsFirst(ref DevicePosition[] positions)
        {
            // The later reversal flips both axes, so the X direction is chosen to come out right
            // afterwards: with topToBottom and leftToRight both false, the ascending-X comparer
            // gives descending PosY with ascending PosX, and reversing yields ascending PosY with
            // descending PosX.
            if (this.topToBottom == this.leftToRight)
            {
                this.SortByRowsAscendingX(positions);
            }
            else
            {
                this.SortByRowsDescendingX(positions);
            }
            if (!this.topToBottom)
            {
                Array.Reverse(positions);
            }
        }

        private void SortByRowsAscendingX(DevicePosition[] positions)
        {
            // Rows are ordered by descending PosY, and within a row by ascending PosX; Array.Sort
            // is not stable, so positions within 0.01 on both axes may end up in either order.
            Array.Sort<DevicePosition>(positions, (DevicePosition first, DevicePosition second) => 
            {
                if (Math.Abs(first.Y - second.Y) > 0.01)
                {
                    if (first.Y < second.Y)
                    {
                        return 1;
                    }
                    if (first.Y > second.Y)
                    {
                        return -1;
                    }
                }
                if (Math.Abs(first.X - second.X) > 0.01)
                {
                    if (first.X < second.X)
                    {
                        return -1;
                    }
                    if (first.X > second.X)
                    {
                        return 1;
                    }
                }
                return 0;
            });
        }

        private void SortByRowsDescendingX(DevicePosition[] positions)
        {
            // Differs from the ascending comparer only in ordering positions within one row by
            // descending PosX.
            Array.Sort<DevicePosition>(positions, (DevicePosition first, DevicePosition second) => 
            {
                if (Math.Abs(first.Y - second.Y) > 0.01)
                {
                    if (first.Y < second.Y)
                    {
                        return 1;
                    }
                    if (first.Y > second.Y)
                    {
                        return -1;
                    }
                }
                if (Math.Abs(first.X - second.X) > 0.01)
                {
                    if (first.X < second.X)
                    {
                        return 1;
                    }
                    if (first.X > second.X)
                    {
                        return -1;
                    }
                }
                return 0;
            });
        }

        private void SortColumnsFirst(ref DevicePosition[] positions)
        {
            // leftToRight decides the reversal here: with topToBottom true and leftToRight false,
            // sorting gives ascending PosX then ascending PosY, and the reversal turns it into
            // descending PosX with descending PosY.
            if (this.topToBottom == this.leftToRight)
            {
                this.SortByColumnsDescendingY(positions);
            }
            else
            {
                this.SortByColumnsAscendingY(positions);
            }
            if (!this.leftToRight)
            {
                Array.Reverse(positions);
            }
        }

        private void SortByColumnsDescendingY(DevicePosition[] positions)
        {
            // Columns are ordered by ascending PosX, and positions within one column by descending
            // PosY.
            Array.Sort<DevicePosition>(positions, (DevicePosition first, DevicePosition second) => 
            {
                if (Math.Abs(first.X - second.X) > 0.01)
                {
                    if (first.X < second.X)
                    {
                        return -1;
                    }
                    if (first.X > second.X)
                    {
                        return 1;
                    }
                }
                if (Math.Abs(first.Y - second.Y) > 0.01)
                {
                    if (first.Y < second.Y)
                    {
                        return 1;
                    }
                    if (first.Y > second.Y)
                    {
                        return -1;
                    }
                }
                return 0;
            });
        }

        private void SortByColumnsAscendingY(DevicePosition[] positions)
        {
            // Positions within one column are ordered by ascending PosY instead.
            Array.Sort<DevicePosition>(positions, (DevicePosition first, DevicePosition second) => 
            {
                if (Math.Abs(first.X - second.X) > 0.01)
                {
                    if (first.X < second.X)
                    {
                        return -1;
                    }
                    if (first.X > second.X)
                    {
                        return 1;
                    }
                }
                if (Math.Abs(first.Y - second.Y) > 0.01)
                {
                    if (first.Y < second.Y)
                    {
                        return -1;
                    }
                    if (first.Y > second.Y)
                    {
                        return 1;
                    }
                }
                return 0;
            });
        }

        /// <summary>
        /// Reverses the first row, keeps the second, reverses the third and so on; sorted rows A1
        /// A2 A3, B1 B2, C1 become A3 A2 A1, B1 B2, C1.
        /// </summary>
        private void ApplySerpentineRows(ref DevicePosition[] positions)
        {
            bool flag = true;
            // num is the PosY of the current row's first position, so each position is compared
            // with that value rather than with its neighbour; num2 is the row's start index and
            // num3 its length, counted only for rows that will be reversed.
            double num = positions[0].Y;
            int num2 = 0;
            int num3 = 1;
            int num4 = positions.Length;
            // Reversals go into this copy while reads come from positions, which works because
            // each reversal touches only a row already passed.
            List<DevicePosition> list = new List<DevicePosition>(positions);
            for (int i = 1; i < num4; i++)
            {
                DevicePosition item = positions[i];
                if (Math.Abs(item.Y - num) > 0.01)
                {
                    if (flag)
                    {
                        list.Reverse(num2, num3);
                    }
                    flag = !flag;
                    num = item.Y;
                    num2 = i;
                    num3 = 1;
                }
                else if (flag)
                {
                    num3++;
                }
            }
            // The last row has no following row to trigger its reversal, so it is handled after
            // the loop.
            if (flag)
            {
                list.Reverse(num2, num3);
            }
            // Replaces the caller's array with the reordered one.
            positions = list.ToArray();
        }

        /// <summary>
        /// Same pass over columns, grouped by PosX.
        /// </summary>
        private void ApplySerpentineColumns(ref DevicePosition[] positions)
        {
            bool flag = true;
            double num = positions[0].X;
            int num2 = 0;
            int num3 = 1;
            int num4 = positions.Length;
            List<DevicePosition> list = new List<DevicePosition>(positions);
            for (int i = 1; i < num4; i++)
            {
                DevicePosition item = positions[i];
                if (Math.Abs(item.X - num) > 0.01)
                {
                    if (flag)
                    {
                        list.Reverse(num2, num3);
                    }
                    flag = !flag;
                    num = item.X;
                    num2 = i;
                    num3 = 1;
                }
                else if (flag)
                {
                    num3++;
                }
            }
            if (flag)
            {
                list.Reverse(num2, num3);
            }
            positions = list.ToArray();
        }

        /// <summary>
        /// Snapshot of a device's ID and its layout coordinates, taken from the LayoutElement at
        /// construction.
        /// </summary>
        private struct DevicePosition
        {
            public readonly Guid ID;
            public readonly double X;
            public readonly double Y;

            public DevicePosition(Guid id, LayoutElement element)
            {
                ID = id;
                X = element.PosX;
                Y = element.PosY;
            }
        }

        private readonly bool rowsFirst;
        private readonly bool serpentine;
        private readonly bool topToBottom;
        private readonly bool leftToRight;
        private readonly IBusInterfaceType interfaceType;
        private static double sharedX;
        private static double sharedY;
    }
}
