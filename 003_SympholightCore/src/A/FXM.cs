namespace A
{
	/// <summary>
	/// Identifiers and texts of the template's inner input and output blocks (SetEventBlock and
	/// GetEventBlock). The product's own are in no file; the identifiers here are this tree's own,
	/// the ones its template blocks were saved with (types TemplateInput and TemplateOutput, ports
	/// Data and Event).
	/// </summary>
	internal static partial class FXM
	{
		public const string knc = "TemplateOutput";
		public const string knh = "Data";
		public const string kni = "Data";
		public const string knj = "Event";
		public const string knk = "Event";
		public const string knl = "DisplayName";
		public const string knm = "TemplateInput";
		public const string kns = "Event";
		public const string knt = "Event";
		public const string knu = "DisplayName";
		public const string knv = "InputType";
		public const string knw = "Input type";
		public const string knx = "Whether the template takes the value at a port or as a property.";
		public const string kny = "PortMode";
		public const string knz = "Port mode";
		public const string kno = "The modes the template's port allows.";
		public const string knp = "PortType";
		public const string knq = "Port type";
		public const string knr = "Whether the template's port carries data or events.";
	}
}
