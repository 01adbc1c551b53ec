/*
 * Defines page view models whose body is one fixed text. The privacy page sets its title and
 * returns its text from the string resources.
 */
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels.LegalNotice
{
    public abstract class LegalNoticeViewModel : Torvitec.App.Core.ViewModels.PageViewModel
    {
        public abstract string Text { get; }
    }

    public class PrivacyViewModel : LegalNoticeViewModel
    {
        public PrivacyViewModel()
        {
            Title = Strings.ViewPrivacy;
        }

        public override string Text => Strings.ViewPrivacyText;
    }
}
