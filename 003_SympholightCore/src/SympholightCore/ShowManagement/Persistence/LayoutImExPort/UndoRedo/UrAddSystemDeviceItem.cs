/*
 * An undo/redo record of added system devices. The constructor copies the given list, so later
 * changes to the caller's list do not reach the item. An empty list makes it empty for
 * UndoRedoItems.Add.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    [Serializable]
    [XmlType("UrAddSystemDeviceItem")]
    public class UrAddSystemDeviceItem : UndoRedoItem
    {
        [XmlArray("SystemDeviceIds")]
        public List<Guid> SystemDeviceIds;

        public UrAddSystemDeviceItem() : this(new List<Guid>()) { }

        public UrAddSystemDeviceItem(List<Guid> systemDeviceIds)
        {
            SystemDeviceIds = new List<Guid>(systemDeviceIds);
        }

        public override bool IsEmpty()
        {
            return SystemDeviceIds.Count == 0;
        }
    }
}
