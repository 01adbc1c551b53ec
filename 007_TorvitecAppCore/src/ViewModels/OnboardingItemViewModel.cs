/*
 * Holds the title, body text and image address of one onboarding page. Each setter goes through
 * SetProperty so bound views are notified, and OnboardingViewModel shows these items in its
 * carousel.
 */
using Torvitec.Core;

namespace Torvitec.App.Core.ViewModels;

public class OnboardingItemViewModel : PageViewModel
{
    public string Title
    {
        get
        {
            return _title;
        }

        set
        {
            SetProperty(ref _title, value, nameof(Title));
        }
    }

    public string Content
    {
        get
        {
            return _content;
        }

        set
        {
            SetProperty(ref _content, value, nameof(Content));
        }
    }

    public string ImageUrl
    {
        get
        {
            return _imageUrl;
        }

        set
        {
            SetProperty(ref _imageUrl, value, nameof(ImageUrl));
        }
    }

    private string _imageUrl;
    private string _title;
    private string _content;
    
}
