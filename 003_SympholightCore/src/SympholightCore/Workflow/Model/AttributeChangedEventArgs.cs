using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Names the port attribute that changed.
    /// </summary>
    public class AttributeChangedEventArgs : EventArgs
    {
        public AttributeChangedEventArgs(IPortAttribute attribute)
        {
            Attribute = attribute;
        }

        public IPortAttribute Attribute { get; }
    }
}
