/*
 * Formats bound values with the localized timestamp pattern. The doubled braces escape to literal
 * braces, so a pattern P becomes the composite format "{0:P}", which is passed to the base
 * converter.
 */
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Localization;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using MvvmCross.Converters;
using MvvmCross.UI;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Converters
{
    public class CommonTimestampFormatDatetimeValueConverter : StringFormatValueConverter
    {
        public CommonTimestampFormatDatetimeValueConverter()
            : base($"{{0:{Strings.CommonTimestampFormatDatetime}}}")
        {
        }
    }
}
