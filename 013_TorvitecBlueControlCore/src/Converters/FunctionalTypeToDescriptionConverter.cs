/*
 * Maps a parameter functional type to its localized description text for bindings. None,
 * Functional1 and Functional2 each have their own text, and any other value yields an empty string
 * rather than an unknown-value text.
 */
using System;
using Torvitec.BlueControl.Core.Menus.Concept;
using MvvmCross.Converters;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Converters
{
    public class FunctionalTypeToDescriptionConverter : MvxValueConverter<ParameterFunctionalType, string>
    {
        protected override string Convert(ParameterFunctionalType value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case ParameterFunctionalType.None:
                    return Strings.MenuFunctionalTypeNoneDescription;

                case ParameterFunctionalType.Functional1:
                    return Strings.MenuFunctionalTypeConfirmSequenceDescription;

                case ParameterFunctionalType.Functional2:
                    return Strings.MenuFunctionalTypeLearningTripDescription;
                // Gives an empty string, so the bound view shows no text for unlisted types.
                default:
                    return string.Empty;
            }
        }
    }
}
