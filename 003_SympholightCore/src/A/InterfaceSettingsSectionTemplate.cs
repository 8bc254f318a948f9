namespace A {
	/// <summary>
	/// Template of a UI page section showing the dimming and sACN interface settings.
	/// </summary>
	internal class InterfaceSettingsSectionTemplate : PageSectionTemplate {
		private readonly object disabled;
		private readonly object ignore;
		private readonly object sacnLocalInterface;
		private readonly object error;
		private readonly object info;

		public InterfaceSettingsSectionTemplate(object disabled, object ignore, object sacnLocalInterface, object error, object info) {
			this.disabled = disabled;
			this.ignore = ignore;
			this.sacnLocalInterface = sacnLocalInterface;
			this.error = error;
			this.info = info;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			this.WriteValues("disabled", this.disabled, "ignore", this.ignore, "sacnLocalInterface", this.sacnLocalInterface);
			return this.GenerationEnvironment.ToString();
		}
	}
}
