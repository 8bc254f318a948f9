/*
 * Extends IRuntimeContentObject for fade configuration with a settable IsEnabled flag.
 */
namespace Scripting
{
    public  interface IFadeConfiguration : Scripting.IRuntimeContentObject
    {
        bool IsEnabled { get; set; }
    }
}
