/*
 * Script contract for an ActionPad content-object wrapper with a read-write Settings string.
 */
namespace Scripting
{
    public interface IActionPad : IRuntimeContentObject
    {
        string Settings { get; set; }
    }
}
