/*
 * Defines three read-only strings for one onboarding item: title, content and image URL.
 */
namespace Forms.UI.Controls.Model
{
    public interface IOnboardingModel
    {
        string Title { get; }
        string Content { get; }
        string ImageUrl { get; }
    }
}
