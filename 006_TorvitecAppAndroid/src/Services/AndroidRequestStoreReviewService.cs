using Torvitec.App.Core.Services;
using Torvitec.Core.Threading.Tasks;
using Plugin.StoreReview;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// <see cref="IRequestStoreReviewService"/> implementation for the Android platform.
    /// </summary>
    public class AndroidRequestStoreReviewService : IRequestStoreReviewService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidRequestStoreReviewService"/> class.
        /// </summary>
        public AndroidRequestStoreReviewService()
        {
        }

        /// <inheritdoc />
        public void RequestStoreReview(string appIdentifier)
        {
            // Does nothing where the plugin is not supported. The review request is not awaited,
            // so this returns at once.
            if(CrossStoreReview.IsSupported)
            {
                CrossStoreReview.Current.RequestReview(false).InterceptFailures();
            }
        }
    }
}
