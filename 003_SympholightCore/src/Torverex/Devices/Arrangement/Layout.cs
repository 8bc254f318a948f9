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
        }

        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        public event NotifyCollectionChangedEventHandler LayoutGroupsListChanged;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsMoved;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsRotated;

        public event EventHandler<LayoutElementsChangedEventArgs> LayoutElementsScaled;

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

            model?.OnLayoutChanged();
        }

        /// <summary>
        /// Turns each of the elements at <paramref name="items"/> to its pan (about Z), tilt
        /// (about Y) and roll (about X).
        /// </summary>
        public void RotateAbsolute(int[] items, double[] pan, double[] tilt, double[] roll)
        {
            var rotated = new List<LayoutElement>(items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                var element = elements[items[i]];
                element.RotZ = pan[i];
                element.RotY = tilt[i];
                element.RotX = roll[i];
                rotated.Add(element);
            }

            LayoutElementsRotated?.Invoke(this, new LayoutElementsChangedEventArgs(rotated));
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
        public Rect2D GetFullBoundingBox2D(IEnumerable<int> items)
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
                double cos = Math.Abs(Math.Cos(element.RotZ)), sin = Math.Abs(Math.Sin(element.RotZ));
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
