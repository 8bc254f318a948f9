/*
 * An undo/redo record that pairs a layout GUID with a layout group GUID, both written as XML
 * attributes. It is empty when either GUID is Guid.Empty, as after the parameterless constructor,
 * and UndoRedoItems.Add then discards it.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    [Serializable]
    [XmlType("UrAddLayoutGroupItem")]
    public class UrAddLayoutGroupItem : UndoRedoItem
    {
        [XmlAttribute("LayoutId")]
        public Guid LayoutId;

        [XmlAttribute("LayoutGroupId")]
        public Guid LayoutGroupId;

        public UrAddLayoutGroupItem() : this(Guid.Empty, Guid.Empty) { }

        public UrAddLayoutGroupItem(Guid layoutId, Guid layoutGroupId)
        {
            LayoutId = layoutId;
            LayoutGroupId = layoutGroupId;
        }

        public override bool IsEmpty()
        {
            return LayoutId == Guid.Empty || LayoutGroupId == Guid.Empty;
        }
    }

}
