/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace A
{
    internal class OLK
    {
        public OLK()
        {
        }
    }
}
