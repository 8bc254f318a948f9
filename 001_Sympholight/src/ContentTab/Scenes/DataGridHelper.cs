/*
 * Walks the WPF visual tree to find cells of a DataGrid. The child search is depth-first and
 * returns the first match. The parent search climbs until it finds a match or reaches the root.
 * Both cell lookups find the row container, and when the row's cells presenter has not been
 * generated they scroll and update layout to create it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Sympholight.ContentTab.Scenes
{
	public static class DataGridHelper
	{
		/// <summary>
		/// Pre-order, depth-first search: a child is tested before its own subtree, and default is
		/// returned when nothing matches.
		/// </summary>
		public static T GetVisualChild<T>(DependencyObject parent) where T : Visual
		{
			T val = default(T);
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				Visual visual = (Visual)VisualTreeHelper.GetChild(parent, i);
				if ((val = visual as T) == null)
				{
					val = GetVisualChild<T>(visual);
				}

				if (val != null)
				{
					break;
				}
			}
			return val;
		}

		/// <summary>
		/// Climbs one parent per call. At the root, GetParent yields null and the null check
		/// returns default.
		/// </summary>
		public static T GetVisualParent<T>(DependencyObject child) where T : Visual
		{
			if (child == null)
			{
				return default(T);
			}
			Visual visual = (Visual)VisualTreeHelper.GetParent(child);
			T result;
			if ((result = visual as T) == null)
			{
				result = GetVisualParent<T>(visual);
			}
			return result;
		}

		/// <summary>
		/// Returns null when the current row has no container, as happens for a virtualized row
		/// that is not shown.
		/// </summary>
		public static DataGridCell GetCurrentCell(this DataGrid grid)
		{
			DataGridRow dataGridRow = grid.ItemContainerGenerator.ContainerFromItem(grid.CurrentCell.Item) as DataGridRow;
			if (dataGridRow != null)
			{
				DataGridCellsPresenter val = GetVisualChild<DataGridCellsPresenter>(dataGridRow);
				if (val == null)
				{
					grid.ScrollIntoView(grid.CurrentCell.Item, grid.Columns[grid.CurrentColumn.DisplayIndex]);
					grid.UpdateLayout();
					val = GetVisualChild<DataGridCellsPresenter>(dataGridRow);
				}
				return (DataGridCell)val.ItemContainerGenerator.ContainerFromIndex(grid.CurrentColumn.DisplayIndex);
			}
			return null;
		}

		/// <summary>
		/// Returns the cell at the offset without changing the current cell. Both indices are
		/// clamped, so a row offset of -1 from row 0 stays on row 0.
		/// </summary>
		public static DataGridCell MoveToCell(this DataGrid grid, int columnOffset, int rowOffset)
		{
			int num = grid.Items.IndexOf(grid.CurrentCell.Item);
			if (num == -1)
			{
				return null;
			}
			int index = System.Math.Max(0, System.Math.Min(grid.Items.Count - 1, num + rowOffset));
			DataGridRow dataGridRow = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
			if (dataGridRow != null)
			{
				int num2 = System.Math.Max(0, System.Math.Min(grid.Columns.Count - 1, grid.CurrentColumn.DisplayIndex + columnOffset));
				DataGridCellsPresenter val = GetVisualChild<DataGridCellsPresenter>(dataGridRow);
				if (val == null)
				{
					grid.ScrollIntoView(grid.Items[index], grid.Columns[num2]);
					grid.UpdateLayout();
					val = GetVisualChild<DataGridCellsPresenter>(dataGridRow);
				}
				return (DataGridCell)val.ItemContainerGenerator.ContainerFromIndex(num2);
			}
			return null;
		}
	}
}
