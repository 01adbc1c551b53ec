namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml
{
	/// <summary>
	/// Constants representing used xml file identifiers.
	/// </summary>
	public static class XmlConstants
	{
		/// <summary>
		/// Parameter set root tag.
		/// </summary>
		public const string ParameterSetTag = "parameterset";

		/// <summary>
		/// Door control identifier.
		/// </summary>
		public const string DoorControlTag = "doorcontrol";

		/// <summary>
		/// Dock leveller identifier.
		/// </summary>
		public const string DockLevellerTag = "dockleveller";

		/// <summary>
		/// Menu tag.
		/// </summary>
		public const string MenuTag = "menu";

		/// <summary>
		/// Parameter tag.
		/// </summary>
		public const string ParameterTag = "parameter";

		/// <summary>
		/// Value attribute.
		/// </summary>
		public const string ValueAttribute = "value";

		/// <summary>
		/// Text attribute.
		/// </summary>
		public const string TextAttribute = "text";

		/// <summary>
		/// Type attribute.
		/// </summary>
		public const string TypeAttribute = "type";

		/// <summary>
		/// Schema attribute.
		/// </summary>
		public const string SchemaAttribute = "noNamespaceSchemaLocation";

		/// <summary>
		/// Prefix for element namespace.
		/// </summary>
		public const string NamespacePrefix = "xsi";

		/// <summary>
		/// The menu number for functional menus.
		/// </summary>
		public const byte FunctionalMenuNumber = 0x63;
	}
}
