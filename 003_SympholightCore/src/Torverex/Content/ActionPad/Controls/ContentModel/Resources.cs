namespace Torverex.Content.ActionPad.Controls.ContentModel {
	using System;

	/// <summary>
	///   A strongly-typed resource class for the descriptions of the ActionPad content classes
	///   and their properties (Resources.resx beside it).
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources {

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources() {
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					// The build names the embedded Resources.resx after its folder below the
					// project, so the name is looked up by its end.
					var assembly = typeof(Resources).Assembly;
					string baseName = "Torverex.Content.ActionPad.Controls.ContentModel.Resources";
					foreach (string name in assembly.GetManifestResourceNames()) {
						if (name.EndsWith(".ActionPad.Controls.ContentModel.Resources.resources", StringComparison.Ordinal)) {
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
		///   Looks up a localized string similar to A text shown on an ActionPad tab.
		/// </summary>
		internal static string ApLabel_Class_Description {
			get {
				return ResourceManager.GetString("ApLabel_Class_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The background of the label.
		/// </summary>
		internal static string ApLabel_PropertyBackground_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyBackground_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Whether the text is bold.
		/// </summary>
		internal static string ApLabel_PropertyBold_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyBold_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The color of the label&#x27;s border.
		/// </summary>
		internal static string ApLabel_PropertyBorderColor_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyBorderColor_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Whether text that does not fit ends in an ellipsis.
		/// </summary>
		internal static string ApLabel_PropertyEllipsis_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyEllipsis_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The size of the text.
		/// </summary>
		internal static string ApLabel_PropertyFontSize_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyFontSize_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The font of the text.
		/// </summary>
		internal static string ApLabel_PropertyFont_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyFont_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Whether the text is italic.
		/// </summary>
		internal static string ApLabel_PropertyItalic_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyItalic_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Whether the text stays on one line or wraps.
		/// </summary>
		internal static string ApLabel_PropertyLineFormat_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyLineFormat_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The shape of the label.
		/// </summary>
		internal static string ApLabel_PropertyShape_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyShape_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The color of the text.
		/// </summary>
		internal static string ApLabel_PropertyTextColor_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyTextColor_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The horizontal alignment of the text.
		/// </summary>
		internal static string ApLabel_PropertyTextHAlign_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyTextHAlign_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The space between the text and the label&#x27;s edge.
		/// </summary>
		internal static string ApLabel_PropertyTextPadding_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyTextPadding_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The vertical alignment of the text.
		/// </summary>
		internal static string ApLabel_PropertyTextVAlign_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyTextVAlign_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The text of the label.
		/// </summary>
		internal static string ApLabel_PropertyText_Description {
			get {
				return ResourceManager.GetString("ApLabel_PropertyText_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to A tab of an ActionPad holding controls.
		/// </summary>
		internal static string ApTabList_Class_Description {
			get {
				return ResourceManager.GetString("ApTabList_Class_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The horizontal alignment of the background image.
		/// </summary>
		internal static string ApTab_PropertyBackgroundImageHAlign_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyBackgroundImageHAlign_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to How the background image fills the tab.
		/// </summary>
		internal static string ApTab_PropertyBackgroundImageStyle_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyBackgroundImageStyle_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The vertical alignment of the background image.
		/// </summary>
		internal static string ApTab_PropertyBackgroundImageVAlign_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyBackgroundImageVAlign_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The image behind the tab&#x27;s controls.
		/// </summary>
		internal static string ApTab_PropertyBackgroundImage_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyBackgroundImage_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The background of the tab.
		/// </summary>
		internal static string ApTab_PropertyBackground_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyBackground_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The icon shown with the tab&#x27;s name.
		/// </summary>
		internal static string ApTab_PropertyPageIcon_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyPageIcon_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The color of the tab&#x27;s name.
		/// </summary>
		internal static string ApTab_PropertyTextColor_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyTextColor_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The name of the tab.
		/// </summary>
		internal static string ApTab_PropertyText_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyText_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The size of the tab when the work area is custom.
		/// </summary>
		internal static string ApTab_PropertyWorkAreaCustom_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyWorkAreaCustom_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The size of the tab.
		/// </summary>
		internal static string ApTab_PropertyWorkArea_Description {
			get {
				return ResourceManager.GetString("ApTab_PropertyWorkArea_Description", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad colour picker.
		/// </summary>
		internal static string ApColorPickerBlockDescription {
			get {
				return ResourceManager.GetString("ApColorPickerBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Selects the pages of an ActionPad.
		/// </summary>
		internal static string ApContentBlockDescription {
			get {
				return ResourceManager.GetString("ApContentBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad web frame.
		/// </summary>
		internal static string ApIFrameBlockDescription {
			get {
				return ResourceManager.GetString("ApIFrameBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad image.
		/// </summary>
		internal static string ApImageBlockDescription {
			get {
				return ResourceManager.GetString("ApImageBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad label.
		/// </summary>
		internal static string ApLabelBlockDescription {
			get {
				return ResourceManager.GetString("ApLabelBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad slider.
		/// </summary>
		internal static string ApSliderBlockDescription {
			get {
				return ResourceManager.GetString("ApSliderBlockDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Controls an ActionPad toggle button.
		/// </summary>
		internal static string ApToggleButtonBlockDescription {
			get {
				return ResourceManager.GetString("ApToggleButtonBlockDescription", resourceCulture);
			}
		}
	}
}
