/*
 * Builds a tree of timeline layout nodes, each with an ordered child list and a link back to its
 * parent. A node keeps only the ID of its design-time content object and looks the object up in
 * the owning content when asked. Subclasses supply the layout and can override searching and
 * content collection, while the base walks the children recursively.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Arrangement;
using Torverex.Content.Model;

namespace Sympholight.Timeline.Control.Model
{
	public abstract class TimelineLayoutObject
	{
		private readonly List<TimelineLayoutObject> children = new List<TimelineLayoutObject>();
		private readonly DesignTimeContent designTimeContent;

		private Guid contentID;
		private readonly Guid id;
		private readonly TimeLineEditor editor;
		private TimelineLayoutObject parent;

		protected TimelineLayoutObject(DesignTimeContentObject designTimeContent, Guid id, TimeLineEditor editor)
		{
			this.editor = editor;
			// Only the owner and the ID are kept. With null content both are empty, and Content
			// returns null.
			this.designTimeContent = designTimeContent?.Owner;
			ContentID = designTimeContent?.ID ?? Guid.Empty;
			this.id = id;
		}

		public DesignTimeContentObject Content
		{
			get => designTimeContent?.Find(ContentID);
			set => ContentID = value.ID;
		}

		public Layout Layout => GetLayout();

		public Guid ContentID
		{
			get => contentID;
			private set => contentID = value;
		}

		public Guid ID => id;

		public TimeLineEditor Editor => editor;

		public ReadOnlyCollection<TimelineLayoutObject> Children => children.AsReadOnly();

		public TimelineLayoutObject Parent
		{
			get => parent;
			internal set => parent = value;
		}

		protected abstract Layout GetLayout();

		public virtual void AddChild(TimelineLayoutObject child)
		{
			if (child != null)
			{
				// Detaching the child from its old parent first keeps each node in at most one
				// child list.
				child.Parent?.RemoveChild(child);
				children.Add(child);
				child.Parent = this;
			}
		}

		public void RemoveChild(TimelineLayoutObject child)
		{
			if (child != null)
			{
				children.Remove(child);
				child.Parent = null;
			}
		}

		public void InsertChild(TimelineLayoutObject child, int index)
		{
			if (child != null)
			{
				child.Parent?.RemoveChild(child);
				children.Insert(index, child);
				child.Parent = this;
			}
		}

		public bool Contains(TimelineLayoutItem target)
		{
			// Searches depth first through all descendants. The node itself is not compared with
			// the target.
			foreach (var child in Children)
			{
				if (child == target || child.Contains(target))
				{
					return true;
				}
			}
			return false;
		}

		internal virtual TimelineLayoutObject FindInLayout(DesignTimeContentObject designTimeContent)
		{
			// The base class matches only this node's own content ID and does not search its
			// children.
			if (ContentID == designTimeContent.ID)
			{
				return this;
			}
			return null;
		}

		internal virtual HashSet<Guid> GetContentElements()
		{
			// Collects the content IDs of all descendants. The base class adds no ID of its own.
			var result = new HashSet<Guid>();

			foreach(var child in Children)
			{
				result.UnionWith(child.GetContentElements());
			}

			return result;
		}
	}
}
