namespace A {
	/// <summary>
	/// Template of the UI's index document, which leads to the UI root.
	/// </summary>
	internal class IndexRedirectTemplate : SympholightCore.Templates.TextTemplateBase {
		public string TransformText() {
			this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\"/>\r\n<meta http-equiv=\"refresh\" content=\"0; url=/ui/\"/>\r\n</head>\r\n");
			this.Write("<body><a href=\"/ui/\">SympholightCore</a></body>\r\n</html>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
