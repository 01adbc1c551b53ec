/*
 * Turns a ParameterSet_v10 XML tree into a MenuConceptSet of door-control and dock-leveller
 * concepts, each holding menus built from lists, parameter groups, numeric constraints, time
 * fields or manual input. Parsing runs top-down: set, then concept, then menu, then parameter or
 * constraint, with conditions parsed at each level. Most helpers return null for elements they
 * cannot use, and callers drop those nulls with WhereNotNull, so one bad element removes only
 * itself and not its siblings. All parse errors go to one XmlLogger owned by the instance, and
 * Errors reads them from there.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V10
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml.Linq;
	using ToBeMovedToAppCore;
	using Concept.Indexing;
	using Conditions;
	using Device;
	using Torvitec.BlueControl.Core.Filters;
	using IO.Xml;
	using Localization;

	using Torvitec.Core;
	using Torvitec.Core.Linq;
	using Torvitec.App.Core.BlueConnect.Api.Model;

	public class XmlParserV10 : IXmlParser
	{
		public string SupportedSchema => "ParameterSet_v10.xsd";
		public IReadOnlyList<XmlParseError> Errors => _logger.FetchErrors();

		private readonly IMenuConceptLocalizationService _localizationService;
		private readonly XmlLogger _logger = new XmlLogger();

		public XmlParserV10(IMenuConceptLocalizationService localizationService)
		{
			Guard.NotNull( localizationService, nameof( localizationService ) );

			_localizationService = localizationService;
		}

		/// <summary>
		/// An unusable root, a failed attribute parse or a version that Convert.ToUInt32 rejects as
		/// not numeric all produce an empty MenuConceptSet rather than an exception.
		/// </summary>
		public MenuConceptSet ParseParameterSet( XElement root )
		{
			if( root.IsNullOrDifferentFromTag( "parameterset" ) )
			{
				return new MenuConceptSet();
			}

			try
			{
				var xmlSetVersion = root.Attribute( "version", true, _logger );
				var xmlSetReference = XmlSchemaLocator.GetRevision( root );

				return new MenuConceptSet( Convert.ToUInt32( xmlSetVersion, CultureInfo.InvariantCulture ), xmlSetReference,
					root.Elements( "doorcontrol", "dockleveller" )
						.Select( MenuConceptFromElement )
						.WhereNotNull() );
			}
			catch( XmlParseException ) { }
			catch( FormatException ) { }

			return new MenuConceptSet();
		}

		/// <summary>
		/// Menus are parsed before name and engine are read, so an XmlParseException from a missing
		/// name or engine still discards the whole concept. A concept with no surviving menus also
		/// becomes null.
		/// </summary>
		private MenuConcept MenuConceptFromElement(XElement element)
		{
			if( element.IsNullOrDifferentFromTag( "doorcontrol" )
				&& element.IsNullOrDifferentFromTag( "dockleveller" ) )
				return null;

			try
			{
				var menus = element.Elements( "menu" )
					.Select( MenuFromElement )
					.WhereNotNull()
					.ToList();
				MarkSetupMenus( menus );

				var tag = element.Name.LocalName;
				var name = element.Attribute( "name", true, _logger );
				var engine = element.Attribute( "engine", true, _logger );

				var engineType = MenuConceptIndex.EngineFor( engine );
				// An unknown engine is logged but not fatal; the concept is still built with
				// WellknownEngine.Unknown.
				if( engineType == WellknownEngine.Unknown )
				{
					_logger.LogError( "Unknown engine: " + engine + ". Using Unknown as fallback." );
				}

				return menus.Any()
					? new MenuConcept( MenuConceptIndex.ControlFor( tag, name ), engineType, menus )
					: null;
			}
			catch( XmlParseException )
			{
				return null;
			}
		}

		/// <summary>
		/// One condition is taken for the menu: a direct condition child wins, and a conditiongroup
		/// child is used only when that yields null.
		/// </summary>
		private Menu MenuFromElement(XElement element)
		{
			Menu menu = null;

			var reusableCondition = ConditionFromElement( element.Element( "condition" ) )
				?? ConditionGroupFromElement( element.Element( "conditiongroup" ) );

			// Every child is visited, so if several recognised kinds are present, the last one in
			// document order replaces the earlier ones. The time and systemtime menus are not
			// given reusableCondition.
			element.Elements()
				.Each( e =>
				{
					switch( e.Name.ToString() )
					{
						case "list":
							menu = ListMenuFromElement( e, reusableCondition );
							break;
						case "functionalList":
							menu = FunctionalListMenuFromElement( e, reusableCondition );
							break;
						case "numericGroup":
							menu = NumericMenuFromElement( e, reusableCondition );
							break;
						case "systemtime":
							menu = DateTimeMenuFromElement( e, true );
							break;
						case "time":
							menu = DateTimeMenuFromElement( e, false );
							break;
						default:
							break;
					}
				});

			// When no child produced a menu, a ManualInputMenu is built only if functional="true";
			// otherwise the whole menu element is skipped.
			if( menu == null )
			{
				if( element.Attribute<bool>( "functional", false, _logger ) )
				{
					menu = new ManualInputMenu
					{
						Condition = reusableCondition
					};
				}
				else
				{
					return null;
				}
			}

			// Number, text and menu group number are applied after the menu type is chosen, and a
			// parse failure here discards the menu entirely.
			try
			{
				menu.Number = element.Attribute<byte>( "value", true, _logger );
				menu.Text = element.LocalizeAttribute( "text", _localizationService, _logger );
				menu.Index = (MenuIndex)element.Attribute<byte>( "menugroupnumber", true, _logger );
			}
			catch( XmlParseException )
			{
				return null;
			}

			return menu;
		}

		/// <summary>
		/// Walks menus in document order and sets InitialStartup until it meets the first
		/// non-manual menu after a ManualInputMenu. For example, [List, Manual, Manual, List,
		/// Manual] marks the first three and stops at the fourth. Without any ManualInputMenu,
		/// every menu is marked.
		/// </summary>
		private static void MarkSetupMenus( IEnumerable<Menu> menus )
		{
			var isSetupMenu = false;

			foreach( var menu in menus )
			{
				if( menu is ManualInputMenu )
				{
					isSetupMenu = true;
				}

				if( isSetupMenu && !( menu is ManualInputMenu ) )
				{
					return;
				}

				menu.InitialStartup = true;
			}
		}

		private DateTimeMenu DateTimeMenuFromElement(XElement element, bool isSystemTime)
		{
			if( element == null )
				return null;

			// An unrecognised or missing type returns null, which sends MenuFromElement on to its
			// functional fallback.
			switch( element.Attribute("type", _logger) )
			{
				case "timeOfDay":
					return new ClockMenu
					{
						IsSystemTime = isSystemTime
					};

				case "dayMonth":
					return new DayMonthMenu
					{
						IsSystemTime = isSystemTime
					};

				case "year":
					return new YearMenu
					{
						IsSystemTime = isSystemTime
					};

				default:
					return null;
			}
		}

		private ListMenu ListMenuFromElement(XElement element, ICondition condition = null)
		{
			if( element.IsNullOrDifferentFromTag( "list" ) )
				return null;

			// Direct parameter children come first, followed by the parameters of each
			// parametergroup in document order. An empty result means no list menu at all.
			var parameters = new List<Parameter>();
			parameters.AddRange( element.Elements( "parameter" )
				.Select( ParameterFromElement )
				.WhereNotNull() );

			element.Elements( "parametergroup" )
				.Select( ParametersFromParameterGroupElement )
				.WhereNotNull()
				.Each( parameterList => parameters.AddRange( parameterList.WhereNotNull() ) );

			if( !parameters.Any() )
				return null;

			return new ListMenu( parameters )
			{
				Condition = condition
			};
		}

		private FunctionalListMenu FunctionalListMenuFromElement(XElement element, ICondition condition)
		{
			if( element.IsNullOrDifferentFromTag( "functionalList" ) )
				return null;

			var parameters = ParametersFromElement( element );
			if( !parameters.Any() )
				return null;

			return new FunctionalListMenu( parameters )
			{
				Condition = condition
			};
		}

		private IEnumerable<Parameter> ParametersFromElement(XElement element)
		{
			var parameters = new List<Parameter>( element.Elements( "parameter" )
				.Select( ParameterFromElement )
				.WhereNotNull() );

			element.Elements( "parametergroup" )
				.Select( ParametersFromParameterGroupElement )
				.WhereNotNull()
				.Each( parameterList => parameters.AddRange( parameterList.WhereNotNull() ) );

			return parameters;
		}

		/// <summary>
		/// Unlike the list menus, this builds a NumericMenu even when no numeric child survives,
		/// leaving it with zero constraints.
		/// </summary>
		private NumericMenu NumericMenuFromElement(XElement element, ICondition condition = null)
		{
			if( element.IsNullOrDifferentFromTag( "numericGroup" ) )
				return null;

			return new NumericMenu(
				element.Elements( "numeric" )
				.Select( NumericMenuConstraintFromElement )
				.WhereNotNull() )
			{
				Condition = condition
			};
		}

		private NumericMenuConstraint NumericMenuConstraintFromElement(XElement element)
		{
			if( element.IsNullOrDifferentFromTag( "numeric" ) )
				return null;

			var condition = ConditionFromElement( element.Element( "condition" ) )
				?? ConditionGroupFromElement( element.Element( "conditiongroup" ) );

			// Missing min and max keep the NumericMenu defaults, and a missing default falls back
			// to the final min. For example, min="5" with no max or default gives min 5, the
			// default maximum, and default 5.
			var min = NumericMenu.DefaultAllowedRangeMinimum;
			var max = NumericMenu.DefaultAllowedRangeMaximum;
			var defaultValue = min;
			var unit = string.Empty;

			if(element.Attributes("min").Any())
				min = element.Attribute<short>("min");
			if(element.Attributes("max").Any())
				max = element.Attribute<short>("max");
			if(element.Attributes("default").Any())
				defaultValue = element.Attribute<short>("default");
			else
				defaultValue = min;
			if(element.Attributes("unit").Any())
				unit = (string)element.Attribute("unit");

			return new NumericMenuConstraint(min, max, defaultValue, unit, condition);
		}

		private Parameter ParameterFromElement(XElement element)
		{
			if( element.IsNullOrDifferentFromTag( "parameter" ) )
				return null;

			var condition = ConditionFromElement( element.Element( "condition" ) )
				?? ConditionGroupFromElement( element.Element( "conditiongroup" ) );

			try
			{
				// Values 1 to 4 map to Functional1 to Functional4; 0 and any other value give
				// None.
				var functionalTypeInt = element.Attribute<int>( "functional" );
				var functionalType = ParameterFunctionalType.None;
				switch( functionalTypeInt )
				{
					case 1:
						functionalType = ParameterFunctionalType.Functional1;
						break;
					case 2:
						functionalType = ParameterFunctionalType.Functional2;
						break;
					case 3:
						functionalType = ParameterFunctionalType.Functional3;
						break;
					case 4:
						functionalType = ParameterFunctionalType.Functional4;
						break;
					default:
						functionalType = ParameterFunctionalType.None;
						break;
				}

				var action = ControlActionFromElement( element );

				// The value attribute is required, and its XmlParseException is caught below and
				// returns null silently.
				return new Parameter( element.Attribute<short>( "value", true, _logger ) )
				{
					Text = element.LocalizeAttribute( "text", _localizationService, _logger ),
					FunctionalType = functionalType,
					Representation = element.Attribute( "representation", null ),
					IsFactorySetting = element.Attribute<bool>( "default", false ),
					Condition = condition,
					Action = action
				};
			}
			catch( XmlParseException )
			{
				return null;
			}
			catch( Exception ex )
			{
				_logger.LogError( ex );
			}

			return null;
		}

		/// <summary>
		/// The group's condition is written onto every parameter in it, replacing each parameter's
		/// own condition, and it does so even when the group has no condition.
		/// </summary>
		private List<Parameter> ParametersFromParameterGroupElement(XElement element)
		{
			if( element.IsNullOrDifferentFromTag( "parametergroup" ) )
				return null;

			var condition = ConditionFromElement( element.Element( "condition" ) )
				?? ConditionGroupFromElement( element.Element( "conditiongroup" ) );

			return element.Elements( "parameter" )
				.Select( ParameterFromElement )
				.WhereNotNull()
				.Each( ( param ) => { param.Condition = condition; })
				.ToList();
		}

		/// <summary>
		/// Plain conditions are added before nested groups, which recurse through this same method.
		/// A group with no usable members is null, so it disappears from its parent too.
		/// </summary>
		private GroupCondition ConditionGroupFromElement(XElement element)
		{
			if(element.IsNullOrDifferentFromTag("conditiongroup"))
				return null;

			var conditions = new List<ICondition>();
			conditions.AddRange(element.Elements("condition").Select(ConditionFromElement).WhereNotNull());
			conditions.AddRange(element.Elements("conditiongroup").Select(ConditionGroupFromElement).WhereNotNull());

			if(!conditions.Any())
				return null;

			// Only "or", in any letter case, selects Or; a missing or any other operator gives
			// And.
			var operatorString = element.Attribute("operator", null);
			var aggregationType = string.Equals(operatorString, "or", StringComparison.OrdinalIgnoreCase)
				? AggregationType.Or
				: AggregationType.And;

			return new GroupCondition(conditions, aggregationType);
		}

		/// <summary>
		/// An element without a menu attribute is rejected before any parsing.
		/// </summary>
		private ICondition ConditionFromElement(XElement element)
		{
			if(element.IsNullOrDifferentFromTag("condition") || !element.Attributes("menu").Any())
				return null;

			MenuNumber menu = element.Attribute<byte>("menu", false, _logger);
			var ranges = element.Elements("range").ToList();
			var matches = element.Elements("matches").ToList();
			var notShows = element.Elements("not").ToList();

			// Only one kind is used, in the order range, then matches, then not; once a kind is
			// present, the children of the other kinds are ignored. If every entry of the chosen
			// kind fails, the result is null instead of falling through to the next kind.
			if(ranges.Any())
			{
				var valueRanges = ranges
					.Select(RangeFromElement)
					.WhereNotNull()
					.ToList();
				if(!valueRanges.Any())
					return null;

				return new RangeCondition(menu, valueRanges);
			}
			else if(matches.Any())
			{
				var values = matches
					.Select(MatchFromElement)
					.Where(arg => arg.HasValue)
					.Select(match => match.Value)
					.ToList();
				if(!values.Any())
					return null;

				return new SingleCondition(menu, values);
			}
			else if(notShows.Any())
			{
				var values = notShows
					.Select(NotFromElement)
					.Where(arg => arg.HasValue)
					.Select(match => match.Value)
					.ToList();
				if(!values.Any())
					return null;

				return new NotCondition(menu, values);
			}

			return null;
		}

		private Range<short> RangeFromElement(XElement element)
		{
			if(element.IsNullOrDifferentFromTag("range"))
				return null;

			// A missing bound stays open at the edge of the short range, so an empty range element
			// covers every short value.
			var min = short.MinValue;
			var max = short.MaxValue;

			if(element.Attributes("min").Any())
				min = element.Attribute<short>("min");
			if(element.Attributes("max").Any())
				max = element.Attribute<short>("max");

			return new Range<short>(min, max);
		}

		private ControlAction ControlActionFromElement(XElement element)
		{
			var actionString = (string)element.Attribute( "action" );
			if( actionString == null )
				return ControlAction.None;
			
			// The comparison is exact and case-sensitive; any other text, such as "reset", gives
			// None.
			if( actionString == "RESET" )
				return ControlAction.Reset;

			return ControlAction.None;
		}

		private short? MatchFromElement(XElement element)
		{
			// This compares the XName against the string through the implicit string-to-XName
			// conversion, and a null element also returns null.
			if(element?.Name != ("matches"))
				return null;

			return element.Attribute<short>("value", false, _logger);
		}

		private short? NotFromElement(XElement element)
		{
			if(element?.Name != ("not"))
				return null;

			return element.Attribute<short>("value", false, _logger);
		}
	}
}
