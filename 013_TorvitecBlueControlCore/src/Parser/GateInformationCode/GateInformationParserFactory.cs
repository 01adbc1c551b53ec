/*
 * Builds a gate-information parser for a device by pairing six fixed key-to-menu mappings with one
 * mapping chosen from the device's control and engine. A device whose engine is not well known, or
 * that has no gate-type mapping, gets null instead of a parser, so callers must handle null. Every
 * parser created shares the one tokenizer passed to the constructor.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping;
using Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
    public class GateInformationParserFactory : IGateInformationParserFactory
    {
        private readonly IGateInformationTokenizer _tokenizer;

        public GateInformationParserFactory(IGateInformationTokenizer tokenizer)
        {
            _tokenizer = tokenizer;
        }

        /// <summary>
        /// Returns null for an unknown engine or for an engine without a gate-type mapping.
        /// </summary>
        public IGateInformationParser ParserForDevice(DeviceIdentifier device)
        {
            Guard.NotNull(device, nameof(device));
            var (control, engine) = device;
            if (!WellknownEngine.All.Contains(engine))
            {
                return null;
            }
            var beschlagsartMapping = NewBeschlagsartMapping(control, engine);
            if (beschlagsartMapping is null)
            {
                return null;
            }
            return NewParser(beschlagsartMapping);
        }

        /// <summary>
        /// Order matters: the 560 control with WA500FU must be tested before the general WA500
        /// branch, or it would get DoorcontrolWA500Mapping; a 560 control with plain WA500 still
        /// gets that mapping.
        /// </summary>
        private IGateInformationMapping NewBeschlagsartMapping(Control control, Engine engine)
        {
            if (control == WellknownControl.Torsteuerung560 &&
                engine == WellknownEngine.WA500FU)
            {
                return new Doorcontrol560WA500FUWithTopspeedMapping();
            }
            if (engine == WellknownEngine.WA500FU ||
                engine == WellknownEngine.WA500)
            {
                return new DoorcontrolWA500Mapping();
            }
            if (engine == WellknownEngine.ITO500FU)
            {
                return new DoorcontrolITO500FUMapping();
            }
            return null;
        }

        private GateInformationParser NewParser(IGateInformationMapping beschlagsartMapping)
        {
            // Both the static 'B' mapping and the device mapping target MenuIndex.GateType.
            return new GateInformationParser(_tokenizer)
            {
                Mappings =
                {
                    new StaticMapping('A', MenuIndex.Cycles),
                    new StaticMapping('B', MenuIndex.GateType),
                    new StaticMapping('H', MenuIndex.HalfOpenPosition),
                    new StaticMapping('W', MenuIndex.PartialOpenPosition),
                    new StaticMapping('I', MenuIndex.VentilationPosition),
                    new StaticMapping('S', MenuIndex.PedestrianPosition),
                    beschlagsartMapping
                }
            };
        }
    }
}
