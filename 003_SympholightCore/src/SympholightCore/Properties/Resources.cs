namespace SympholightCore.Properties {

	/// <summary>
	/// The strongly typed resources (Resources.Designer.cs). This part is beside Resources.resx so
	/// that the build embeds the .resx under this class's name, the name its ResourceManager asks
	/// for.
	/// </summary>
	public partial class Resources {
	}
}
