using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Tells of a design-time property that is about to change or has changed.
    /// </summary>
    public class DesignTimePropertyEventArgs : EventArgs
    {
        public DesignTimePropertyEventArgs(DesignTimeProperty property)
        {
            Property = property;
        }

        public DesignTimeProperty Property { get; }
    }
}
