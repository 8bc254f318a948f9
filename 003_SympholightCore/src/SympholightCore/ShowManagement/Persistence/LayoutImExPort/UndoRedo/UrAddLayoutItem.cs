/*
 * An undo/redo record of one added layout, its GUID written as the LayoutId attribute. Guid.Empty
 * marks it empty, so UndoRedoItems.Add skips it.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    public class UrAddLayoutItem : UndoRedoItem
    {
        [XmlAttribute("LayoutId")]
        public Guid LayoutId;

        public UrAddLayoutItem() : this(Guid.Empty) { }

        public UrAddLayoutItem(Guid layoutId)
        {
            LayoutId = layoutId;
        }

        public override bool IsEmpty()
        {
            return LayoutId == Guid.Empty;
        }
    }

}
