using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.ApiRequests;

namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    /// <summary>
    /// Parameter structure for recieving the result of the <see cref="KeyShareConfigurationViewModel"/>
    /// </summary>
    public class KeyShareResult
    {
        public bool TwoFactorAuthenticationEnabled { get; }
        public TwoFactorAuthenticationConfiguration Configuration { get; }

        /// <summary>
        /// Parameter structure for recieving the result of the <see cref="KeyShareConfigurationViewModel"/>
        /// </summary>
        /// <param name="twoFactorAuthenticationEnabled">State of the option key protection</param>
        /// <param name="configuration"><see cref="TwoFactorAuthenticationConfiguration"/> containing the selected data for a key validation</param>
        public KeyShareResult(bool twoFactorAuthenticationEnabled, TwoFactorAuthenticationConfiguration configuration = null)
        {
            TwoFactorAuthenticationEnabled = twoFactorAuthenticationEnabled;
            // Configuration is null when omitted, regardless of TwoFactorAuthenticationEnabled.
            Configuration = configuration;
        }
    }

    /// <summary>
    /// Adds nothing to the base; KeyShareResult is its result type.
    /// </summary>
    public class KeyShareResultParameter : BaseViewModelResultParameter<KeyShareResult>
    {
    }
}
