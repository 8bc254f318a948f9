/*
 * Holds copied workflow content as three lists of persistent blocks, templates and connections.
 * Callers fill and read these lists directly through the properties that return them.
 */
using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace A
{
	internal sealed class WorkflowClipboardData
	{
		private readonly List<PersistentWorkflowBlock> blocks;
		private readonly List<IPersistentWorkflowTemplate> templates;
		private readonly List<PersistentWorkflowConnection> connections;

		public WorkflowClipboardData()
		{
			this.blocks = new List<PersistentWorkflowBlock>();
			this.templates = new List<IPersistentWorkflowTemplate>();
			this.connections = new List<PersistentWorkflowConnection>();
		}

		/// <summary>
		/// The copy constructor builds new lists, so adding to or clearing one instance does not
		/// affect the other, but both instances share the element objects.
		/// </summary>
		public WorkflowClipboardData(WorkflowClipboardData source)
		{
			this.blocks = new List<PersistentWorkflowBlock>(source.Blocks);
			this.templates = new List<IPersistentWorkflowTemplate>(source.Templates);
			this.connections = new List<PersistentWorkflowConnection>(source.Connections);
		}

		public List<PersistentWorkflowBlock> Blocks
		{
			get
			{
				return this.blocks;
			}
		}

		public List<IPersistentWorkflowTemplate> Templates
		{
			get
			{
				return this.templates;
			}
		}

		public List<PersistentWorkflowConnection> Connections
		{
			get
			{
				return this.connections;
			}
		}

		/// <summary>
		/// Counts blocks and templates only. Connections are not included, so data that holds only
		/// connections reports zero.
		/// </summary>
		public int ItemCount
		{
			get
			{
				return this.Blocks.Count + this.Templates.Count;
			}
		}

		/// <summary>
		/// Starts from one OF.IQ-derived result and switches to another at the first block whose
		/// Type matches either of two MF.IQ strings. The loop bounds and both results come from
		/// these lookups. With no blocks, the starting result is returned.
		/// </summary>
		public bool BlockTypeCheckResult
		{
			get
			{
				bool result = A.OF.IQ(92563) != 0;
				for (int i = A.OF.IQ(92567); i < this.Blocks.Count; i += A.OF.IQ(92575))
				{
					if (this.Blocks[i].Type == A.MF.IQ(61183) || this.Blocks[i].Type == A.MF.IQ(61210))
					{
						result = (A.OF.IQ(92571) != 0);
						break;
					}
				}
				return result;
			}
		}

		public void Clear()
		{
			this.Blocks.Clear();
			this.Templates.Clear();
			this.Connections.Clear();
		}
	}
}
