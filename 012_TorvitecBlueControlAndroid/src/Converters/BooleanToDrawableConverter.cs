/*
 * Maps a boolean binding value to one of two drawables. Both drawables are loaded once from their
 * resource ids when the converter is built, so every conversion returns one of the same two
 * instances instead of loading the resources again.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics.Drawables;
using MvvmCross.Converters;

namespace Torvitec.BlueControl.Android.Converters
{
    public class BooleanToDrawableConverter : MvxValueConverter<bool, Drawable>
    {
        private readonly Drawable _trueDrawable;
        private readonly Drawable _falseDrawable;

        public BooleanToDrawableConverter(Context context, int trueDrawable, int falseDrawable)
        {
            _trueDrawable = context.GetDrawable(trueDrawable);
            _falseDrawable = context.GetDrawable(falseDrawable);
        }

        protected override Drawable Convert(bool value, Type targetType, object parameter, CultureInfo culture)
            => value ? _trueDrawable : _falseDrawable;
    }
}
