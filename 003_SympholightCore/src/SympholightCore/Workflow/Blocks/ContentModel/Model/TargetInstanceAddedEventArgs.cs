using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    /// <summary>
    /// Represents event data for the TargetInstanceAdded event.
    /// </summary>
    internal class TargetInstanceAddedEventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor and are read-only afterwards.
        /// </summary>
        private readonly TargetInstance _targetInstance;
        private readonly DesignTimeContentObject _contentObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetInstanceAddedEventArgs"/> class.
        /// </summary>
        /// <param name="targetInstance">A <see cref="TargetInstance"/> that was just removed</param>
        /// <param name="contentObject">The <see cref="DesignTimeContentObject"/> that the <paramref name="targetInstance"/> refers to.</param>
        public TargetInstanceAddedEventArgs(TargetInstance targetInstance, DesignTimeContentObject contentObject)
        {
            // Arguments are stored as given, and null is not rejected.
            this._targetInstance = targetInstance;
            this._contentObject = contentObject;
        }

        /// <summary>
        /// <c>Get.</c> The <see cref="TargetInstance"/> that was just removed.
        /// </summary>
        public TargetInstance TargetInstance
        {
            get { return this._targetInstance; }
        }

        /// <summary>
        /// <c>Get.</c> The <see cref="DesignTimeContentObject"/> that the <see cref="TargetInstance"/> refers to.
        /// </summary>
        public DesignTimeContentObject ContentObject
        {
            get { return this._contentObject; }
        }
    }
}
