namespace Scripting
{
    /// <summary>
    /// LastUpdated is an int that scripts can both read and write.
    /// </summary>
    public interface IActionPadBasic : IRuntimeContentObject
    {
        int LastUpdated { get; set; }
    }
}
