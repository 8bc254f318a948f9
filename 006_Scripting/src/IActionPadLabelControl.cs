namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;



    /// <summary>
    /// Interface for managing ProActionPadLabelControl runtime objects.
    /// </summary>
    /// <remarks>
    /// Actionpad's labels.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadLabelControl : IActionPadControl, IActionPadBasic, IRuntimeContentObject, IActionPadRect
    {
        /// <summary>
        /// Gets or sets the BorderColor of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        ProPhotoColor BorderColor { get; set; }
    }
}
