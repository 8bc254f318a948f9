using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;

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
