namespace Scripting
{
    using System;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;

    /// <summary>
    /// Interface for managing ProActionPadEditTextControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Character count visible by the user on actionpad's edit text control.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadEditTextControl : IActionPadControl, IActionPadBasic, IRuntimeContentObject, IActionPadRect
    {      
        /// <summary>
        /// Gets or sets a FontSize of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        int FontSize { get; set; }
    }
}
