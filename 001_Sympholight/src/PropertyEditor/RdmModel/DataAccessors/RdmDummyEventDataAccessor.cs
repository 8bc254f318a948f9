/*
 * Presents an RDM property node as one row of an Actipro property grid, where the row's value is
 * the node itself. The base accessor gets an RdmEventPropertyDescriptor built around the reflected
 * descriptor of the named member of the target. The name and type come from the RDM descriptor,
 * while reads and writes go through the reflected member. Category, display name and description
 * come from the RDM descriptor. The read-only state combines the descriptor's access class with
 * the node's own IsReadOnly. Refresh events from the node refresh the row, and a read-only change
 * also raises a change notification for IsReadOnly.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Rdm.Enum;
using Sympholight.PropertyEditor.RdmModel.Properties;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
    public sealed class RdmDummyEventDataAccessor : PropertyDescriptorDataAccessor, IRdmPropertyDataAccessor
    {
        private readonly RdmPropertyBase _val;
        private readonly string _category;

        private bool _isVisible;

        private bool _isExpanded;

        private readonly bool _isMergable;
        private readonly RdmPropertyDescriptorBase _descriptor;

        /// <summary>
        /// The name must match a property of the target exactly, because TypeDescriptor's Find is
        /// called with ignoreCase false. isMergable defaults to false.
        /// </summary>
        public RdmDummyEventDataAccessor(
            RdmPropertyBase target,
            RdmPropertyDescriptorBase descriptor, string name
            , bool isMergable=false)
            :base(target, new RdmEventPropertyDescriptor(TypeDescriptor.GetProperties(target).Find(name,false),descriptor))
        {
            this._val = target;
            this._descriptor = descriptor;
            this._category = descriptor.Category;
            IsVisible = true;
            IsExpanded = false;
            this._isMergable = isMergable;
            target.PropertyNeedsRefresh += OnPropertyNeedsRefresh;
        }

        public override string Category { get { return this._category; } }

        public bool IsVisible
        {
            get { return this._isVisible; }
            set { this._isVisible = value; }
        }

        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set { this._isExpanded = value; }
        }

        public override string DisplayName
        {
            get
            {
                return this._descriptor.DisplayName;
            }
        }

        public override bool IsMergable { get { return this._isMergable; } }

        /// <summary>
        /// The row is editable only when the access class allows writing and the node is not
        /// read-only. For example, a writeable access class on a node whose topology element is
        /// disconnected still yields true here.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                if (this.Descriptor.PropertyAccess.IsWriteable())
                {
                    return this._val.IsReadOnly;
                }
                return true;
            }
        }

        public override string Description
        {
            // Falls back to the grid's own description when the RDM descriptor has none.
            get { return this._descriptor.Description ?? base.Description; }
        }

        public RdmPropertyDescriptorBase Descriptor
        {
            get { return this._descriptor; }
        }

        /// <summary>
        /// The grid sees the target node itself as the value, and the empty setter discards any
        /// value the grid assigns.
        /// </summary>
        protected override object ValueInternal
        {
            get { return this.Target; }
            set { }
        }

        private void OnPropertyNeedsRefresh(object sender, PropertyNeedsRefreshEventArgs args)
        {
            // The row refreshes on every node refresh; the IsReadOnly notification is added only
            // when the event says the read-only state changed.
            this.Refresh(PropertyRefreshReason.MergableValuesUpdate);
            if (args.ReadOnlyStateChanged)
            {
                this.OnPropertyChanged(nameof(IsReadOnly));
            }
        }
    }
}
