/*
 * Shows the terms of use, with the text chosen by the configured customer app id.
 */
using Torvitec.BleApp.Core.Configurations;

namespace Torvitec.BleApp.Core.ViewModels.LegalNotice
{
    public class TermsOfUseViewModel : LegalNoticeViewModel
    {
        public TermsOfUseViewModel()
        {
            Title = Strings.ViewTermsOfUse;
        }

        public override string Text
        {
            get
            {
                // The ids are checked one after another: four specific ids each get their own
                // text, and any other id falls back to ViewTermsOfUseText. The id is read on each
                // get, so the text follows the current configuration value.
                if (OemConfiguration.CustomerAppId == CustomAppId.Midazo)
                {
                    return Strings.ViewTermsOfUseTextMidazo;
                }

                if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec)
                {
                    return Strings.ViewTermsOfUseTextCynetec;
                }

                if (OemConfiguration.CustomerAppId == CustomAppId.Cymero)
                {
                    return Strings.ViewTermsOfUseTextCymero;
                }

                if (OemConfiguration.CustomerAppId == CustomAppId.Velretix)
                {
                    return Strings.ViewTermsOfUseTextVelretix;
                }

                return Strings.ViewTermsOfUseText;
            }
        }
    }
}
