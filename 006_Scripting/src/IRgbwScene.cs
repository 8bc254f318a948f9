/*
 * Declares an RGBW scene contract that combines content scene and runtime object access with a
 * collection of function sizes.
 */
using Torverex.Content.Model;
using Torverex.Content.Project;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public interface IRgbwScene : IContentScene, IRuntimeContentObject
    {
    	CollectionPropertyValue<Size3D> FunctionSizes { get; set; }
    }
}
