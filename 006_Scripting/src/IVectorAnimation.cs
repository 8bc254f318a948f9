/*
 * Base interface for the vector linear and step animations, holding a settable dimension count.
 */
namespace Scripting
{
    public interface IVectorAnimation : IRuntimeContentObject
    {
        int Dimensions { get; set; }
    }
}
