/*
 * Wraps an RDM property node and the device selection it belongs to, so the node's children can be
 * shown as one collection element. The constructor subscribes to the node's PropertyNeedsRefresh,
 * and every refresh the node raises reaches listeners as a CollectionChanged event.
 */
using Sympholight.PropertyEditor.RdmModel.Properties;
using System;
using System.Collections.ObjectModel;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
    public sealed class RdmCollectionElementProperty : IRdmCollectionElementProperty
    {

        private readonly RdmPropertyBase _property;
        private readonly RdmDeviceSelectionObject _selectionObject;
        
        public RdmCollectionElementProperty(RdmPropertyBase property, RdmDeviceSelectionObject selectionObject)
        {
            this._property = property;
            this._selectionObject = selectionObject;
            // From here on the wrapped property holds a reference to this wrapper through its
            // event.
            property.PropertyNeedsRefresh += OnPropertyNeedsRefresh;
        }

        public RdmPropertyBase Property { get { return this._property; } }

        public RdmDeviceSelectionObject SelectionObject { get { return this._selectionObject; } }

        public ReadOnlyCollection<RdmPropertyBase> Children
        {
            get { return this.Property.Childs; }

        }
        public event EventHandler<CollectionElementChanged> CollectionChanged;

        public override string ToString()
        {
            var list = this.Property.Childs;
            // Absent children count as zero; for example, three children give "3 items".
            var count = list?.Count ?? 0;
            return $"{count} items";
        }

        private void OnPropertyNeedsRefresh(object sender, PropertyNeedsRefreshEventArgs args)
        {
            // Every refresh becomes one CollectionChanged, whatever its target or read-only flag;
            // the event carries no detail of what changed.
            OnCollectionChanged(new CollectionElementChanged());
        }

        private void OnCollectionChanged(CollectionElementChanged args)
        {
            this.CollectionChanged?.Invoke(this, args);

        }
    }
}
