/*
 * Immutable implementation of IOnboardingModel whose get-only properties are set once, by the
 * constructor.
 */
namespace Forms.UI.Controls.Model
{
    public class OnboardingModel : IOnboardingModel
    {
        /// <summary>
        /// Stores each argument exactly as passed, with no null or format checks.
        /// </summary>
        public OnboardingModel(string title, string content, string imageUrl)
        {
            this.Title = title;
            this.Content = content;
            this.ImageUrl = imageUrl;
        }

        public string Title { get; }
        public string Content { get; }
        public string ImageUrl { get; }
    }
}
