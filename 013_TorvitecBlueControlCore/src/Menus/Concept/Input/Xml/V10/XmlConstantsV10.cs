namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V10
{
	/// <summary>
	/// Tag and attribute names of the version 1.0 menu concept schema. The names must match the xml
	/// files exactly.
	/// </summary>
	public static class XmlConstantsV10
	{
		/// <summary>
		/// Groups several conditions combined by the operator attribute.
		/// </summary>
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

		/// <summary>
		/// Condition that checks a menu value against given values.
		/// </summary>
		public const string MatchTag = "matches";

		/// <summary>
		/// Menu whose value is entered as a number rather than chosen from a list.
		/// </summary>
		public const string NumericMenuTag = "numericGroup";

		public const string NumericConstraintsTag = "numeric";

		public const string ParameterGroupTag = "parametergroup";

		public const string RangeTag = "range";

		/// <summary>
		/// Menu that holds the system date and time, split into the time units below.
		/// </summary>
		public const string SystemTimeTag = "systemtime";

		public const string TimeTag = "time";

		/// <summary>
		/// Negates the enclosed condition.
		/// </summary>
		public const string NotTag = "not";

		/// <summary>
		///     Default value attribute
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

		/// <summary>
		/// Number of the menu group the menu belongs to.
		/// </summary>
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
		///     Version attribute.
		/// </summary>
		public const string VersionAttribute = "version";

		public const string UnitAttribute = "unit";

		/// <summary>
		/// Control action attribute.
		/// </summary>
		public const string ActionAttribute = "action";

		/// <summary>
		/// Time unit names for the hour, the year and the day with month.
		/// </summary>
		public const string TimeOfDay = "timeOfDay";

		public const string TimeYear = "year";

		public const string TimeDayMonth = "dayMonth";
	}
}
