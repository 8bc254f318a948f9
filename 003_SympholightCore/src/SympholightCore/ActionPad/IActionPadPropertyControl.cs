/*
 * Looks up a ColorActionObject by name; it has one member.
 */
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ViewModel
{
    public interface IActionPadPropertyControl
    {
        ColorActionObject GetColorActionObject(string name);
    }
}
