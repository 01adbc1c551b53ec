/*
 * Catalogues menu concepts and answers filter queries over them. Each entry pairs a control and an
 * engine with an integer, an XML file name and the version strings that file supports. The
 * constructor copies the mapping into an array, derives the distinct engines and controls from it
 * and runs two debugger checks. Any, Find and Latest then hand that array to an IFilter. Static
 * helpers translate between the name constants and Engine or Control values, and build plain or
 * localized device names. EngineLookup must be initialized before _defaultMapping, because
 * building the default entries calls EngineFor.
 */
using EngineType = SAL.BlueConnect.API.Devices.EngineType.Engine;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Filters;
using static Torvitec.BlueControl.Core.Localization.Strings;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.Core;
using Torvitec.Core.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing
{
    /// <summary>
    /// Instances do not change after construction: the catalogue array and the derived sequences
    /// are set once in the constructor and only read afterwards, so every query sees the same
    /// entries.
    /// </summary>
    public class MenuConceptIndex : IMenuConceptIndex
    {
        /// <summary>
        /// Engine display names. Each one is paired with exactly one EngineType in EngineLookup,
        /// and EngineFor and EngineNameOf translate through that list. A name added here needs a
        /// lookup entry too, or EngineFor returns WellknownEngine.Unknown for it.
        /// </summary>
        public const string Antrieb560VT = "560 VT";

        public const string Antrieb560HTLV = "560 HTLV";

        public const string Antrieb560T = "560 T";

        public const string Antrieb560VF = "560 VF";

        public const string Antrieb560S = "560 S";

        public const string WA500 = "WA 500";

        public const string DDS6Antrieb = "DD S6-Antrieb";

        public const string DDAntrieb = "DD-Antrieb";

        public const string WA500FUSTA = "WA 500 FU STA";

        public const string ITO500FU = "ITO 500 FU";

        public const string WA500FU = "WA 500 FU";

        /// <summary>
        /// Control unit names. They are used as the controlUnit argument of ControlFor and as the
        /// text ControlNameFor returns for single-unit products.
        /// </summary>
        public const string Steuerung560 = "560";

        public const string Steuerung545 = "545";

        /// <summary>
        /// Control type keys. They must stay const because ControlFor uses them as switch case
        /// labels, which a static readonly field could not be. ControlTypeNameOf maps products back
        /// to them.
        /// </summary>
        public const string Ladebrückensteuerung = "dockleveller";

        public const string Torsteuerung = "doorcontrol";

        /// <summary>
        /// The elements are nullable tuples so that FirstOrDefault yields null, not a default
        /// tuple, when nothing matches. The ?. chains in EngineNameOf and EngineFor then produce
        /// null instead of the name or engine of a zero-valued tuple. Static initializers run in
        /// textual order, so this field must stay above _defaultMapping. If it were moved below,
        /// EngineFor would run FirstOrDefault on a null source and the type initializer would fail.
        /// </summary>
        private static readonly IEnumerable<(EngineType Engine, string Name)?> EngineLookup = new List<(EngineType Engine, string Name)?>
        {
            (EngineType.DD_ENGINE, DDAntrieb),
            (EngineType.DD_S6_ENGINE, DDS6Antrieb),
            (EngineType.ITO_500_FU, ITO500FU),
            (EngineType.STA_500_FU, WA500FUSTA),
            (EngineType.WA500_FU, WA500FU),
            (EngineType.WA_500, WA500),
            (EngineType.DOCK_LEVELLER_560_S, Antrieb560S),
            (EngineType.DOCK_LEVELLER_560_T, Antrieb560T),
            (EngineType.DOCK_LEVELLER_560_VF, Antrieb560VF),
            (EngineType.DOCK_LEVELLER_560_VT, Antrieb560VT),
            (EngineType.DOCK_LEVELLER_560_HTLV, Antrieb560HTLV)
        };

        /// <summary>
        /// Uses the built-in catalogue below, so it goes through the same validation as a custom
        /// mapping.
        /// </summary>
        public MenuConceptIndex() : this(_defaultMapping)
        {
        }

        /// <summary>
        /// The built-in catalogue. Each entry passes a control, an engine, an integer and a
        /// VersionedMenuConcept (a file name plus its version strings) to MenuConceptMeta. The same
        /// control and engine pair appears several times with different integers and files, so a
        /// filter on control and engine alone can match several entries. File names must stay
        /// distinct, or AssertMenuConceptsHaveUniqueNames breaks into the debugger.
        /// </summary>
        private static readonly IEnumerable<MenuConceptMeta> _defaultMapping = new[]
        {
            new MenuConceptMeta(ControlFor(Ladebrückensteuerung, Steuerung560), EngineFor(Antrieb560VT), 21, M("A5_560VT_20200824.xml", V("00.aa", "01.aa", "02.aa", "03.aa", "04.aa", "05.aa"))),
            new MenuConceptMeta(ControlFor(Ladebrückensteuerung, Steuerung560), EngineFor(Antrieb560HTLV), 21, M("A3_560HTLV_20200824.xml", V("00.aa", "01.aa", "02.aa", "03.aa", "04.aa", "05.aa"))),
            new MenuConceptMeta(ControlFor(Ladebrückensteuerung, Steuerung560), EngineFor(Antrieb560T), 21, M("A2_560T_20200824.xml", V("00.aa", "01.aa", "01.aj", "02.aa", "03.aa", "04.aa", "05.aa"))),
            new MenuConceptMeta(ControlFor(Ladebrückensteuerung, Steuerung560), EngineFor(Antrieb560VF), 21, M("A4_560VF_20200824.xml", V("00.aa", "01.aa", "02.aa", "03.aa", "04.aa", "05.aa"))),
            new MenuConceptMeta(ControlFor(Ladebrückensteuerung, Steuerung560), EngineFor(Antrieb560S), 21, M("A1_560S_20200824.xml", V("00.aa", "01.aa", "02.aa", "03.aa", "04.aa", "05.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500), 42, M("A4_WA500_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDS6Antrieb), 42, M("A6_DDS6ANTRIEB_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDAntrieb), 42, M("A5_DDANTRIEB_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FUSTA), 42, M("A3_WA500FUSTA_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(ITO500FU), 42, M("A2_ITO500FU_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FU), 42, M("A1_WA500FU_20210318_3.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDAntrieb), 30, M("A5_DDANTRIEB_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500), 30, M("A4_WA500_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDS6Antrieb), 30, M("A6_DDS6ANTRIEB_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(ITO500FU), 30, M("A2_ITO500FU_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FU), 30, M("A1_WA500FU_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FUSTA), 30, M("A3_WA500FUSTA_20200716.xml", V("01.aa", "01.ab", "01.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500), 64, M("A4_WA500_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDS6Antrieb), 64, M("A6_DDS6ANTRIEB_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FUSTA), 64, M("A3_WA500FUSTA_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDAntrieb), 64, M("A5_DDANTRIEB_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(ITO500FU), 64, M("A2_ITO500FU_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FU), 64, M("A1_WA500FU_20210318_4.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDAntrieb), 41, M("A5_DDANTRIEB_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDS6Antrieb), 41, M("A6_DDS6ANTRIEB_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(ITO500FU), 41, M("A2_ITO500FU_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500), 41, M("A4_WA500_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FUSTA), 41, M("A3_WA500FUSTA_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FU), 41, M("A1_WA500FU_20210310.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500), 40, M("A4_545_WA500_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FU), 40, M("A1_545_WA500FU_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDAntrieb), 40, M("A5_545_DDANTRIEB_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(WA500FUSTA), 40, M("A3_545_WA500FUSTA_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(ITO500FU), 40, M("A2_545_ITO500FU_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung545), EngineFor(DDS6Antrieb), 40, M("A6_545_DDS6ANTRIEB_20200824.xml", V("01.aa", "01.ab", "01.ac", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 95, M("A3_WA500FUSTA_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 95, M("A1_WA500FU_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 95, M("A6_DDS6ANTRIEB_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 95, M("A2_ITO500FU_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 95, M("A4_WA500_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 95, M("A5_DDANTRIEB_20200122.xml", V("00.br", "00.bs", "00.bt", "00.bu"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 150, M("A5_DDANTRIEB_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 150, M("A2_ITO500FU_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 150, M("A6_DDS6ANTRIEB_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 150, M("A4_WA500_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 150, M("A1_WA500FU_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 150, M("A3_WA500FUSTA_20200713.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 160, M("A2_560_ITO500FU_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 160, M("A3_560_WA500FUSTA_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 160, M("A1_560_WA500FU_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 160, M("A4_560_WA500_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 160, M("A6_560_DDS6ANTRIEB_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 160, M("A5_560_DDANTRIEB_20200824.xml", V("00.cc", "00.cd", "01.aa", "02.aa", "02.ab"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 120, M("A3_WA500FUSTA_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 120, M("A1_WA500FU_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 120, M("A4_WA500_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 120, M("A6_DDS6ANTRIEB_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 120, M("A2_ITO500FU_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 120, M("A5_DDANTRIEB_20200326.xml", V("00.bz", "00.ca", "00.cb", "00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 172, M("A1_WA500FU_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 172, M("A3_WA500FUSTA_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 172, M("A6_DDS6ANTRIEB_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 172, M("A2_ITO500FU_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 172, M("A4_WA500_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 172, M("A5_DDANTRIEB_20210318.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 110, M("A4_WA500_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 110, M("A2_ITO500FU_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 110, M("A6_DDS6ANTRIEB_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 110, M("A1_WA500FU_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 110, M("A3_WA500FUSTA_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 110, M("A5_DDANTRIEB_20200227.xml", V("00.bx", "00.by"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 198, M("A4_WA500_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 198, M("A6_DDS6ANTRIEB_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 198, M("A5_DDANTRIEB_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 198, M("A3_WA500FUSTA_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 198, M("A2_ITO500FU_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 198, M("A1_WA500FU_20210318_2.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 191, M("A3_WA500FUSTA_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 191, M("A1_WA500FU_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 191, M("A4_WA500_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 191, M("A2_ITO500FU_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 191, M("A6_DDS6ANTRIEB_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 191, M("A5_DDANTRIEB_20210308.xml", V("03.aa", "03.ab", "03.ac"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 170, M("A4_WA500_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 170, M("A2_ITO500FU_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 170, M("A6_DDS6ANTRIEB_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 170, M("A3_WA500FUSTA_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 170, M("A1_WA500FU_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 170, M("A5_DDANTRIEB_20201104.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 140, M("A5_DDANTRIEB_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 140, M("A1_WA500FU_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 140, M("A3_WA500FUSTA_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 140, M("A4_WA500_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 140, M("A6_DDS6ANTRIEB_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 140, M("A2_ITO500FU_20200615.xml", V("00.cc", "00.cd", "01.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FU), 171, M("A1_WA500FU_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500FUSTA), 171, M("A3_WA500FUSTA_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(WA500), 171, M("A4_WA500_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(ITO500FU), 171, M("A2_ITO500FU_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDS6Antrieb), 171, M("A6_DDS6ANTRIEB_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa"))),
            new MenuConceptMeta(ControlFor(Torsteuerung, Steuerung560), EngineFor(DDAntrieb), 171, M("A5_DDANTRIEB_20210309.xml", V("00.cc", "00.cd", "01.aa", "02.aa")))
        };

        /// <summary>
        /// Accepts any mapping, for example a smaller list. The argument is enumerated only once
        /// here, so later queries do not re-run a lazy source sequence.
        /// </summary>
        public MenuConceptIndex(IEnumerable<MenuConceptMeta> mapping)
        {
            // The mapping goes through Guard.ItemsNotNull and is then copied by ToArray into the
            // array that backs every later query.
            var menuConcepts = Guard.ItemsNotNull(mapping, nameof(mapping)).ToArray();

            this.MenuConcepts = menuConcepts;
            // Engines and Controls are deferred Distinct queries over the array. They are
            // recomputed on each enumeration and compare elements by the equality that Engine and
            // Control define. For example, the five dock leveller entries in the default catalogue
            // add five engines but only one control, because ControlFor returns
            // WellknownControl.Ladebrückensteuerung560 for each of them.
            this.Engines = menuConcepts.Select(mc => mc.Engine).Distinct();
            this.Controls = menuConcepts.Select(mc => mc.Control).Distinct();

            // Both checks report through Debugger.Break, not through an exception, and neither
            // changes the stored catalogue.
            AssertAllMenuConceptsHaveSupportedVersions();
            AssertMenuConceptsHaveUniqueNames();
        }

        /// <summary>
        /// The distinct engines across all catalogue entries; the constructor comment explains how
        /// this sequence is evaluated.
        /// </summary>
        public IEnumerable<Engine> Engines { get; }

        public IEnumerable<Device.Control> Controls { get; }

        /// <summary>
        /// The array copied in the constructor, exposed as IEnumerable. Every query method filters
        /// this same sequence.
        /// </summary>
        public IEnumerable<MenuConceptMeta> MenuConcepts { get; }

        /// <summary>
        /// Returns true when the filter leaves at least one entry. Any stops at the first result,
        /// so a lazy filter is not evaluated in full.
        /// </summary>
        public bool Any(IFilter<MenuConceptMeta> query)
        {
            Torvitec.Core.Guard.NotNull(query, nameof(query));
            return this.Find(query).Any();
        }

        /// <summary>
        /// Returns whatever the filter yields for the whole catalogue, unchanged. Whether the
        /// result is lazy depends on the IFilter implementation.
        /// </summary>
        public IEnumerable<MenuConceptMeta> Find(IFilter<MenuConceptMeta> query)
        {
            Torvitec.Core.Guard.NotNull(query, nameof(query));
            return query.Filter(this.MenuConcepts);
        }

        /// <summary>
        /// Unlike Find, this never returns null. It asks the query for its FindLatest filter,
        /// applies that filter to the catalogue and takes the first entry.
        /// </summary>
        public MenuConceptMeta Latest(IFilter<MenuConceptMeta> query)
        {
            Torvitec.Core.Guard.NotNull(query, nameof(query));
            // The FindLatest filter receives the full catalogue, not the result of query itself.
            // That filter decides which entry comes first.
            MenuConceptMeta latest = query.FindLatest().Filter(this.MenuConcepts).FirstOrDefault();

            // An empty result becomes UnknownMenuConceptException, with the query's ToString in
            // the message, instead of a null return.
            if (latest == null)
            {
                throw new UnknownMenuConceptException($"No menu concept was found for the query {query}");
            }

            return latest;
        }

        /// <summary>
        /// Flags any entry whose SupportedVersions is empty. An entry built with V() and no
        /// arguments would trigger this.
        /// </summary>
        private void AssertAllMenuConceptsHaveSupportedVersions()
        {
            if (this.MenuConcepts.Any(c => c.SupportedVersions.IsEmpty()))
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Groups the file names and looks for any group with more than one member. For example,
        /// two entries that use the same file name form one group of count 2 and trigger the break.
        /// </summary>
        private void AssertMenuConceptsHaveUniqueNames()
        {
            if (this.MenuConcepts.Select(m => m.Filename).GroupBy(f => f).Where(f => f.Count() > 1).ToList().Any())
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Keeps each catalogue line short by pairing a file name with the array built by V.
        /// </summary>
        private static VersionedMenuConcept M(string filename, string[] versions)
        {
            return new VersionedMenuConcept(filename, versions);
        }

        /// <summary>
        /// Returns the params array as is, so entries can write V("01.aa", "01.ab") inline instead
        /// of new string[]. Calling V() with no arguments yields an empty array.
        /// </summary>
        private static string[] V(params string[] versions)
        {
            return versions;
        }

        /// <summary>
        /// Reverse lookup from engine to display name, comparing engine.Value against each listed
        /// EngineType. It returns null when no entry matches, and DeviceNameFor then interpolates
        /// that null as empty text.
        /// </summary>
        public static string EngineNameOf(Engine engine)
        {
            return EngineLookup.FirstOrDefault(v => v?.Engine == engine.Value)?.Name;
        }

        /// <summary>
        /// Example: "WA 500" finds (EngineType.WA_500, "WA 500") and returns new
        /// Engine(EngineType.WA_500). A misspelt or null name finds nothing, so the result is
        /// WellknownEngine.Unknown rather than an exception. The string comparison is ordinal and
        /// case-sensitive, so "wa 500" also falls through to Unknown.
        /// </summary>
        public static Engine EngineFor(string engine)
        {
            EngineType? engineResult = EngineLookup.FirstOrDefault(v => v?.Name == engine)?.Engine;

            if (engineResult.HasValue)
            {
                return new Engine(engineResult.Value);
            }

            return WellknownEngine.Unknown;
        }

        /// <summary>
        /// Maps a type key and a unit name to one of three well-known controls; every other
        /// combination throws UnknownControlException. Example: ("doorcontrol", "545") gives
        /// Torsteuerung545, while ("dockleveller", "545") reaches the default case and throws.
        /// </summary>
        public static Device.Control ControlFor(string controlType, string controlUnit)
        {
            Torvitec.Core.Guard.NotEmpty(controlType, nameof(controlType));
            Torvitec.Core.Guard.NotEmpty(controlUnit, nameof(controlUnit));

            // A local helper that keeps each case guard short. It captures controlUnit, so every
            // guard compares against the unit argument, not against the case's type key.
            bool Is(string controlUnitToCheck)
            {
                return controlUnitToCheck == controlUnit;
            }

            // Cases are tried in order, and each needs both its type label and its unit guard to
            // match. A type that matches with the wrong unit falls through to the next case and
            // finally to default.
            switch (controlType)
            {
                case Torsteuerung when Is(Steuerung545):
                    return WellknownControl.Torsteuerung545;

                case Torsteuerung when Is(Steuerung560):
                    return WellknownControl.Torsteuerung560;

                case Ladebrückensteuerung when Is(Steuerung560):
                    return WellknownControl.Ladebrückensteuerung560;

                default:
                    throw new UnknownControlException($"No control was found for type \"{controlType}\" and unit \"{controlUnit}\"");
            }
        }

        /// <summary>
        /// Joins a control name and an engine name with the separator. Example: a control whose
        /// Value is Product.ST_560 with EngineFor("WA 500"), non-verbose, gives "560" + " " + "WA
        /// 500" = "560 WA 500". With an unlisted engine, EngineNameOf returns null and the result
        /// is "560 " with a trailing separator.
        /// </summary>
        public static string DeviceNameFor(Device.Control control, Engine engine, bool verbose = false, string separator = " ")
        {
            // Verbose mode wraps the same name in a localized prefix through
            // VerboseNameForControl. Both paths pass the engine on, because the dock leveller's
            // name depends on it.
            string controlName = verbose
                ? VerboseNameForControl(control, engine)
                : ControlNameFor(control, engine);

            // For the dock leveller, ControlNameFor already returns the engine name, so appending
            // it again would print the engine twice.
            if (control == WellknownControl.Ladebrückensteuerung560)
            {
                return controlName;
            }

            return $"{controlName}{separator}{EngineNameOf(engine)}";
        }

        /// <summary>
        /// Single-unit products return their unit constant and ignore the engine. For
        /// ST_560_DOCK_LEVELLER the engine supplies the name: an engine left at its default gives
        /// "560", and any other engine gives EngineNameOf's result, which is null for an engine
        /// absent from EngineLookup.
        /// </summary>
        public static string ControlNameFor(Device.Control control, Engine engine = default(Engine))
        {
            Torvitec.Core.Guard.NotNull(control, nameof(control));
            string singleUnitControlName;

            switch (control.Value)
            {
                case Product.ST_560:
                    singleUnitControlName = Steuerung560;
                    break;

                case Product.ST_545:
                    singleUnitControlName = Steuerung545;
                    break;

                case Product.ST_560_DOCK_LEVELLER:
                    singleUnitControlName = engine == default(Engine) ? Steuerung560 : EngineNameOf(engine);
                    break;

                // Any product other than these three throws UnknownControlException, with the
                // control's ToString in the message.
                default:
                    throw new UnknownControlException($"No control was found for type {control.ToString()}");
            }

            return singleUnitControlName;
        }

        /// <summary>
        /// Chooses the localization key by comparing the control with
        /// WellknownControl.Ladebrückensteuerung560; every other control gets the gate control key.
        /// An unknown product still throws from ControlNameFor while the text argument is being
        /// built, before GetText runs.
        /// </summary>
        public static string VerboseNameForControl(Device.Control control, Engine engine = default(Engine))
        {
            if (control == WellknownControl.Ladebrückensteuerung560)
            {
                // The control name is passed as the argument to the localized text looked up by
                // this key; the wording itself comes from the language resources.
                return Localization.Strings.LanguageBinder.GetText("loading_bridge_prefix", ControlNameFor(control, engine));
            }

            return Localization.Strings.LanguageBinder.GetText("gate_control_prefix", ControlNameFor(control, engine));
        }

        /// <summary>
        /// The inverse of ControlFor's first parameter. Both door control products map to
        /// "doorcontrol" and the dock leveller maps to "dockleveller", so the result alone cannot
        /// tell 545 from 560; the unit is lost here.
        /// </summary>
        public static string ControlTypeNameOf(Device.Control control)
        {
            string name;

            switch (control.Value)
            {
                case Product.ST_560:
                    name = Torsteuerung;
                    break;

                case Product.ST_545:
                    name = Torsteuerung;
                    break;

                case Product.ST_560_DOCK_LEVELLER:
                    name = Ladebrückensteuerung;
                    break;

                // Unknown products throw instead of returning null, the same as in ControlNameFor.
                default:
                    throw new UnknownControlException($"No control was found for type {control.ToString()}");
            }

            return name;
        }
    }
}
