/*
 * Event data carrying a content property descriptor and an untyped value. Both are fixed in the
 * constructor and exposed only through read-only getters.
 */
using System;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public class ApPropertyUpdatedEventArgs : EventArgs
    {
	    private readonly ContentObjectPropertyDescriptor descriptor;
	    private readonly object value;

	    public ApPropertyUpdatedEventArgs(ContentObjectPropertyDescriptor descriptor, object value)
	    {
		    this.descriptor = descriptor;
		    this.value = value;
	    }

	    public ContentObjectPropertyDescriptor Descriptor
	    {
		    get { return descriptor; }
	    }

	    public object Value
	    {
		    get { return value; }
	    }
    }
}
