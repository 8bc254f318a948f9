/*
 * Design-time data port that accepts only a descriptor listing exactly one data type; any other
 * count throws ArgumentException during construction.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class XNX : DesignTimeDataPort, MNX, IDesignTimeDataPort, IDesignTimePort, IInterchangeableInputContent, IDesignTimeDataTypeChangable
	{
		public XNX(DataPortDescriptor descriptor, IDesignTimeBlock owner)
			: base(descriptor, owner)
		{
			if (descriptor.DataTypes.Length != 1)
			{
				throw new ArgumentException(UPJ.E(9592));
			}
		}
	}
}
