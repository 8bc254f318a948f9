/*
 * Acts as a selection context that reacts to nothing: every event handler has an empty body and
 * Dispose releases nothing, so 3D clicks, drags and area selections change no selection while it
 * is in use.
 */
using System;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Tools;

namespace A
{
	internal sealed class NullSelection3DContext : ISelection3DContext, IDisposable
	{
		public NullSelection3DContext()
		{
		}
		public void Dispose()
		{
		}
		/// <summary>
		/// Unlike the handlers, the two flags are not fixed in this class; each read takes its
		/// value from a lookup.
		/// </summary>
		public bool ForceDrag
		{
			get
			{
				return OF.IQ(27245) != 0;
			}
		}
		public bool SelectionAllowed
		{
			get
			{
				return OF.IQ(27249) != 0;
			}
		}
		public void OnSelected(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnMouseEnter(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnMouseLeave(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragStart(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDraging(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragFinish(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnDragCancel(object sender, EntitySelectionEventArgs args)
		{
		}
		public void OnAreaSelectionStart(object sender, AreaSelectionEventArgs args)
		{
		}
		public void OnAreaSelectionChanged(object sender, AreaSelectionEventArgs args)
		{
		}
		public void OnAreaSelectionFinish(object sender, AreaSelectionEventArgs args)
		{
		}
		public void OnAreaSelectionCancel(object sender, AreaSelectionEventArgs args)
		{
		}
	}
}
