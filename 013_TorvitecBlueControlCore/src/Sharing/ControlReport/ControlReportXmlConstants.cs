namespace Torvitec.BlueControl.Core.Sharing.ControlReport
{
	/// <summary>
	/// Xml tags and attributes regarding the static control report template.
	/// </summary>
	public static class ControlReportXmlConstants
	{
		/// <summary>
		/// Element and attribute names used when writing the control report html. They must match
		/// the html template and the style sheet classes.
		/// </summary>
		public const string HtmlElement = "html";

		public const string HeadElement = "head";

		public const string BodyElement = "body";

		public const string MetaElement = "meta";

		public const string StyleElement = "style";

		public const string DivElement = "div";

		/// <summary>
		/// Sections use h3 headers.
		/// </summary>
		public const string HeaderElement = "h3";

		public const string HorizontalRuleElement = "hr";

		public const string ParagraphElement = "p";

		public const string LineBreakElement = "br";

		public const string BoldElement = "b";

		/// <summary>Button tag element.</summary>
		public const string ButtonElement = "button";

		/// <summary>Table tag element.</summary>
		public const string TableElement = "table";

		/// <summary>Table row element.</summary>
		public const string TableRowElement = "tr";

		/// <summary>Table header element.</summary>
		public const string TableHeaderElement = "th";

		/// <summary>Table data/column element.</summary>
		public const string TableDataElement = "td";

		/// <summary>
		/// Script element; its charset is set with CharsetAttribute.
		/// </summary>
		public const string ScriptElement = "script";

		/// <summary>Tag name attribute.</summary>
		public const string NameAttribute = "name";

		/// <summary>Tag content attribute.</summary>
		public const string ContentAttribute = "content";

		/// <summary>Tag class attribute.</summary>
		public const string ClassAttribute = "class";

		/// <summary>Tag id attribute.</summary>
		public const string IdAttribute = "id";

		/// <summary>Button tag onclick attribute.</summary>
		public const string OnClickAttribute = "onclick";

		/// <summary>Script charset.</summary>
		public const string CharsetAttribute = "charset";
	}
}
