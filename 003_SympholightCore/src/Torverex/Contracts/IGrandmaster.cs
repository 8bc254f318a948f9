namespace Torverex.Contracts
{
    /// <summary>
    /// The master brightness of the output.
    /// </summary>
    public interface IGrandmaster
    {
        /// <summary>
        /// From 0 to 100.
        /// </summary>
        float Opacity { get; set; }
    }
}
