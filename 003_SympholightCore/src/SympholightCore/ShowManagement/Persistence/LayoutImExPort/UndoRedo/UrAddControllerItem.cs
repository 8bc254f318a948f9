/*
 * An undo/redo record of one added controller, written as the DeviceId attribute. Guid.Empty,
 * which the parameterless constructor sets, makes it empty, so UndoRedoItems.Add rejects it.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    [Serializable]
    [XmlType("UrAddControllerItem")]
    public class UrAddControllerItem : UndoRedoItem
    {
        [XmlAttribute("DeviceId")]
        public Guid SystemDeviceId;

        public UrAddControllerItem() : this(Guid.Empty) { }

        public UrAddControllerItem(Guid systemDeviceId)
        {
            SystemDeviceId = systemDeviceId;
        }

        public override bool IsEmpty()
        {
            return SystemDeviceId == Guid.Empty;
        }
    }

}
