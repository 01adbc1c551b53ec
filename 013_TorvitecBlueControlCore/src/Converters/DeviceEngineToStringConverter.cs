/*
 * Maps a device engine enum value to a fixed display name for bindings. The names are literal
 * strings rather than localized ones. Any engine value without a case, including values added to
 * the enum later, falls back to the localized unknown-value text.
 */
using System;
using Torvitec.Core;
using MvvmCross.Converters;
using static SAL.BlueConnect.API.Devices.EngineType;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Converters
{
    public class DeviceEngineToStringConverter : MvxValueConverter<Engine, string>
    {
        protected override string Convert(Engine value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Guard.NotNull(value, nameof(value));

            switch (value)
            {
                case Engine.SUPRAMATIC_E:
                    return "SupraMatic E";
                case Engine.SUPRAMATIC_P:
                    return "SupraMatic P";
                case Engine.SUPRAMATIC_HT:
                    return "SupraMatic HT";
                case Engine.ITO_500_FU:
                    return "ITO 500 HT";
                case Engine.STA_500_FU:
                    return "STA 500 HT";
                case Engine.DD_ENGINE:
                    return "DD";
                case Engine.DD_S6_ENGINE:
                    return "DD S6";
                case Engine.WA500_FU:
                    return "WA500 FU";
                case Engine.WA_500:
                    return "WA 500";
                // Catches every enum member not listed above, so adding an engine type needs a new
                // case here or it shows as unknown.
                default:
                    return Strings.CommonUnknownValue;
            }
        }
    }
}
