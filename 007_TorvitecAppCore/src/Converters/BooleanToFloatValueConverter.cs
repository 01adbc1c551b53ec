/*
 * Turns a bool binding value into one of two floats, 1.0 for true and 0.0 for false by default.
 * Both values can be set after construction.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Torvitec.App.Core.Converters
{
    /// <summary>
    /// A converter for converting a boolean value to a float value and vice versa.
    /// </summary>
    public class BooleanToFloatValueConverter : MvxValueConverter<bool, float>
    {
        public float TrueValue { get; set; }
        public float FalseValue { get; set; }

        public BooleanToFloatValueConverter() 
            : this(1.0f, 0.0f)
        { }

        public BooleanToFloatValueConverter(float trueValue, float falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        protected override float Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == false)
                return FalseValue;

            return TrueValue;
        }

        /// <summary>
        /// The back conversion is an exact float equality test against TrueValue. Any other float
        /// gives false, so with the default 1.0 a nearly equal 0.9999 converts back to false.
        /// </summary>
        protected override bool ConvertBack(float value, Type targetType, object parameter, CultureInfo culture)
        {
            return TrueValue.Equals(value);
        }
    }
}
