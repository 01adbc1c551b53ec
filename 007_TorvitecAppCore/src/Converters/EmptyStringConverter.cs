using System;
using System.Globalization;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross.Converters;

namespace Torvitec.App.Core.Converters
{
    /// <summary>
    /// A converter which converts empty or null values into a predefined string value (e.g. a placeholder string) and vice versa. This converter is mostly useful if you want to use sorted lists
    /// which require to enforce a non null or empty string.
    /// </summary>
    public class EmptyStringConverter : MvxValueConverter<string, string>
    {
        #region Constructors

        /// <summary>
        /// Default constructor which produces <see cref="string.Empty"/> as placeholder text
        /// </summary>
        public EmptyStringConverter()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyStringConverter"/> class.
        /// </summary>
        /// <param name="placeholderText">Placeholder text.</param>
        public EmptyStringConverter(string placeholderText)
        {
            // A null placeholder is rejected here, but the public PlaceholderText setter does not
            // repeat this check.
            Guard.NotNull(placeholderText, nameof(placeholderText));

            PlaceholderText = placeholderText;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The placeholder text to use if the specified value is empty
        /// </summary>
        public string PlaceholderText { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <returns>The converted value.</returns>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the binding.</param>
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // IsNullOrEmpty is an extension call, so it also runs when value is null. Both null
            // and empty input give the placeholder. Only the forward direction is implemented in
            // this class.
            if (value.IsNullOrEmpty())
                return PlaceholderText;

            return value;
        }

        #endregion
    }
}
