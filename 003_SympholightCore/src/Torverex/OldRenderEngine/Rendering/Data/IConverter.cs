// Stand-in for the product's renderer (Torverex.OldRenderEngine): turns a rendered value into
// the DMX slots of a fixture function.
namespace Torverex.OldRenderEngine.Rendering.Data
{
    /// <summary>
    /// Converts values of <typeparamref name="T"/> into DMX slot values.
    /// </summary>
    public interface IConverter<T>
    {
        /// <summary>
        /// The number of slots one value takes.
        /// </summary>
        int SlotCount { get; }

        /// <summary>
        /// Writes <paramref name="value"/> to <paramref name="slots"/> from <paramref name="offset"/> on.
        /// </summary>
        void Convert(T value, byte[] slots, int offset);
    }
}
