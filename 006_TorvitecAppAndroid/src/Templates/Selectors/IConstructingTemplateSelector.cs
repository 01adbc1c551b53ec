/*
 * Extends the MvvmCross template selector so an implementation can also build the view holder for
 * a given view type, inflated view and binding context.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Torvitec.App.Android.Templates.Selectors
{
    public interface IConstructingTemplateSelector : IMvxTemplateSelector
    {
        MvxRecyclerViewHolder ConstructViewHolder(int viewType, View view, MvxAndroidBindingContext bindingContext);
    }
}
