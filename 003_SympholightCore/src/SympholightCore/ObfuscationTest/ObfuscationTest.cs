/*
 * Declares three public classes that each hold one private member: a bool field, an empty method,
 * and a bool property backed by its own field. Nothing in the file creates these classes or reads
 * or calls their members. The SuppressMessage attributes silence the code-analysis rules that
 * would otherwise flag unused fields, uncalled private code and uninstantiated classes.
 */
namespace SympholightCore.ObfuscationTest
{
	/// <summary>
	/// Various fields and properties to test Obfuscation
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "blargle")]
	public class ObfuscatedField
	{
		/// <summary>
		/// Field to test obfuscation on
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "blargle")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "blargle")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "blargle")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "blargle")]
		private bool privateField;
	}

	/// <summary>
	/// Method to desobfuscate
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "blargle")]
	public class ObfuscatedMethod
	{
		/// <summary>
		/// The body is empty and nothing in this class calls it, so CA1811 is suppressed to keep
		/// the analyzer from reporting it as uncalled private code.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "blargle")]
		private void PrivateMethod() { }
	}

	/// <summary>
	/// Another type to test deobfuscation
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "blargle")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "blargle")]
	public class ObfuscatedProperty
	{
		/// <summary>
		/// Field to test deobfuscation
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "blargle")]
		private bool privateProperty;

		/// <summary>
		/// Property to test Deobfuscation
		/// </summary>
		private bool PrivateProperty
		{
			// Returns the backing field unchanged. The property is private, so only code inside
			// this class can reach it by normal access, and nothing here does.
			get { return this.privateProperty; }
			// Writes straight to the backing field without validation, so the getter always
			// returns the last value set, or false before any set.
			set { this.privateProperty = value; }
		}
	}

}
