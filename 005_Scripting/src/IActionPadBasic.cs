namespace Scripting
{
    /// <summary>
    /// LastUpdated is a date (when the object's settings last changed) that scripts can both read and write.
    /// </summary>
    public interface IActionPadBasic : IApItems
    {
        System.DateTime LastUpdated { get; set; }
    }
}
