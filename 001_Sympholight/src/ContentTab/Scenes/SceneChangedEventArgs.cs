using System;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Arguments used when the selected scene model has changed, passing on the
    /// new model to interested subscribers.
    /// </summary>
    internal sealed class SceneChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Null means no scene model is selected. The manager sends it on deselection, on layout
        /// removal and for non-DALI groups, so subscribers must handle null.
        /// </summary>
        public readonly SceneModelReferenceResolver ReferenceResolver;
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneChangedEventArgs"/> class.
        /// </summary>
        /// <param name="referenceResolver">Model part of the object.</param>
        public SceneChangedEventArgs(SceneModelReferenceResolver referenceResolver)
        {
            ReferenceResolver = referenceResolver;
        }
    }
}
