/*
 * Maps a gate opening state to an icon resource name for binding. Special, PartialOpen and
 * Intermediate all share the intermediate icon.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.BlueConnect.Api;
using MvvmCross.Converters;

namespace Torvitec.App.Core.Converters
{
    public class OpeningStateIconConverter : MvxValueConverter<OpeningState, string>
    {
        protected override string Convert(OpeningState value, Type targetType, object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case OpeningState.Close:
                    return "ic_gate_state_close";
                case OpeningState.Open:
                    return "ic_gate_state_open";
                case OpeningState.Intermediate:
                    return "ic_gate_state_intermediate";
                // None and any value outside the listed cases give an empty string instead of an
                // exception, so an unknown state yields no icon name.
                case OpeningState.None:
                    return string.Empty;
                case OpeningState.Special:
                    return "ic_gate_state_intermediate";
                case OpeningState.Ventilation:
                    return "ic_gate_state_ventilation";
                case OpeningState.PartialOpen:
                    return "ic_gate_state_intermediate";
                default:
                    return string.Empty;
            }
        }
    }
}
