using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Base.Data.Arrangement;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A layout of the show: the elements placed on it (fixtures, images, labels) and the groups
    /// of its fixtures. Groups refer to elements by their index in Elements.
    /// </summary>
    public sealed class Layout
    {
        private readonly LayoutModel model;
        private readonly Guid id;
        private readonly ObservableCollection<LayoutElement> elements = new ObservableCollection<LayoutElement>();
        private readonly ObservableCollection<LayoutGroup> groups = new ObservableCollection<LayoutGroup>();
        private readonly Dictionary<Guid, int> deviceToIndex = new Dictionary<Guid, int>();
        private string name;

        public Layout(LayoutModel model, string name, Guid id, int dimensions, double gridCellSizeX, double gridCellSizeY,
            LayoutRootLayers isVisible, LayoutRootLayers isLocked, bool useCustomGridCellSize)
        {
            this.model = model;
            this.name = name;
            this.id = id;
            Dimensions = dimensions;
            GridCellSizeX = gridCellSizeX;
            GridCellSizeY = gridCellSizeY;
            IsVisible = isVisible;
            IsLocked = isLocked;
            UseCustomGridCellSize = useCustomGridCellSize;
            Elements = new ReadOnlyObservableCollection<LayoutElement>(elements);
            Groups = new ReadOnlyObservableCollection<LayoutGroup>(groups);
            groups.CollectionChanged += (sender, e) => LayoutGroupsListChanged?.Invoke(this, e);
            elements.CollectionChanged += (sender, e) => LayoutElementsListChanged?.Invoke(this, e);
        }

        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        public event NotifyCollectionChangedEventHandler LayoutGroupsListChanged;

        public event NotifyCollectionChangedEventHandler LayoutElementsListChanged;

        /// <summary>
        /// Raised before the elements of the layout are added, removed, moved, turned or resized;
        /// <see cref="LayoutChanged"/> follows once the change is done.
        /// </summary>
        public event EventHandler LayoutChanging;

        public event EventHandler LayoutChanged;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsMoved;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsRotated;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsScaled;

        /// <summary>
        /// Raised after <see cref="Resize"/> set the size of elements.
        /// </summary>
        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsResized;

        /// <summary>
        /// Raised when the layout was removed from its model.
        /// </summary>
        public event EventHandler LayoutDeleted;

        public LayoutModel Model => model;

        public Guid ID => id;

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                var oldName = name;
                name = value;
                NameChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldName, value));
            }
        }

        /// <summary>
        /// 2 for a plan, 3 for a room.
        /// </summary>
        public int Dimensions { get; }

        /// <summary>
        /// The <see cref="Dimensions"/> of a flat layout and of a 3D layout.
        /// </summary>
        public const int DIMENSIONS_2D = 2;

        public const int DIMENSIONS_3D = 3;

        public double GridCellSizeX { get; set; }

        public double GridCellSizeY { get; set; }

        public bool UseCustomGridCellSize { get; }

        public LayoutRootLayers IsVisible { get; set; }

        public LayoutRootLayers IsLocked { get; set; }

        public ReadOnlyObservableCollection<LayoutElement> Elements { get; }

        public ReadOnlyObservableCollection<LayoutGroup> Groups { get; }

        /// <summary>
        /// The index in Elements of each fixture (layout item), by device ID.
        /// </summary>
        public IReadOnlyDictionary<Guid, int> DeviceToIndex => deviceToIndex;

        /// <summary>
        /// The device functions of each element, by index in Elements; images and labels have none.
        /// </summary>
        public IReadOnlyList<IReadOnlyList<IDeviceFunction>> FunctionsByItem =>
            elements.Select(element => (IReadOnlyList<IDeviceFunction>)GetFunctions(element, null).ToList()).ToList();

        public LayoutElement GetElementByGuid(Guid elementId)
        {
            return deviceToIndex.TryGetValue(elementId, out var index) ? elements[index] : elements.FirstOrDefault(element => element.Id == elementId);
        }

        /// <summary>
        /// The indices of the elements with the given IDs, in the order of the IDs; IDs of no
        /// element are left out.
        /// </summary>
        public IList<int> FindIndices(IEnumerable<Guid> elementIds)
        {
            var indices = new List<int>();
            foreach (var id in elementIds)
            {
                for (var i = 0; i < elements.Count; i++)
                {
                    if (elements[i].Id == id)
                    {
                        indices.Add(i);
                        break;
                    }
                }
            }

            return indices;
        }

        /// <summary>
        /// The elements with the given IDs, in the order of the IDs; IDs of no element are left out.
        /// </summary>
        public IList<LayoutElement> FindElements(IEnumerable<Guid> elementIds)
        {
            return FindIndices(elementIds).Select(i => elements[i]).ToList();
        }

        public LayoutGroup GetGroupByGuid(Guid groupId)
        {
            return groups.FirstOrDefault(group => group.ID == groupId);
        }

        public LayoutGroup GetGroupByName(string groupName)
        {
            return groups.FirstOrDefault(group => group.Name == groupName);
        }

        public LayoutGroup GetWildcardGroup(IDeviceFunctionClass functionClass)
        {
            return groups.FirstOrDefault(group => group.IsWildcardGroup && Equals(group.FunctionClass, functionClass));
        }

        /// <summary>
        /// Appends <paramref name="newElements"/> (null entries and fixtures of devices already on
        /// the layout are left out) and returns their indices. With
        /// <paramref name="addToWildcardGroups"/> set, each wildcard group also gets the new
        /// elements that have functions of its class.
        /// </summary>
        public int[] AddItems(bool addToWildcardGroups, params LayoutElement[] newElements)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var indices = new List<int>(newElements.Length);
            foreach (var element in newElements)
            {
                if (element == null || (element is LayoutItem && deviceToIndex.ContainsKey(element.Id)))
                    continue;

                if (element is LayoutItem)
                    deviceToIndex[element.Id] = elements.Count;
                indices.Add(elements.Count);
                elements.Add(element);
            }

            var added = indices.ToArray();
            if (addToWildcardGroups)
            {
                foreach (var group in groups.Where(group => group.IsWildcardGroup))
                    group.Add(added.Where(index => GetFunctions(elements[index], group.FunctionClass).Any()).ToArray());
            }

            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
            return added;
        }

        /// <summary>
        /// Removes the elements at <paramref name="indices"/>; the groups follow.
        /// </summary>
        /// <summary>
        /// The indices of the given elements in the layout, in their order; elements not in the
        /// layout are left out.
        /// </summary>
        public int[] LayoutElementsToIndices(params LayoutElement[] elements)
        {
            var indices = new List<int>();
            if (elements == null)
                return indices.ToArray();

            foreach (var element in elements)
            {
                var index = Elements.IndexOf(element);
                if (index >= 0)
                    indices.Add(index);
            }

            return indices.ToArray();
        }

        public void RemoveItems(int[] indices)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var removed = indices.Where(index => index >= 0 && index < elements.Count).Distinct().OrderByDescending(index => index).ToArray();
            foreach (var index in removed)
                elements.RemoveAt(index);

            deviceToIndex.Clear();
            for (var i = 0; i < elements.Count; i++)
            {
                if (elements[i] is LayoutItem)
                    deviceToIndex[elements[i].Id] = i;
            }

            foreach (var group in groups)
                group.OnElementsRemoved(removed);

            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Turns each of the elements at <paramref name="items"/> to its pan (about Z), tilt
        /// (about Y) and roll (about X).
        /// </summary>
        public void RotateAbsolute(int[] items, double[] pan, double[] tilt, double[] roll)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var rotated = new List<LayoutElement>(items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                var element = elements[items[i]];
                element.RotZ = pan[i];
                element.RotY = tilt[i];
                element.RotX = roll[i];
                rotated.Add(element);
            }

            LayoutElementsRotated?.Invoke(this, new LayoutElementsChangedEventArgs(rotated, items));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Sets the size of each of the elements at <paramref name="items"/>.
        /// </summary>
        public void Resize(int[] items, double[] width, double[] height, double[] depth)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var scaled = new List<LayoutElement>(items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                var element = elements[items[i]];
                element.Width = width[i];
                element.Height = height[i];
                element.Depth = depth[i];
                scaled.Add(element);
            }

            LayoutElementsScaled?.Invoke(this, new LayoutElementsChangedEventArgs(scaled, items));
            LayoutElementsResized?.Invoke(this, new LayoutElementsChangedEventArgs(scaled, items));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Turns each of the elements at <paramref name="items"/> further by pan (about Z), tilt
        /// (about Y) and roll (about X), and its position with it about the centre.
        /// </summary>
        public void RotateRelativeWithCenter(int[] items, double centerX, double centerY, double centerZ, double pan, double tilt, double roll)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var rotated = new List<LayoutElement>(items.Length);
            foreach (var index in items)
            {
                var element = elements[index];
                TurnPosition(element, centerX, centerY, centerZ, pan, tilt, roll);
                element.RotZ += pan;
                element.RotY += tilt;
                element.RotX += roll;
                rotated.Add(element);
            }

            LayoutElementsRotated?.Invoke(this, new LayoutElementsChangedEventArgs(rotated, items));
            LayoutElementsMoved?.Invoke(this, new LayoutElementsChangedEventArgs(rotated, items));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Turns each of the elements at <paramref name="items"/> to its pan (about Z), tilt
        /// (about Y) and roll (about X), and its position about the centre by the change of each.
        /// </summary>
        public void RotateAbsoluteWithCenter(int[] items, double centerX, double centerY, double centerZ, double[] pan, double[] tilt, double[] roll)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var rotated = new List<LayoutElement>(items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                var element = elements[items[i]];
                TurnPosition(element, centerX, centerY, centerZ, pan[i] - element.RotZ, tilt[i] - element.RotY, roll[i] - element.RotX);
                element.RotZ = pan[i];
                element.RotY = tilt[i];
                element.RotX = roll[i];
                rotated.Add(element);
            }

            LayoutElementsRotated?.Invoke(this, new LayoutElementsChangedEventArgs(rotated, items));
            LayoutElementsMoved?.Invoke(this, new LayoutElementsChangedEventArgs(rotated, items));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Scales the position of each of the elements at <paramref name="items"/> about the
        /// centre, and its size, by <paramref name="scale"/>.
        /// </summary>
        public void Rescale(int[] items, double centerX, double centerY, double centerZ, double scale)
        {
            Resize(items, items.Select(i => elements[i].Width * scale).ToArray(), items.Select(i => elements[i].Height * scale).ToArray(),
                items.Select(i => elements[i].Depth * scale).ToArray());
            MoveAbs(items, items.Select(i => centerX + (elements[i].PosX - centerX) * scale).ToArray(),
                items.Select(i => centerY + (elements[i].PosY - centerY) * scale).ToArray(),
                items.Select(i => centerZ + (elements[i].PosZ - centerZ) * scale).ToArray());
        }

        /// <summary>
        /// Turns the element's position about the centre by roll (about X), then tilt (about Y),
        /// then pan (about Z).
        /// </summary>
        private static void TurnPosition(LayoutElement element, double centerX, double centerY, double centerZ, double pan, double tilt, double roll)
        {
            double x = element.PosX - centerX, y = element.PosY - centerY, z = element.PosZ - centerZ;
            double y1 = y * Math.Cos(roll) - z * Math.Sin(roll);
            double z1 = y * Math.Sin(roll) + z * Math.Cos(roll);
            double x2 = x * Math.Cos(tilt) + z1 * Math.Sin(tilt);
            double z2 = -x * Math.Sin(tilt) + z1 * Math.Cos(tilt);
            double x3 = x2 * Math.Cos(pan) - y1 * Math.Sin(pan);
            double y3 = x2 * Math.Sin(pan) + y1 * Math.Cos(pan);
            element.PosX = centerX + x3;
            element.PosY = centerY + y3;
            element.PosZ = centerZ + z2;
        }

        internal void OnDeleted()
        {
            LayoutDeleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the elements at <paramref name="items"/> by the same offset.
        /// </summary>
        public void Move(int[] items, double offsetX, double offsetY, double offsetZ)
        {
            MoveAbs(items, items.Select(i => elements[i].PosX + offsetX).ToArray(), items.Select(i => elements[i].PosY + offsetY).ToArray(),
                items.Select(i => elements[i].PosZ + offsetZ).ToArray());
        }

        /// <summary>
        /// Moves each of the elements at <paramref name="items"/> to its position.
        /// </summary>
        public void MoveAbs(int[] items, double[] posX, double[] posY, double[] posZ)
        {
            LayoutChanging?.Invoke(this, EventArgs.Empty);
            var moved = new List<LayoutElement>(items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                var element = elements[items[i]];
                element.PosX = posX[i];
                element.PosY = posY[i];
                element.PosZ = posZ[i];
                moved.Add(element);
            }

            LayoutElementsMoved?.Invoke(this, new LayoutElementsChangedEventArgs(moved, items));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Adds the groups that are not on the layout yet. With <paramref name="fillWildcardGroups"/>
        /// set, a wildcard group gets every element with functions of its class.
        /// </summary>
        public void AddGroups(LayoutGroup[] newGroups, bool fillWildcardGroups)
        {
            foreach (var group in newGroups)
            {
                if (group == null || groups.Contains(group))
                    continue;

                if (fillWildcardGroups && group.IsWildcardGroup)
                    group.Add(Enumerable.Range(0, elements.Count).Where(index => GetFunctions(elements[index], group.FunctionClass).Any()).ToArray());

                groups.Add(group);
            }

            model?.OnLayoutChanged();
        }

        public bool RemoveGroup(LayoutGroup group)
        {
            var removed = groups.Remove(group);
            if (removed)
                model?.OnLayoutChanged();

            return removed;
        }

        /// <summary>
        /// Adds to <paramref name="functions"/> the functions of class
        /// <paramref name="functionClass"/> of the elements at <paramref name="items"/>.
        /// </summary>
        public void GetFunctionsForItems(IEnumerable<int> items, IDeviceFunctionClass functionClass, ICollection<IDeviceFunction> functions)
        {
            foreach (var index in items)
            {
                if (index < 0 || index >= elements.Count)
                    continue;

                foreach (var function in GetFunctions(elements[index], functionClass))
                    functions.Add(function);
            }
        }

        /// <summary>
        /// The box around the elements at <paramref name="items"/>: an element takes the device
        /// size of its type, scaled and turned with it, where the type has a layout descriptor, and
        /// its position alone otherwise. Without elements the box is empty at the origin.
        /// </summary>
        public Rect2D GetFullBoundingBox2D(IEnumerable<int> items, bool turned = true)
        {
            double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
            foreach (var index in items)
            {
                if (index < 0 || index >= elements.Count)
                    continue;

                var element = elements[index];
                var descriptor = (element as LayoutItem)?.Device.Type?.LayoutDescriptor;
                double halfX = descriptor == null ? 0 : descriptor.DeviceSizeX * element.ScaleX / 2;
                double halfY = descriptor == null ? 0 : descriptor.DeviceSizeY * element.ScaleY / 2;
                double rotZ = turned ? element.RotZ : 0;
                double cos = Math.Abs(Math.Cos(rotZ)), sin = Math.Abs(Math.Sin(rotZ));
                double extentX = cos * halfX + sin * halfY;
                double extentY = sin * halfX + cos * halfY;
                left = Math.Min(left, element.PosX - extentX);
                right = Math.Max(right, element.PosX + extentX);
                bottom = Math.Min(bottom, element.PosY - extentY);
                top = Math.Max(top, element.PosY + extentY);
            }

            return left > right ? new Rect2D() : new Rect2D(left, bottom, right - left, top - bottom);
        }

        /// <summary>
        /// The box around the elements at <paramref name="items"/> as <see cref="GetFullBoundingBox2D"/>,
        /// each element taken unturned (the resize tool's handles turn with the element).
        /// </summary>
        public Rect2D GetFullBoundingBox2DRotationFree(IEnumerable<int> items)
        {
            return GetFullBoundingBox2D(items, false);
        }

        /// <summary>
        /// The rectangle around the elements at <paramref name="items"/> as seen in a frame turned
        /// by <paramref name="angle"/> (radians, about Z): its width and height are measured along
        /// the turned axes, and it is placed around its centre in layout coordinates. Without
        /// elements the rectangle is empty at the origin.
        /// </summary>
        public Rect2D GetRectangleArea2DRotationFree(IEnumerable<int> items, double angle)
        {
            var indices = items.Where(i => i >= 0 && i < elements.Count).ToList();
            if (indices.Count == 0)
                return new Rect2D();

            var box = GetFullBoundingBox2D(indices);
            double cx = box.Left + box.Width / 2, cy = box.Bottom + box.Height / 2;
            double cosA = Math.Cos(angle), sinA = Math.Sin(angle);
            double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
            foreach (var index in indices)
            {
                var element = elements[index];
                var descriptor = (element as LayoutItem)?.Device.Type?.LayoutDescriptor;
                double halfX = descriptor == null ? 0 : descriptor.DeviceSizeX * element.ScaleX / 2;
                double halfY = descriptor == null ? 0 : descriptor.DeviceSizeY * element.ScaleY / 2;
                double dx = element.PosX - cx, dy = element.PosY - cy;
                double px = dx * cosA + dy * sinA;
                double py = -dx * sinA + dy * cosA;
                double cos = Math.Abs(Math.Cos(element.RotZ - angle)), sin = Math.Abs(Math.Sin(element.RotZ - angle));
                double extentX = cos * halfX + sin * halfY;
                double extentY = sin * halfX + cos * halfY;
                left = Math.Min(left, px - extentX);
                right = Math.Max(right, px + extentX);
                bottom = Math.Min(bottom, py - extentY);
                top = Math.Max(top, py + extentY);
            }

            double mx = (left + right) / 2, my = (bottom + top) / 2;
            double width = right - left, height = top - bottom;
            double centerX = cx + mx * cosA - my * sinA;
            double centerY = cy + mx * sinA + my * cosA;
            return new Rect2D(centerX - width / 2, centerY - height / 2, width, height);
        }

        /// <summary>
        /// The box around the elements at <paramref name="items"/>: across X and Y as
        /// <see cref="GetFullBoundingBox2D"/>; the layout descriptors give no depth, so along Z the
        /// box spans the elements' positions. Without elements the box is empty at the origin.
        /// </summary>
        public Cube3D GetFullBoundingBox3D(IEnumerable<int> items)
        {
            var indices = items.Where(i => i >= 0 && i < elements.Count).ToList();
            if (indices.Count == 0)
                return new Cube3D();

            var rect = GetFullBoundingBox2D(indices);
            double back = indices.Min(i => elements[i].PosZ);
            double front = indices.Max(i => elements[i].PosZ);
            return new Cube3D(rect.Left, rect.Bottom, back, rect.Width, rect.Height, front - back);
        }

        /// <summary>
        /// Adds to <paramref name="positions"/> the positions of the functions of class
        /// <paramref name="functionClass"/> of the elements at <paramref name="items"/>, in the
        /// order of <see cref="GetFunctionsForItems"/>. Function i of a device sits in the cell
        /// (i mod FunctionCountX, i div FunctionCountX) of the grid of its type's layout
        /// descriptor, centred on the element, scaled and turned with it; without a descriptor
        /// every function sits at the element's position.
        /// </summary>
        public void GetFunctionPositions2D(IEnumerable<int> items, IDeviceFunctionClass functionClass, ICollection<Vector2D> positions)
        {
            foreach (var index in items)
            {
                if (index < 0 || index >= elements.Count)
                    continue;

                var element = elements[index];
                var descriptor = (element as LayoutItem)?.Device.Type?.LayoutDescriptor;
                double cos = Math.Cos(element.RotZ), sin = Math.Sin(element.RotZ);
                int i = 0;
                foreach (var function in GetFunctions(element, functionClass))
                {
                    double x = 0, y = 0;
                    if (descriptor != null && descriptor.FunctionCountX > 0)
                    {
                        int cellX = i % descriptor.FunctionCountX;
                        int cellY = i / descriptor.FunctionCountX % Math.Max(1, descriptor.FunctionCountY);
                        x = ((cellX + 0.5) - descriptor.FunctionCountX / 2.0) * descriptor.FunctionSizeX * element.ScaleX;
                        y = ((cellY + 0.5) - descriptor.FunctionCountY / 2.0) * descriptor.FunctionSizeY * element.ScaleY;
                    }
                    positions.Add(new Vector2D(element.PosX + x * cos - y * sin, element.PosY + x * sin + y * cos));
                    i++;
                }
            }
        }

        /// <summary>
        /// The functions of the device of <paramref name="element"/>, all or those of one class.
        /// </summary>
        private static IEnumerable<IDeviceFunction> GetFunctions(LayoutElement element, IDeviceFunctionClass functionClass)
        {
            if (!(element is LayoutItem item) || item.Device.BusInterfaces == null)
                return Enumerable.Empty<IDeviceFunction>();

            return item.Device.BusInterfaces
                .Where(busInterface => busInterface.Functions != null)
                .SelectMany(busInterface => busInterface.Functions)
                .Where(function => functionClass == null || Equals(function.Class, functionClass));
        }
    }
}
