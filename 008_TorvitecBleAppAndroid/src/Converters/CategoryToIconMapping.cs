using System.Globalization;
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.BleApp.Android.Converters
{
    /// <summary>
    /// Drawable names of the channel categories: "ic_channel_" and the lower-cased category, e.g.
    /// "ic_channel_gate"; the partial opening of a parcel position ends in "_parcel", the large set
    /// in "_large".
    /// </summary>
    public class CategoryToIconMapping
    {
        public string IconForCategory(ChannelCategory category, bool isLarge, bool isParcelPosition)
        {
            var iconName = "ic_channel_" + category.ToString().ToLower(CultureInfo.InvariantCulture);
            if (isParcelPosition && category == ChannelCategory.Partial)
                iconName += "_parcel";

            return isLarge ? iconName + "_large" : iconName;
        }
    }
}
