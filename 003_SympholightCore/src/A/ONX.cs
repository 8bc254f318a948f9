/*
 * Property descriptor mapping design-time content objects to runtime ones; it keeps the PBX data
 * type it was given, passes no initial value to the base and allows no extra data types.
 */
using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class ONX : BlockPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject>
	{
		private readonly PBX type;

		public PBX Type => type;

		public ONX(string identifier, string displayName, PBX type, WorkflowPropertyAccess access, string description, string category)
			: base(identifier, displayName, type, null, access, description, category, Array.Empty<IBlockDataType>())
		{
			this.type = type;
		}
	}
}
