/*
 * A keyframed property handle whose enabled state scripts can read but not set.
 */
namespace Scripting
{
    public interface IPropertyKeyframing : IRuntimeContentObject
    {
    	bool IsEnabled { get; }
    }
}
