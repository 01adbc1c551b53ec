/*
 * Wraps a single bound object in a one-item list for bindings that expect a collection, and
 * unwraps it on the way back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Converters;

namespace Torvitec.App.Core.Converters
{
    public class SingleItemListValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives an empty array, not a list that holds null.
            if (value == null)
                return Array.Empty<object>();

            return new List<object>(1) { value };
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // SingleOrDefault throws when the list holds more than one item and returns the
            // default for an empty list. A value that is not an IList<object> raises an
            // ArgumentException.
            if (value is IList<object> list)
                return list.SingleOrDefault();

            throw new ArgumentException($"The given value is no {nameof(IList)}", nameof(value));
        }
    }
}
