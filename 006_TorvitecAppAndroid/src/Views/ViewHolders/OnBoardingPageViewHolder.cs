/*
 * Holds the image, title and description views of one onboarding page. They are looked up once
 * when the holder is created, so the adapter can fill them without searching again.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Torvitec.App.Android.Views.ViewHolders
{
    public class OnBoardingPageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Image;
        public TextView Title;
        public TextView Description;

        public OnBoardingPageViewHolder(View itemView) : base(itemView)
        {
            this.Image = itemView.FindViewById<ImageView>(Resource.Id.image);
            Description = itemView.FindViewById<TextView>(Resource.Id.description);
            Title = itemView.FindViewById<TextView>(Resource.Id.title);
        }
    }
}
