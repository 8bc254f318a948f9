/*
 * Extends ITilingEffect for color tiling with a settable int Rows.
 */
namespace Scripting
{
    public  interface ITilingColorEffect : Scripting.ITilingEffect
    {
        int Rows { get; set; }
    }
}
