/*
 * Exposes a runtime content object's post-render effects as a settable array.
 */
using Torverex.Content.Model;

namespace Scripting
{
	public interface IShowInformation : IRuntimeContentObject
	{
		IPostRenderEffect[] PostRenderSteps { get; set; }
	}
}
