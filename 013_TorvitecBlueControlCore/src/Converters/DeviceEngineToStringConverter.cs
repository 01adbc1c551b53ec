using System;
using Torvitec.Core;
using MvvmCross.Converters;
using SAL.BlueConnect.API.Devices.EngineType;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Converters
{
    public class DeviceEngineToStringConverter : MvxValueConverter<Engine, string>
    {
        /// <summary>
        /// Fixed display names for known motor types; any other value gives the localized unknown
        /// text.
        /// </summary>
        protected override string Convert(Engine value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Guard.NotNull(value, nameof(value));

            switch (value)
            {
                case Engine.SupraMatic_E:
                    return "SupraMatic E";
                case Engine.SupraMatic_P:
                    return "SupraMatic P";
                case Engine.SupraMatic_HT:
                    return "SupraMatic HT";
                case Engine.ITO500HT:
                    return "ITO 500 HT";
                case Engine.STA500HT:
                    return "STA 500 HT";
                case Engine.DD:
                    return "DD";
                case Engine.DD_S6:
                    return "DD S6";
                case Engine.WA500_FU:
                    return "WA500 FU";
                case Engine.WA500:
                    return "WA 500";
                default:
                    return Strings.CommonUnknownValue;
            }
        }
    }
}
