/*
 * Builds double variable runtime blocks and owns the editable value cache they share. Setting Name
 * replaces that cache: any existing cache is written to disk and unregistered before a new one is
 * created under the new name. CreateRuntimeBlock passes whatever cache is current at that moment,
 * so blocks created earlier keep their old instance.
 */
using System;

using SympholightCore.AppConfiguration;
using SympholightCore.Cache.ValueBlock;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace Torverex.App.SympholightCore.Workflow.Block.Variables
{
	/// <summary>
	/// Block to save a double value inside a block
	/// </summary>
	sealed class DoubleVariableFactory : RuntimeBlockFactory
	{
		readonly CoreLifetimeManager mProjectLifetime;
		string mName;
		public ValueBlockEditableCache ValueBlockEditableCache { get; private set; }

		#region Constructors
		/// <summary>
		/// Standard public constructor
		/// </summary>
		public DoubleVariableFactory(CoreLifetimeManager projectLifetime) : base(DoubleVariableBlock.Type)
		{
			mProjectLifetime = projectLifetime;
		}
		#endregion

		#region properties
		public string Name
		{
			get => mName;
			set
			{
				// Assigning the same name again does nothing, so the cache is not recreated.
				if (value == mName)
				{
					return;
				}
				mName = value;

				// The old cache is written to disk before it is unregistered, so values stored
				// under the old name are kept.
				if (ValueBlockEditableCache != null)
				{
					ValueBlockEditableCache.WriteToDisk();
					mProjectLifetime.CacheManager.UnRegisterCache(ValueBlockEditableCache);
					ValueBlockEditableCache = null;
				}

				ValueBlockEditableCache = new ValueBlockEditableCache(mProjectLifetime.CacheManager, mName);
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// ValueBlockEditableCache stays null until Name is first set, so blocks created before
		/// that get a null cache.
		/// </summary>
		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid designTimeId, object eventId, WorkflowScheduleModes scheduleMode, Guid designTimeBlockId)
		{
			return new DoubleVariableRuntimeBlock(owner, notifyInitialized, designTimeId, eventId, scheduleMode, designTimeBlockId, ValueBlockEditableCache);
		}

		#endregion
	}
}
