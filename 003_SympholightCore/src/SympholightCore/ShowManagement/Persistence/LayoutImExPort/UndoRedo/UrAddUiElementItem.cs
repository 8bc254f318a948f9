/*
 * An undo/redo record of added UI elements, kept by their integer indices. A zero-length array, as
 * after the parameterless constructor, makes it empty and keeps UndoRedoItems.Add from storing it.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort.UndoRedo
{
    [Serializable]
    [XmlType("UrAddUiElementItem")]
    public class UrAddUiElementItem : UndoRedoItem
    {
        [XmlArray("UiElementsIndices")]
        public int[] UiElementsIndices;

        public UrAddUiElementItem() : this(new int[0]) { }

        public UrAddUiElementItem(int[] uiElementsIndices)
        {
            UiElementsIndices = uiElementsIndices;
        }

        public override bool IsEmpty()
        {
            return UiElementsIndices.Length == 0;
        }
    }

}
