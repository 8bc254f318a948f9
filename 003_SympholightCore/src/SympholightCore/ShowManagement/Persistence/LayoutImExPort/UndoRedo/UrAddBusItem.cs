/*
 * An undo/redo record of added buses, held as their GUIDs. It counts as empty when the array has
 * no entries, and UndoRedoItems.Add then ignores it.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    [Serializable]
    [XmlType("UrAddBusItem")]
    public class UrAddBusItem : UndoRedoItem
    {
        [XmlArray("BusIds")]
        public Guid[] BusIds;

        public UrAddBusItem() : this(new Guid[0]) { }

        public UrAddBusItem(Guid[] busIds)
        {
            BusIds = busIds;
        }

        public override bool IsEmpty()
        {
            return BusIds.Length == 0;
        }
    }
}
