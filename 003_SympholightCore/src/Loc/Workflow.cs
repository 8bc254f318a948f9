namespace Loc {
	/// <summary>
	///   The texts of the workflow blocks. Their table is not in this source tree: each text is
	///   its key.
	/// </summary>
	internal static class Workflow {
		internal static string modbus_blockDescription_Send => nameof(modbus_blockDescription_Send);

		internal static string modbus_blockDescription_Receive => nameof(modbus_blockDescription_Receive);

		internal static string modbus_portDescription_ReceiveListOfValues => nameof(modbus_portDescription_ReceiveListOfValues);

		internal static string blocksCategories_group_IO_Buston_Devices_name => nameof(blocksCategories_group_IO_Buston_Devices_name);

		internal static class module_BlocksCategories {
			internal static string blocksCategory_generic_name => nameof(blocksCategory_generic_name);

			internal static string blocksCategory_generic_GeneralPurpose_ActionsAndData_Mqtt_Send_name => nameof(blocksCategory_generic_GeneralPurpose_ActionsAndData_Mqtt_Send_name);
		}
	}
}
