namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// The nullable-analysis attribute of newer frameworks, which .NET Framework 4.8 lacks.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
	internal sealed class DisallowNullAttribute : Attribute
	{
	}
}
