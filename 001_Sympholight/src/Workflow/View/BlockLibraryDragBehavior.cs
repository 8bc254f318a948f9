using System;
using System.Windows;
using System.Windows.Interactivity;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.Workflow.View
{
	/// <summary>
	/// Provides Drag behavior for block library items.
	/// </summary>
	/// <seealso cref="System.Windows.Interactivity.Behavior{T}" />
	public class BlockLibraryDragBehavior : Behavior<FrameworkElement>
	{
		private Point startPoint;

		/// <summary>
		/// Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">An invalid or unexpected thread was used to make the assignment.</exception>
		protected override void OnAttached()
		{
			Window window = System.Windows.Application.Current.MainWindow;

			AssociatedObject.MouseLeftButtonDown += (sender, e) =>
			{
				if (AssociatedObject.DataContext is TreeNodeLeafItem)
				{
					// The TranslatePoint result is discarded; only the position taken from the
					// mouse event becomes the drag origin.
					AssociatedObject.TranslatePoint(default(Point), window);
					startPoint = e.GetPosition(window);
					AssociatedObject.CaptureMouse();
				}

				// A leaf item may also match here when it derives from TreeNodeItem, and then the
				// same start point and capture are set again.
				if (AssociatedObject.DataContext is TreeNodeItem)
				{
					AssociatedObject.TranslatePoint(default(Point), window);
					startPoint = e.GetPosition(window);
					AssociatedObject.CaptureMouse();
				}

				// Marking the press handled keeps parent controls from acting on it even when no
				// capture was taken.
				e.Handled = true;
			};

			AssociatedObject.MouseLeftButtonUp += (sender, e) => { AssociatedObject.ReleaseMouseCapture(); };

			AssociatedObject.MouseMove += (sender, e) =>
			{
				if (AssociatedObject.IsMouseCaptured)
				{
					// Measured in main window coordinates, the same frame as the start point.
					Vector diff = startPoint - e.GetPosition(window);
					// The drag begins only after the pointer moves past the system drag threshold
					// on either axis, so a plain click does not start one.
					if (SystemParameters.MinimumHorizontalDragDistance < Math.Abs(diff.X) || SystemParameters.MinimumVerticalDragDistance < Math.Abs(diff.Y))
					{
						// DoDragDrop blocks until the drop ends; the payload is the item's
						// DataContext under the library's drag format key.
						DragDrop.DoDragDrop(AssociatedObject, new DataObject(NewBlockLibraryViewModel.DragDropNodePath, AssociatedObject.DataContext), DragDropEffects.Move);
					}
				}

				e.Handled = true;
			};
		}
	}
}
