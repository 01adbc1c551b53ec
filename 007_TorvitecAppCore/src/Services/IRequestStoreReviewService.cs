/*
 * Requests an app store review for the app with the given identifier.
 */
namespace Torvitec.App.Core.Services
{
    public interface IRequestStoreReviewService
    {
        void RequestStoreReview(string appIdentifier);
    }
}
