using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// A group of the elements of a layout, all driven through one function class. Items are the
    /// indices of the grouped elements in the layout's element list; a wildcard group holds every
    /// element of its function class.
    /// </summary>
    public sealed class LayoutGroup : INotifyPropertyChanged
    {
        private readonly Layout layout;
        private readonly Guid id;
        private readonly IDeviceFunctionClass functionClass;
        private readonly bool isWildcardGroup;
        private readonly ObservableCollection<int> items = new ObservableCollection<int>();
        private readonly ReadOnlyObservableCollection<int> readOnlyItems;
        private string name;
        private bool isEffectFrameAutoSize;

        public LayoutGroup(Layout layout, string name, Guid id, IDeviceFunctionClass functionClass, bool isWildcardGroup,
            bool isVisible, bool isLocked, bool isEffectFrameAutoSize,
            double effectFramePosX, double effectFramePosY, double effectFramePosZ,
            double effectFrameSizeX, double effectFrameSizeY, double effectFrameSizeZ,
            double effectFrameRotX, double effectFrameRotY, double effectFrameRotZ)
        {
            this.layout = layout;
            this.name = name;
            this.id = id;
            this.functionClass = functionClass;
            this.isWildcardGroup = isWildcardGroup;
            IsVisible = isVisible;
            IsLocked = isLocked;
            IsEffectFrameAutoSize = isEffectFrameAutoSize;
            EffectFramePosX = effectFramePosX;
            EffectFramePosY = effectFramePosY;
            EffectFramePosZ = effectFramePosZ;
            EffectFrameSizeX = effectFrameSizeX;
            EffectFrameSizeY = effectFrameSizeY;
            EffectFrameSizeZ = effectFrameSizeZ;
            EffectFrameRotX = effectFrameRotX;
            EffectFrameRotY = effectFrameRotY;
            EffectFrameRotZ = effectFrameRotZ;
            readOnlyItems = new ReadOnlyObservableCollection<int>(items);
            items.CollectionChanged += (sender, e) => GroupItemsListChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler GroupItemsListChanged;

        public event EventHandler<ValueChangedEventArgs<string>> NameChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public Layout Layout => layout;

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

        public IDeviceFunctionClass FunctionClass => functionClass;

        public bool IsWildcardGroup => isWildcardGroup;

        public bool IsVisible { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// Whether the effect frame follows the group's elements; a change is reported through
        /// <see cref="PropertyChanged"/>.
        /// </summary>
        public bool IsEffectFrameAutoSize
        {
            get => isEffectFrameAutoSize;
            set
            {
                if (isEffectFrameAutoSize == value)
                    return;

                isEffectFrameAutoSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEffectFrameAutoSize)));
            }
        }

        public double EffectFramePosX { get; set; }

        public double EffectFramePosY { get; set; }

        public double EffectFramePosZ { get; set; }

        public double EffectFrameSizeX { get; set; }

        public double EffectFrameSizeY { get; set; }

        public double EffectFrameSizeZ { get; set; }

        public double EffectFrameRotX { get; set; }

        public double EffectFrameRotY { get; set; }

        public double EffectFrameRotZ { get; set; }

        /// <summary>
        /// The indices of the grouped elements in the layout's element list.
        /// </summary>
        public ReadOnlyObservableCollection<int> Items => readOnlyItems;

        /// <summary>
        /// Adds the element indices that are not in the group yet.
        /// </summary>
        public void Add(int[] itemIndices)
        {
            foreach (var itemIndex in itemIndices)
            {
                if (!items.Contains(itemIndex))
                    items.Add(itemIndex);
            }
        }

        /// <summary>
        /// Removes the element indices from the group; the other members keep their indices.
        /// </summary>
        public void Remove(int[] itemIndices)
        {
            foreach (var itemIndex in itemIndices)
                items.Remove(itemIndex);
        }

        /// <summary>
        /// Replaces the members of the group by <paramref name="itemIndices"/>.
        /// </summary>
        public void Replace(int[] itemIndices)
        {
            items.Clear();
            Add(itemIndices);
        }

        /// <summary>
        /// The effect frame that fits the group's members in a 2D layout when the frame is turned
        /// by <paramref name="rotation"/> (radians, about Z): its centre and its size along the
        /// turned axes. Without members the frame is empty at the origin.
        /// </summary>
        public void CalculateRotatedEffectFrame(out Vector2D position, double rotation, out Vector2D size)
        {
            var area = layout.GetRectangleArea2DRotationFree(items, rotation);
            position = new Vector2D(area.Left + area.Width / 2, area.Bottom + area.Height / 2);
            size = new Vector2D(area.Width, area.Height);
        }

        /// <summary>
        /// The effect frame that fits the group's members in a 3D layout: the centre and size of
        /// the box around them along the layout's axes.
        /// </summary>
        public void CalculateRotatedEffectFrame(out Vector3D position, out Vector3D size)
        {
            var box = layout.GetFullBoundingBox3D(items);
            position = new Vector3D(box.CenterX, box.CenterY, box.CenterZ);
            size = new Vector3D(box.SizeX, box.SizeY, box.SizeZ);
        }

        /// <summary>
        /// Follows the removal of elements from the layout: removed indices leave the group, the
        /// indices behind them move down.
        /// </summary>
        internal void OnElementsRemoved(int[] removedIndices)
        {
            var removed = new HashSet<int>(removedIndices);
            foreach (var itemIndex in items.Where(removed.Contains).ToArray())
                items.Remove(itemIndex);

            for (var i = 0; i < items.Count; i++)
            {
                var shift = removedIndices.Count(index => index < items[i]);
                if (shift > 0)
                    items[i] -= shift;
            }
        }
    }
}
