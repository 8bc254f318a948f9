namespace Torverex.Contracts
{
    /// <summary>
    /// The scripting of the show, as offered to other parts of the program.
    /// </summary>
    public interface IScripting
    {
    }
}
