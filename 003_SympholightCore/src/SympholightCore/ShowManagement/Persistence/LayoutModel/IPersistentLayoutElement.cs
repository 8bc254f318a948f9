namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
    /// <summary>
    /// An element of a stored layout: an item, an image or a label.
    /// </summary>
    public interface IPersistentLayoutElement
    {
    }
}
