/*
 * Declares two internal attribute types in framework namespaces: one stores an integer ref safety
 * rules version on a module, and the other marks types as embedded.
 */
using System;

#pragma warning disable 1591

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	[Microsoft.CodeAnalysis.Embedded]
	internal sealed class RefSafetyRulesAttribute : Attribute {
		public readonly int Version;
		/// <summary>
		/// Copies the constructor argument into the readonly Version field; AllowMultiple = false
		/// allows one such attribute per module.
		/// </summary>
		public RefSafetyRulesAttribute(int a) { Version = a; }
	}
}

namespace Microsoft.CodeAnalysis
{
	// Note: not public
	[Microsoft.CodeAnalysis.Embedded]
	internal sealed class EmbeddedAttribute : System.Attribute
	{
		public EmbeddedAttribute() { }
	}
}
