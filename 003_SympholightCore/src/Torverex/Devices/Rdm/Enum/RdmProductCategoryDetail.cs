namespace Torverex.Devices.Rdm.Enum
{
	/// <summary>
	/// A product detail of an RDM device (PRODUCT_DETAIL_ID_LIST, ANSI E1.20 table A-6), as the
	/// device reports it in two bytes.
	/// </summary>
	public enum RdmProductCategoryDetail : ushort
	{
	}
}
