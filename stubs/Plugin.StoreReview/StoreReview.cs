// Stand-in for Plugin.StoreReview (CrossStoreReview): a plain host with no store; a review request
// is written to the console and does nothing else.
namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static bool IsSupported => true;

        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        public Task RequestReview(bool testMode)
        {
            Console.WriteLine("[StoreReview] review requested");
            return Task.CompletedTask;
        }
    }
}
