using System;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Event payload that pairs a property descriptor with an attribute to add to it (for example a
    /// value range the panel changed). Both are fixed at construction.
    /// </summary>
    public class ApPropertyAttributeUpdatedEventArgs : EventArgs
    {
	    public ApPropertyAttributeUpdatedEventArgs(ContentObjectPropertyDescriptor descriptor, ContentObjectPropertyAttribute propertyAttribute)
	    {
		    Descriptor = descriptor;
		    PropertyAttribute = propertyAttribute;
	    }

	    public ContentObjectPropertyDescriptor Descriptor { get; }

	    public ContentObjectPropertyAttribute PropertyAttribute { get; }
    }
}
