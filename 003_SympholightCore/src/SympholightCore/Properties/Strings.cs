namespace SympholightCore.Properties {
	using System;

	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Strings {

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Strings() {
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("SympholightCore.Properties.Strings", typeof(Strings).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripting assembly could not be created in the temporary folder.
		/// </summary>
		internal static string ScriptManagerUnableToRenameDLL {
			get {
				return ResourceManager.GetString("ScriptManagerUnableToRenameDLL", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripting assembly could not be loaded from the temporary folder.
		/// </summary>
		internal static string ScriptManagerUnableToLoadScriptingDLLTemp {
			get {
				return ResourceManager.GetString("ScriptManagerUnableToLoadScriptingDLLTemp", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Compiling started {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageCompilingStarted {
			get {
				return ResourceManager.GetString("ScriptManagerMessageCompilingStarted", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Error in {0} ({1}), line {2}: {3}
		/// </summary>
		internal static string ErrorIn {
			get {
				return ResourceManager.GetString("ErrorIn", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Warning in {0} ({1}), line {2}: {3}
		/// </summary>
		internal static string WarningIn {
			get {
				return ResourceManager.GetString("WarningIn", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Compiling succeeded {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageCompilingSucceeded {
			get {
				return ResourceManager.GetString("ScriptManagerMessageCompilingSucceeded", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Test compiling failed {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageTestCompilingFailed {
			get {
				return ResourceManager.GetString("ScriptManagerMessageTestCompilingFailed", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Compiling failed {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageCompilingFailed {
			get {
				return ResourceManager.GetString("ScriptManagerMessageCompilingFailed", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Test compiling aborted {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageTestCompilingAborted {
			get {
				return ResourceManager.GetString("ScriptManagerMessageTestCompilingAborted", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Compiling aborted {0} {1}
		/// </summary>
		internal static string ScriptManagerMessageCompilingAborted {
			get {
				return ResourceManager.GetString("ScriptManagerMessageCompilingAborted", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Compiler error {0}: {1}
		/// </summary>
		internal static string CompilerError {
			get {
				return ResourceManager.GetString("CompilerError", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripts could not be compiled.
		/// </summary>
		internal static string ScriptManagerErrorDuringCompile {
			get {
				return ResourceManager.GetString("ScriptManagerErrorDuringCompile", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripts could not be test compiled.
		/// </summary>
		internal static string ScriptManagerErrorDuringTestCompile {
			get {
				return ResourceManager.GetString("ScriptManagerErrorDuringTestCompile", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripting assembly was created.
		/// </summary>
		internal static string ScriptManagerSuccessfullyRenamedDLL {
			get {
				return ResourceManager.GetString("ScriptManagerSuccessfullyRenamedDLL", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripting assembly could not be created.
		/// </summary>
		internal static string ScriptManagerUnableToRenameDLLShort {
			get {
				return ResourceManager.GetString("ScriptManagerUnableToRenameDLLShort", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The folder does not exist: 
		/// </summary>
		internal static string ScriptManagerErrorInvalidFolder {
			get {
				return ResourceManager.GetString("ScriptManagerErrorInvalidFolder", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The scripting assembly could not be loaded.
		/// </summary>
		internal static string ErrorTypeMemberCreate {
			get {
				return ResourceManager.GetString("ErrorTypeMemberCreate", resourceCulture);
			}
		}
	}
}
