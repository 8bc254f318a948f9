/*
 * Pairs one layout's tree node with three maps from element id to the image, label and group nodes
 * beneath it, so the builder can tell which child nodes already exist. Disposal empties those
 * maps, guarded by a flag.
 */
using System;
using System.Collections.Generic;

using Sympholight.ShowDeviceTree;

namespace A
{
	internal sealed class LayoutTreeEntry : IDisposable
	{
		private bool disposed;
		private readonly LayoutShowElement layoutShowElement;
		/// <summary>
		/// The builder adds and removes entries here in step with the tree children, so lookups
		/// match what is shown.
		/// </summary>
		private readonly Dictionary<Guid, ImageShowElement> layoutImageDictionary;
		private readonly Dictionary<Guid, LabelShowElement> layoutLabelDictionary;
		private readonly Dictionary<Guid, GroupShowElement> layoutGroupDictionary;
		public LayoutTreeEntry(LayoutShowElement layoutElement, Dictionary<Guid, ImageShowElement> imageElements, Dictionary<Guid, LabelShowElement> labelElements, Dictionary<Guid, GroupShowElement> groupElements)
		{
			layoutShowElement = layoutElement;
			layoutImageDictionary = imageElements;
			layoutLabelDictionary = labelElements;
			layoutGroupDictionary = groupElements;
		}

		public LayoutShowElement LayoutShowElement => layoutShowElement;

		public Dictionary<Guid, ImageShowElement> LayoutImageDictionary => layoutImageDictionary;

		public Dictionary<Guid, LabelShowElement> LayoutLabelDictionary => layoutLabelDictionary;

		public Dictionary<Guid, GroupShowElement> LayoutGroupDictionary => layoutGroupDictionary;

		public void Dispose()
		{
			Dispose(OF.IQ(51814) != 0);
		}

		protected void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Only the maps are cleared; the show elements themselves are not detached
					// from the tree here.
					LayoutGroupDictionary.Clear();
					LayoutImageDictionary.Clear();
					LayoutLabelDictionary.Clear();
				}
				disposed = OF.IQ(51818) != 0;
			}
		}
	}
}
