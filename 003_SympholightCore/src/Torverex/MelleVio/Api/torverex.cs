namespace Torverex.MelleVio.Api
{
    /// <summary>
    /// The root of the MelleVio scripting API; its assembly is referenced by every compiled user
    /// script.
    /// </summary>
    public static class torverex
    {
    }
}
