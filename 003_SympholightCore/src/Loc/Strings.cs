namespace Loc {
	using System;

	/// <summary>
	///   A strongly-typed resource class for the texts of the core's browser pages (Strings.resx
	///   beside it).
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
					// The build names the embedded Strings.resx after its folder below the project
					// (".src.Loc.Strings"), so the name is looked up by its end.
					var assembly = typeof(Strings).Assembly;
					string baseName = "Loc.Strings";
					foreach (string name in assembly.GetManifestResourceNames()) {
						if (name.EndsWith("." + baseName + ".resources", StringComparison.Ordinal)) {
							baseName = name.Substring(0, name.Length - ".resources".Length);
						}
					}
					resourceMan = new global::System.Resources.ResourceManager(baseName, assembly);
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
		///   Looks up a localized string similar to sACN
		/// </summary>
		internal static string BrowserUiSacnText {
			get {
				return ResourceManager.GetString("BrowserUiSacnText", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to sacn
		/// </summary>
		internal static string BrowserUiSacnUrl {
			get {
				return ResourceManager.GetString("BrowserUiSacnUrl", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to requesteduri
		/// </summary>
		internal static string BrowserUiRequestedUri {
			get {
				return ResourceManager.GetString("BrowserUiRequestedUri", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to sacn
		/// </summary>
		internal static string BrowserUiSacnEnable {
			get {
				return ResourceManager.GetString("BrowserUiSacnEnable", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to sacn_optimization
		/// </summary>
		internal static string BrowserUiSacnNoOptimize {
			get {
				return ResourceManager.GetString("BrowserUiSacnNoOptimize", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to on
		/// </summary>
		internal static string BrowserUiOnValueText {
			get {
				return ResourceManager.GetString("BrowserUiOnValueText", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The sACN settings were applied.
		/// </summary>
		internal static string BrowserUiSacnResponseOk {
			get {
				return ResourceManager.GetString("BrowserUiSacnResponseOk", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The sACN settings could not be saved.
		/// </summary>
		internal static string BrowserUiSacnMessage {
			get {
				return ResourceManager.GetString("BrowserUiSacnMessage", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Failed to save the sACN settings.
		/// </summary>
		internal static string BrowserUiSacnLogMessage {
			get {
				return ResourceManager.GetString("BrowserUiSacnLogMessage", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to {0}.html
		/// </summary>
		internal static string BrowserUiPageFilenameFormat {
			get {
				return ResourceManager.GetString("BrowserUiPageFilenameFormat", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Settings.xml
		/// </summary>
		internal static string BrowserUiNetworkSslSettingsFilename {
			get {
				return ResourceManager.GetString("BrowserUiNetworkSslSettingsFilename", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to LogRepository
		/// </summary>
		internal static string LogRepositoryName {
			get {
				return ResourceManager.GetString("LogRepositoryName", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to HttpServer
		/// </summary>
		internal static string HttpServerLoggerName {
			get {
				return ResourceManager.GetString("HttpServerLoggerName", resourceCulture);
			}
		}
	}
}
