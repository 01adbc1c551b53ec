/*
 * Converts an XML parameter set document into a MenuConceptSet, walking from the root through each
 * doorcontrol or dockleveller element, its menus, their parameters and numeric constraints, down
 * to nested conditions. Each level builds its objects from child elements and returns null when an
 * element is rejected; the caller drops these with WhereNotNull, so one bad element is skipped
 * rather than failing the whole set. All methods report problems to one shared XmlLogger, which
 * Errors reads. Only the top level turns a parse or number format failure into an empty set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.IO.Xml;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.BlueControl.Core.Menus.Concept.Input.Localization;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept.Input.Xml.V11
{
    public class XmlParserV11 : IXmlParser
    {
        /// <summary>
        /// Shared by every parse method, so errors from all levels of one document land in the same
        /// log that Errors fetches.
        /// </summary>
        private readonly XmlLogger _logger = new XmlLogger();
        private readonly IMenuConceptLocalizationService _localizationService;

        public string SupportedSchema => "ParameterSet_v11.xsd";
        public IReadOnlyList<XmlParseError> Errors => _logger.FetchErrors();

        public XmlParserV11(IMenuConceptLocalizationService localizationService)
        {
            Guard.NotNull(localizationService, nameof(localizationService));
            _localizationService = localizationService;
        }

        public MenuConceptSet ParseParameterSet(XElement root)
        {
            // A missing root, or one with another tag, gives an empty set instead of an error.
            if (root.IsNullOrDifferentFromTag("parameterset"))
            {
                return new MenuConceptSet();
            }
            try
            {
                string versionStr = root.Attribute("version", true, _logger);

                // The revision is read separately from the version attribute, by the schema
                // locator, from the root element.
                uint revision = XmlSchemaLocator.GetRevision(root);

                // Both concept tags are read; concepts rejected by MenuConceptFromElement come
                // back as null and are filtered out here.
                IEnumerable<MenuConcept> menuConcepts =
                    root.Elements("doorcontrol", "dockleveller")
                        .Select(MenuConceptFromElement)
                        .WhereNotNull();
                // The version text is parsed with the invariant culture, so "12" gives 12 whatever
                // the machine's locale is; text that is not a number throws FormatException, which
                // is caught below.
                return new MenuConceptSet(Convert.ToUInt32(versionStr, CultureInfo.InvariantCulture), revision, menuConcepts);
            }
            catch (XmlParseException)
            {
            } catch (FormatException)
            {
            }
            // Reached only after one of the caught exceptions, so a required attribute that fails
            // or a bad version number yields an empty set.
            return new MenuConceptSet();
        }

        private MenuConcept MenuConceptFromElement(XElement element)
        {
            // The element is accepted if it has either concept tag; it is rejected only when it
            // matches neither.
            if (element.IsNullOrDifferentFromTag("doorcontrol") && element.IsNullOrDifferentFromTag("dockleveller"))
            {
                return null;
            }
            try
            {
                // Menus are parsed before the concept's own attributes, and menus that fail to
                // parse are dropped, not counted.
                List<Menu> menus = element.Elements("menu").Select(MenuFromElement).WhereNotNull().ToList();
                string tagName = element.Name.LocalName;
                string name = element.Attribute("name", true, _logger);
                string engineStr = element.Attribute("engine", true, _logger);
                Engine engine = MenuConceptIndex.EngineFor(engineStr);
                // An unknown engine is only logged; the concept is still built with the Unknown
                // engine.
                if (engine == WellknownEngine.Unknown)
                {
                    _logger.LogError("Unknown engine: " + engineStr + ". Using Unknown as fallback.");
                }
                // A concept with no surviving menus is returned as null, so the caller drops it.
                return menus.Any() ? new MenuConcept(MenuConceptIndex.ControlFor(tagName, name), engine, menus) : null;
            }
            catch (XmlParseException)
            {
                return null;
            }
        }

        private Menu MenuFromElement(XElement element)
        {
            Menu menu = null;
            // Only the first condition child is looked at; a conditiongroup is used only when
            // there is no valid single condition.
            ICondition condition =
                ConditionFromElement(element.Element("condition")) ??
                ConditionGroupFromElement(element.Element("conditiongroup"));
            // Every child is checked and each recognised one overwrites menu, so when several are
            // present the last one in document order wins. Conditions are passed to list,
            // functional list and numeric menus, but not to the date and time menus.
            element.Elements().Each(e =>
            {
                switch (e.Name.ToString())
                {
                    case "list":
                        menu = ListMenuFromElement(e, condition);
                        break;
                    case "functionalList":
                        menu = FunctionalListMenuFromElement(e, condition);
                        break;
                    case "numericGroup":
                        menu = NumericMenuFromElement(e, condition);
                        break;
                    case "systemtime":
                        menu = DateTimeMenuFromElement(e, true);
                        break;
                    case "time":
                        menu = DateTimeMenuFromElement(e, false);
                        break;
                }
            });
            // With no recognised content, functional="true" turns the element into a
            // ManualInputMenu; otherwise the menu is dropped.
            if (menu == null)
            {
                if (element.Attribute<bool>("functional", false, _logger))
                {
                    menu = new ManualInputMenu { Condition = condition };
                }
                else
                {
                    return null;
                }
            }
            try
            {
                // These attributes are required. If one fails with XmlParseException, the whole
                // menu is discarded, even though its content was already built.
                menu.Number = (MenuNumber)element.Attribute<byte>("value", true, _logger);
                menu.Text = element.LocalizeAttribute("text", _localizationService, _logger);
                menu.Index = (MenuIndex)element.Attribute<byte>("menugroupnumber", true, _logger);
                menu.InitialStartup = element.Attribute<bool>("initial_startup", true, _logger);
            }
            catch (XmlParseException)
            {
                return null;
            }
            return menu;
        }

        private DateTimeMenu DateTimeMenuFromElement(XElement element, bool isSystemTime)
        {
            if (element == null)
            {
                return null;
            }
            // The type attribute picks the variant, and isSystemTime records whether the tag was
            // systemtime or time; an unrecognised type gives null.
            switch (element.Attribute("type", _logger))
            {
                case "timeOfDay":
                    return new ClockMenu { IsSystemTime = isSystemTime };
                case "dayMonth":
                    return new DayMonthMenu { IsSystemTime = isSystemTime };
                case "year":
                    return new YearMenu { IsSystemTime = isSystemTime };
            }
            return null;
        }

        private ListMenu ListMenuFromElement(XElement element, ICondition condition = null)
        {
            if (element.IsNullOrDifferentFromTag("list"))
            {
                return null;
            }
            // Direct parameter children come first, then the parameters of each parametergroup, in
            // document order.
            var parameters = new List<Parameter>();
            parameters.AddRange(element.Elements("parameter").Select(ParameterFromElement).WhereNotNull());
            element.Elements("parametergroup")
                .Select(ParametersFromParameterGroupElement)
                .WhereNotNull()
                .Each(parameterList => parameters.AddRange(parameterList.WhereNotNull()));
            // A list with no valid parameters is rejected so that MenuFromElement can fall back or
            // drop the menu.
            if (!parameters.Any())
            {
                return null;
            }
            return new ListMenu(parameters)
            {
                Condition = condition
            };
        }

        private FunctionalListMenu FunctionalListMenuFromElement(XElement element, ICondition condition)
        {
            if (element.IsNullOrDifferentFromTag("functionalList"))
            {
                return null;
            }
            // Collects parameters the same way as ListMenuFromElement: direct parameters first,
            // then grouped ones.
            IEnumerable<Parameter> parameters = ParametersFromElement(element);
            if (!parameters.Any())
            {
                return null;
            }
            return new FunctionalListMenu(parameters)
            {
                Condition = condition
            };
        }

        private IEnumerable<Parameter> ParametersFromElement(XElement element)
        {
            var parameters = new List<Parameter>(element.Elements("parameter").Select(ParameterFromElement).WhereNotNull());
            element.Elements("parametergroup")
                .Select(ParametersFromParameterGroupElement)
                .WhereNotNull()
                .Each(parameterList => parameters.AddRange(parameterList.WhereNotNull()));
            return parameters;
        }

        private NumericMenu NumericMenuFromElement(XElement element, ICondition condition = null)
        {
            if (element.IsNullOrDifferentFromTag("numericGroup"))
            {
                return null;
            }
            // Unlike the list menus, a numeric menu is built even when it has no valid numeric
            // constraints.
            return new NumericMenu(
                element.Elements("numeric").Select(NumericMenuConstraintFromElement).WhereNotNull())
            {
                Condition = condition
            };
        }

        private NumericMenuConstraint NumericMenuConstraintFromElement(XElement element)
        {
            if (element.IsNullOrDifferentFromTag("numeric"))
            {
                return null;
            }
            ICondition condition =
                ConditionFromElement(element.Element("condition")) ??
                ConditionGroupFromElement(element.Element("conditiongroup"));
            // Any bound not given falls back to the NumericMenu defaults.
            short min = NumericMenu.DefaultAllowedRangeMinimum;
            short max = NumericMenu.DefaultAllowedRangeMaximum;
            short @default = min;
            string unit = String.Empty;
            if (element.Attributes("min").Any())
            {
                min = element.Attribute<short>("min");
            }
            if (element.Attributes("max").Any())
            {
                max = element.Attribute<short>("max");
            }
            if (element.Attributes("default").Any())
            {
                @default = element.Attribute<short>("default");
            }
            else
            {
                // Assigned after min is read, so the default follows the parsed minimum; for
                // example, min="5" with no default gives a default of 5.
                @default = min;
            }
            if (element.Attributes("unit").Any())
            {
                // The unit is optional and is read without the logger, so a missing unit is not
                // reported.
                unit = element.Attribute("unit", false, null);
            }
            return new NumericMenuConstraint(min, max, @default, unit, condition);
        }

        private Parameter ParameterFromElement(XElement element)
        {
            if (element.IsNullOrDifferentFromTag("parameter"))
            {
                return null;
            }
            ICondition condition =
                ConditionFromElement(element.Element("condition")) ??
                ConditionGroupFromElement(element.Element("conditiongroup"));
            try
            {
                // Values 1 to 4 map to the matching functional type; any other value, such as 0 or
                // 7, maps to None.
                int functionalTypeInt = element.Attribute<int>("functional");
                ParameterFunctionalType functionalType;
                switch (functionalTypeInt)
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
                ControlAction action = ControlActionFromElement(element);
                // The value is a required short. Representation and the factory-setting flag from
                // the "default" attribute are optional and read without logging.
                return new Parameter(element.Attribute<short>("value", true, _logger))
                {
                    Text = element.LocalizeAttribute("text", _localizationService, _logger),
                    FunctionalType = functionalType,
                    Representation = element.Attribute("representation", null),
                    IsFactorySetting = element.Attribute<bool>("default", false, null),
                    Condition = condition,
                    Action = action
                };
            }
            catch (XmlParseException)
            {
                // A parse failure drops the parameter silently here; any other exception is logged
                // first and then also gives null.
                return null;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
            }
            return null;
        }

        private List<Parameter> ParametersFromParameterGroupElement(XElement element)
        {
            if (element.IsNullOrDifferentFromTag("parametergroup"))
            {
                return null;
            }
            ICondition condition =
                ConditionFromElement(element.Element("condition")) ??
                ConditionGroupFromElement(element.Element("conditiongroup"));
            // Every parameter in the group gets the group's condition, replacing any condition it
            // parsed itself. This includes null when the group has no condition.
            return element.Elements("parameter")
                .Select(ParameterFromElement)
                .WhereNotNull()
                .Each(param => param.Condition = condition)
                .ToList();
        }

        private GroupCondition ConditionGroupFromElement(XElement element)
        {
            if (element.IsNullOrDifferentFromTag("conditiongroup"))
            {
                return null;
            }
            var conditions = new List<ICondition>();
            // Single conditions are added before nested groups, and nested groups are parsed by
            // recursion to any depth.
            conditions.AddRange(element.Elements("condition").Select(ConditionFromElement).WhereNotNull());
            conditions.AddRange(element.Elements("conditiongroup").Select(ConditionGroupFromElement).WhereNotNull());
            // An empty group, or one whose members were all rejected, becomes null so that it does
            // not hide a missing condition.
            if (!conditions.Any())
            {
                return null;
            }
            // Only an operator of "or", in any letter case, gives Or; a missing or other operator
            // gives And.
            AggregationType aggregation = string.Equals(element.Attribute("operator", null), "or", StringComparison.OrdinalIgnoreCase) ? AggregationType.Or : AggregationType.And;
            return new GroupCondition(conditions, aggregation);
        }

        private ICondition ConditionFromElement(XElement element)
        {
            // A condition must name the menu it refers to; without a menu attribute it is ignored.
            if (element.IsNullOrDifferentFromTag("condition") || !element.Attributes("menu").Any())
            {
                return null;
            }
            // The menu attribute names the menu number whose value the condition tests.
            var menu = (MenuNumber) element.Attribute<byte>("menu", false, _logger);
            var ranges = element.Elements("range").ToList();
            var matches = element.Elements("matches").ToList();
            var nots = element.Elements("not").ToList();
            // Ranges take priority over matches, and matches over nots; only the first kind
            // present is used, so an element holding both range and matches yields just a
            // RangeCondition.
            if (ranges.Any())
            {
                var res = ranges.Select(RangeFromElement).WhereNotNull().ToList();
                if (!res.Any())
                {
                    return null;
                }
                // The result is null if none of the listed ranges was valid.
                return new RangeCondition(menu, res);
            }
            if (matches.Any())
            {
                // Elements whose value could not be read come back without a value and are
                // filtered out before the SingleCondition is built.
                var res = matches.Select(MatchFromElement).Where(arg => arg.HasValue).Select(match => match.Value).ToList();
                if (!res.Any())
                {
                    return null;
                }
                return new SingleCondition(menu, res);
            }
            if (nots.Any())
            {
                var res = nots.Select(NotFromElement).Where(arg => arg.HasValue).Select(match => match.Value).ToList();
                if (!res.Any())
                {
                    return null;
                }
                return new NotCondition(menu, res);
            }
            return null;
        }

        private Range<short> RangeFromElement(XElement element)
        {
            if (element.IsNullOrDifferentFromTag("range"))
            {
                return null;
            }
            // A missing bound stays open at the short limit, so <range min="3"/> covers 3 to
            // 32767.
            const short parMin = short.MinValue;
            const short parMax = short.MaxValue;
            short rangeMin = parMin, rangeMax = parMax;
            if (element.Attributes("min").Any())
            {
                rangeMin = element.Attribute<short>("min");
            }
            if (element.Attributes("max").Any())
            {
                rangeMax = element.Attribute<short>("max");
            }
            return new Range<short>(rangeMin, rangeMax);
        }

        private ControlAction ControlActionFromElement(XElement element)
        {
            // An action attribute that is not present means no action.
            string action = element.Attribute("action", null);
            if (action == null)
            {
                return ControlAction.None;
            }
            // Not very reusable but currently not required anywhere else either.
            switch (action)
            {
                // The match is exact and case-sensitive, so "reset" gives None.
                case "RESET":
                    return ControlAction.Reset;
                default:
                    return ControlAction.None;
            }
        }

        private short? MatchFromElement(XElement element)
        {
            // Returns the value of a matches element, or null for any other element, which the
            // caller filters out.
            return element?.Name == "matches" ? element.Attribute<short>("value", false, _logger) : (short?) null;
        }

        private short? NotFromElement(XElement element)
        {
            // Same as MatchFromElement but for not elements, whose values NotCondition uses.
            return element?.Name == "not" ? element.Attribute<short>("value", false, _logger) : (short?)null;
        }
    }
}
