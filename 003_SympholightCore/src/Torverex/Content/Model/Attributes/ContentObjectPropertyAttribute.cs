namespace Torverex.Content.Model.Attributes
{
    /// <summary>
    /// An attribute of a content object property. Each kind has its own <see cref="ID"/>; a
    /// descriptor holds at most one attribute per ID.
    /// </summary>
    public abstract class ContentObjectPropertyAttribute
    {
        protected ContentObjectPropertyAttribute(int id)
        {
            ID = id;
        }

        public int ID { get; }
    }
}
