using System;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.ActionPad
{
	/// <summary>
	/// The runtime object of every ActionPad element (pad, tab, control). An element publishes its
	/// page script (its data as JSON) whenever that changes: the tab it sits on takes the JSON of
	/// its controls into its own, and the pad that of its tabs. Property changes an element makes
	/// itself are announced so that editors can show them. Rebuilt asks an element to publish its
	/// script again.
	/// </summary>
	public abstract class ApImpl : RuntimeContentObject
	{
		protected ApImpl(RuntimeContent owner, ContentObjectType type, Guid id, IActionPadHandler actionPadHandler, object designTimeObjectIdentificator)
			: base(owner, type, id, designTimeObjectIdentificator)
		{
			this.ActionPadHandler = actionPadHandler;
		}

		/// <summary>
		/// Resolves the tab pages and action targets the element names; may be null.
		/// </summary>
		protected IActionPadHandler ActionPadHandler { get; }

		/// <summary>
		/// Raised with the element's new script JSON and the id of the tab it sits on.
		/// </summary>
		public event EventHandler<ApScriptContentUpdatedEventArgs> ApScriptContentUpdated;

		/// <summary>
		/// Raised when the element changed one of its own properties.
		/// </summary>
		public event EventHandler<ApPropertyUpdatedEventArgs> ApPropertyUpdated;

		/// <summary>
		/// Publishes the script of the element with the given id, sitting on the given tab.
		/// </summary>
		protected void FireApScriptContentUpdated(string id, string json, string parentId)
		{
			this.Json = json;
			this.ApScriptContentUpdated?.Invoke(this, new ApScriptContentUpdatedEventArgs(id, json, parentId));
		}

		/// <summary>
		/// The script JSON the element published last; null before its first.
		/// </summary>
		public string Json { get; private set; }

		/// <summary>
		/// While set, the element leaves its data as it is and publishes nothing.
		/// </summary>
		protected bool _shouldSkipUpdate;

		protected void FireApPropertyUpdated(ContentObjectPropertyDescriptor descriptor, object value)
		{
			this.ApPropertyUpdated?.Invoke(this, new ApPropertyUpdatedEventArgs(descriptor, value));
		}

		/// <summary>
		/// Publishes the element's script again after the elements it holds changed. Elements
		/// that hold none have nothing to do.
		/// </summary>
		public virtual void Rebuilt()
		{
		}
	}
}
