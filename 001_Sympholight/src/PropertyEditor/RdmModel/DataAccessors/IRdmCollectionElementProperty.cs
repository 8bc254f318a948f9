/*
 * Describes an RDM collection element: its property, its read-only list of child properties and
 * its device selection object. It also has an event whose argument says whether only the root
 * changed or the children changed.
 */
using System;
using Sympholight.Properties;
using Sympholight.PropertyEditor;
using Sympholight.PropertyEditor.RdmModel;
using System.Collections.ObjectModel;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
    /// <summary>
    /// This is the argument type passed to the CollectionChanged event.
    /// </summary>
    public enum CollectionElementChanged
    {
        RootOnly,
        Children,
    }

    public interface IRdmCollectionElementProperty 
    {
        ReadOnlyCollection<RdmPropertyBase> Children 
        {
            get;
        }

        RdmPropertyBase Property
        {
            get;
        }

        RdmDeviceSelectionObject SelectionObject
        {
            get;
        }

        event EventHandler<CollectionElementChanged> CollectionChanged;
    }
}
