/*
 * Describes the average calculator block type as static descriptors: one numeric input, one
 * numeric output and the properties that configure the averaging. The static constructor registers
 * four of the properties, choosing between a sample count and a constant, resetting on output, and
 * a starting value, together with the two ports in one BlockType. The factory and the design-time
 * block read Type and the descriptors from here. ConstantValue is defined but left out of the
 * registered list; the design-time block adds an instance of it only when the DoubleConstant mode
 * is chosen.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static class AverageCalculatorBlock
	{
		/// <summary>
		/// Standard block type
		/// </summary>
		public static readonly IBlockType Type;

		/// <summary>
		/// The value input and the average output.
		/// </summary>
		public static readonly DoublePortDescriptor Input = new DoublePortDescriptor("9750f06c510c4b35ea3e6a518d8c70b8", "daa7152f3772ad410497f86c2cbc8e24", PortDirection.In, AllowedPortModes.Both, null, 1, 1);

		/// <summary>
		/// The output accepts only the Active mode, while the input above accepts both modes.
		/// </summary>
		public static readonly DoublePortDescriptor Output = new DoublePortDescriptor("0806a98af3225ce968331f730dcb9b28", "61d830af0f64136d200a65d5bdd9624c", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);

		public static readonly DoubleBlockPropertyDescriptor InitialValue =
			new DoubleBlockPropertyDescriptor(
				"9475c9c3336084b84d7834eec6ff0d14",
				"e07c606e01685b6dcfadbf94f476d210",
				0,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"c4b06c34e52527eab307dd150ad91bb6");

		public static readonly BoolBlockPropertyDescriptor ResetOnOutput =
			new BoolBlockPropertyDescriptor(
				"19386a039a491f1e89e000a03d1ab8d7",
				"0681f6fa2ae74290ed54602124aacd8d",
				false,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"6cc09e178136cb45bae6fa9cf73ba057");

		/// <summary>
		/// The default InputCount means a new block shows SampleCount, not ConstantValue, once the
		/// design-time block rebuilds its property list.
		/// </summary>
		public static readonly EnumBlockPropertyDescriptor<AverageCalculationMode> CalculationMode =
			new EnumBlockPropertyDescriptor<AverageCalculationMode>(
				"6e6f6289f7c72d7603800d1c06caff07",
				"56734002395b184e368faa3b53143d0a",
				AverageCalculationMode.InputCount,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"28a745514390ce2731bcc996d145367b");

		/// <summary>
		/// Default of 15. It appears on a block only in DoubleConstant mode, and is created on
		/// demand by the design-time block.
		/// </summary>
		public static readonly Int64BlockPropertyDescriptor ConstantValue =
			new Int64BlockPropertyDescriptor(
				"dfc7ab6b79c11c0245fea48e9fcf40da",
				"a33708ff026aca75556a8a3ffb743817",
				15,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"ec9826e1f72a7b9295b47971397b3e46");

		/// <summary>
		/// Default of 5 samples. The static constructor limits the allowed range.
		/// </summary>
		public static readonly Int64BlockPropertyDescriptor SampleCount =
			new Int64BlockPropertyDescriptor(
				"e58a4601ea239c44d823127f1fd07677",
				"67a2156ecf83e04fa970872c1afd2c24",
				5,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"b26212474c7f9de841c297214b3ca299");

		/// <summary>
		/// Static field initializers run in textual order before this body, so every descriptor
		/// referenced below is already constructed.
		/// </summary>
		static AverageCalculatorBlock()
		{
			IPortDescriptor[] portDescriptors =
				{
					Input,
					Output
				};

			BlockPropertyDescriptor[] propertyDescriptors =
				{
					CalculationMode,
					ResetOnOutput,
					SampleCount,
					InitialValue
				};

			// The property order here is the order the design-time block relies on when it keeps
			// the first three entries of its property list.
			Type = new BlockType("0806a98af3225ce968331f730dcb9b28", "61d830af0f64136d200a65d5bdd9624c", false, portDescriptors, propertyDescriptors);

			// Limits SampleCount to 1 through int.MaxValue, cast to long to match the Int64
			// descriptor, so a count of zero or a negative count is out of range.
			SampleCount.AddAttributes(new BlockPropertyValueRangeAttribute(1L, (long)int.MaxValue));
		}
	}
}
