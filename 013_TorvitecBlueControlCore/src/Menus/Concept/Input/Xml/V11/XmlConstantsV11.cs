namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V11
{
	/// <summary>
	/// Tag and attribute names of the version 1.1 schema. Apart from initial_startup they equal
	/// version 1.0, so changing one set without the other lets the parsers diverge.
	/// </summary>
	public static class XmlConstantsV11
	{
		public const string ConditionGroupTag = "conditiongroup";

		public const string ConditionTag = "condition";

		/// <summary>
		/// List tag.
		/// </summary>
		public const string ListTag = "list";

		/// <summary>
		/// List with functional parameters tag.
		/// </summary>
		public const string FunctionalListTag = "functionalList";

		public const string MatchTag = "matches";

		public const string NumericMenuTag = "numericGroup";

		public const string NumericConstraintsTag = "numeric";

		public const string ParameterGroupTag = "parametergroup";

		public const string RangeTag = "range";

		public const string SystemTimeTag = "systemtime";

		public const string TimeTag = "time";

		public const string NotTag = "not";

		/// <summary>
		/// Default value attribute
		/// </summary>
		public const string DefaultAttribute = "default";

		/// <summary>
		/// Attribute identifier for engine topology.
		/// </summary>
		public const string EngineAttribute = "engine";

		/// <summary>
		/// Attribute identifier for functional type parameters.
		/// </summary>
		public const string FunctionalAttribute = "functional";

		public const string MaxAttribute = "max";

		/// <summary>
		/// Menu attribute key.
		/// </summary>
		public const string MenuAttribute = "menu";

		public const string MenuGroupNumberAttribute = "menugroupnumber";

		public const string MinAttribute = "min";

		public const string NameAttribute = "name";

		/// <summary>
		/// Operator attribute.
		/// </summary>
		public const string OperatorAttribute = "operator";

		/// <summary>
		/// Menu representation attribute.
		/// </summary>
		public const string RepresentationAttribute = "representation";

		/// <summary>
		/// Version attribute.
		/// </summary>
		public const string VersionAttribute = "version";

		public const string UnitAttribute = "unit";

		/// <summary>
		/// Control action attribute.
		/// </summary>
		public const string ActionAttribute = "action";

		/// <summary>
		/// Marks a menu whose value is looked up for the initial startup; exists only in version
		/// 1.1.
		/// </summary>
		public const string InitialStartupAttribute = "initial_startup";

		public const string TimeOfDay = "timeOfDay";

		public const string TimeYear = "year";

		public const string TimeDayMonth = "dayMonth";
	}
}
