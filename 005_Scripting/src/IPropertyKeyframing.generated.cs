/*
 * Extends IRuntimeContentObject with a read-only IsEnabled flag for a single property keyframing
 * entry.
 */
namespace Scripting
{
    public  interface IPropertyKeyframing : Scripting.IRuntimeContentObject
    {
        bool IsEnabled { get;  }
    }
}
