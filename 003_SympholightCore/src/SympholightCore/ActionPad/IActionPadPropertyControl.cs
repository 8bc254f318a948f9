using Torverex.Content.ActionPad.Controls.Data;

namespace SympholightCore.ActionPad
{
    public interface IActionPadPropertyControl
    {
        /// <summary>
        /// Returns the colour action object for the given name.
        /// </summary>
        ColorActionObject GetColorActionObject(string name);
    }
}
