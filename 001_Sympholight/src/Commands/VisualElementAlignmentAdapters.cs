/*
 * Adapts workflow block view models, and a selection of them, to the visual element alignment
 * interfaces in two dimensions, with every Z member reading 0. The element adapter reads centers
 * and sizes from a block's X, Y and Size. The selection adapter builds one bounding box that
 * covers all selected elements, and BoundingBoxAdapter exposes that box's edges and center. New
 * positions come back through ExecuteAlignment, which wraps them with the stored block ids and
 * sizes in a MoveWorkflowBlocksCommand and records it with the command manager.
 */
using System;
using System.Linq;
using Torverex.Base.Collections;
using Sympholight.Commands.Workflow;
using Sympholight.Common.VisualElementAlignment;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Commands
{
	/// <summary>
	/// Wraps <see cref="BlockViewModel"/> object to export it to the <see cref="IVisualElement"/> interface.
	/// </summary>
	internal sealed class BlockViewModelVisualElementAdapter : IVisualElement
	{
		private readonly BlockViewModel _blockViewModel;

		public BlockViewModelVisualElementAdapter(BlockViewModel blockViewModel)
		{
			_blockViewModel = blockViewModel;
		}

		public double PosXCenter
		{
			// The center is the left edge plus half the width; for example, X 100 and width 40
			// give 120.
			get { return _blockViewModel.X + (_blockViewModel.Size.Width / 2.0); }
			set { _blockViewModel.X = value; }
		}

		public double PosYCenter
		{
			get { return _blockViewModel.Y + (_blockViewModel.Size.Height / 2.0); }
			set { _blockViewModel.Y = value; }
		}

		public double PosZCenter
		{
			// Blocks are flat, so the depth center reads 0 and writes to it are dropped.
			get { return 0.0; }
			set { }
		}

		public double SizeX
		{
			get { return _blockViewModel.Size.Width; }
		}

		public double SizeY
		{
			get { return _blockViewModel.Size.Height; }
		}

		public double SizeZ
		{
			get { return 0.0; }
		}
	}

	/// <summary>
	/// Wraps a set of selected objects to export it to the <see cref="ISelectionGroup"/> interface.
	/// </summary>
	internal sealed class WorkflowModelBlockViewModelSelectionAdapter : ISelectionGroup
	{
		private readonly IDesignTimeWorkflowModel _model;
		private readonly ICommandManager _commandManager;
		private readonly CommandManager.FocusDelegate _focusElement;
		/// <summary>
		/// The selected elements and the block id and size arrays go unchanged to the move command
		/// together with the position arrays, so they are expected to line up by index.
		/// </summary>
		private readonly ReadOnlyArray<IVisualElement> _selectedViewModelPairs;
		private readonly Guid[] _referencedBlockIds;
		private readonly double[] _referencedBlockSizeX;
		private readonly double[] _referencedBlockSizeY;

		public WorkflowModelBlockViewModelSelectionAdapter(IVisualElement[] selectedViewModelPairs, Guid[] referencedBlockIds, double[] referencedBlockSizeX, double[] referencedBlockSizeY, IDesignTimeWorkflowModel model, ICommandManager commandManager, CommandManager.FocusDelegate focusElement)
		{
			_selectedViewModelPairs = new ReadOnlyArray<IVisualElement>(selectedViewModelPairs);
			_referencedBlockIds = referencedBlockIds;
			_referencedBlockSizeX = referencedBlockSizeX;
			_referencedBlockSizeY = referencedBlockSizeY;
			_model = model;
			_commandManager = commandManager;
			_focusElement = focusElement;
		}

		/// <summary>
		/// The box's left and top are the smallest element left and top edges. Its width and height
		/// reach from there to the farthest right and bottom edges. An empty selection makes Min
		/// throw InvalidOperationException.
		/// </summary>
		public IBoundingBox GetBoundingBox()
		{
			// Initialize
			var posXCenters = new double[_selectedViewModelPairs.Length];
			var posYCenters = new double[_selectedViewModelPairs.Length];
			var minXs = new double[_selectedViewModelPairs.Length];
			var minYs = new double[_selectedViewModelPairs.Length];
			var sizeXs = new double[_selectedViewModelPairs.Length];
			var sizeYs = new double[_selectedViewModelPairs.Length];

			// Retrieve a list of each element's properties
			for (var i = 0; i < _selectedViewModelPairs.Length; i++)
			{
				posXCenters[i] = _selectedViewModelPairs[i].PosXCenter;
				posYCenters[i] = _selectedViewModelPairs[i].PosYCenter;
				minXs[i] = _selectedViewModelPairs[i].PosXCenter - _selectedViewModelPairs[i].SizeX / 2;
				minYs[i] = _selectedViewModelPairs[i].PosYCenter - _selectedViewModelPairs[i].SizeY / 2;

				// Here sizeXs receives each element's height and sizeYs its width. The call below
				// passes them crosswise, so FindSizeX still gets widths and FindSizeY gets
				// heights.
				sizeXs[i] = _selectedViewModelPairs[i].SizeY;
				sizeYs[i] = _selectedViewModelPairs[i].SizeX;
			}

			var minX = minXs.Min();
			var minY = minYs.Min();

			return new BoundingBoxAdapter(minX, minY, FindSizeX(minXs, sizeYs), FindSizeY(minYs, sizeXs));
		}

		public ReadOnlyArray<IVisualElement> GetSelectedElements()
		{
			return _selectedViewModelPairs;
		}

		public void ExecuteAlignment(double[] posX, double[] posY, double[] posZ)
		{
			var moveCommand = new MoveWorkflowBlocksCommand(_model, _referencedBlockIds, posX, posY, _referencedBlockSizeX, _referencedBlockSizeY, _focusElement);
			_commandManager.RecordCommand(moveCommand);
		}

		public void ExecuteAlignment(int[] indices, double[] posX, double[] posY, double[] posZ)
		{
			// This overload gives the command an index array along with the full id and size
			// arrays.
			var moveCommand = new MoveWorkflowBlocksCommand(_model, indices, _referencedBlockIds, posX, posY, _referencedBlockSizeX, _referencedBlockSizeY, _focusElement);
			_commandManager.RecordCommand(moveCommand);
		}

		/// <summary>
		/// The width is the largest right edge (left plus size) minus the smallest left edge. For
		/// example, lefts 10 and 50 with widths 20 and 30 give right edges 30 and 80, so the result
		/// is 80 - 10 = 70.
		/// </summary>
		private static double FindSizeX(double[] minXs, double[] sizeXs)
		{
			var sum = new double[sizeXs.Length];
			var sumMax = 0.0;
			for (var i = 0; i < sum.Length; ++i)
			{
				sum[i] = minXs[i] + sizeXs[i];
				if (sum[i] >= sumMax)
				{
					sumMax = sum[i];
				}
			}
			return sumMax - minXs.Min();
		}

		private static double FindSizeY(double[] minYs, double[] sizeYs)
		{
			var sum = new double[sizeYs.Length];
			var sumMax = 0.0;
			for (var i = 0; i < sum.Length; ++i)
			{
				sum[i] = minYs[i] + sizeYs[i];
				if (sum[i] >= sumMax)
				{
					sumMax = sum[i];
				}
			}
			return sumMax - minYs.Min();
		}
	}

	/// <summary>
	/// Wraps a Bounding Box (four double values) into an object implementing the <see cref="IBoundingBox"/> interface.
	/// </summary>
	internal sealed class BoundingBoxAdapter : IBoundingBox
	{
		private readonly double _left;
		private readonly double _top;
		private readonly double _sizeX;
		private readonly double _sizeY;

		public BoundingBoxAdapter(double left, double top, double w, double h)
		{
			_left = left;
			_top = top;
			_sizeX = w;
			_sizeY = h;
		}

		/// <summary>
		/// The center is derived from the stored left edge and width, so a box at left 10 with
		/// width 70 has center 45.
		/// </summary>
		public double CenterX
		{
			get { return Left + SizeX / 2.0; }
		}

		public double CenterY
		{
			get { return Top + SizeY / 2.0; }
		}

		public double CenterZ
		{
			get { return 0.0; }
		}

		public double Right
		{
			get { return Left + SizeX; }
		}

		public double Bottom
		{
			get { return Top + SizeY; }
		}

		public double Back
		{
			get { return 0.0; }
		}

		public double Left
		{
			get { return _left; }
		}

		public double Top
		{
			get { return _top; }
		}

		public double Front
		{
			get { return 0.0; }
		}

		public double SizeX
		{
			get { return _sizeX; }
		}

		public double SizeY
		{
			get { return _sizeY; }
		}

		public double SizeZ
		{
			get { return 0.0; }
		}
	}
}
