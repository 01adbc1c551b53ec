/*
 * Plain RecyclerView adapter for the onboarding pages. Each page shows an image, a title and a
 * description taken from the view model's onboarding items. The image is looked up as a drawable
 * resource whose name is the item's ImageUrl.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.App.Android.Adapters
{
    public class OnBoardingPageAdapter : RecyclerView.Adapter
    {
        private readonly Context _context;
        private readonly OnboardingViewModel _viewModel;

        ViewGroup parentView;

        public OnBoardingPageAdapter(Context context, OnboardingViewModel viewModel)
        {
            _context = context;
            _viewModel = viewModel;
            // The count is captured once here. Because ItemCount is get-only, later changes to the
            // list do not change it.
            ItemCount = _viewModel.OnboardingItemViewModels.Count;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as OnBoardingPageViewHolder;
            var model = _viewModel.OnboardingItemViewModels[position];
            // GetIdentifier returns 0 when the package has no drawable with that name.
            var resourceId = _context.Resources.GetIdentifier(model.ImageUrl, "drawable", _context.PackageName);
            viewHolder.Image.SetImageResource(resourceId);
            viewHolder.Title.Text = model.Title;
            viewHolder.Description.Text = model.Content;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated against the parent with attachToRoot false, because RecyclerView attaches
            // row views itself.
            return new OnBoardingPageViewHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.view_onboarding_step, parent, false));
        }

        public override int ItemCount { get; }
    }
}
