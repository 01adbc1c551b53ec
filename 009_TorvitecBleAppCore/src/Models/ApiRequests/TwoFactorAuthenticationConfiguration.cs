namespace Torvitec.BleApp.Core.Models.ApiRequests
{
    /// <summary>
    /// How the password of a key secured by a second factor reaches its receiver.
    /// </summary>
    public class TwoFactorAuthenticationConfiguration
    {
        public TwoFactorAuthenticationConfiguration(TwoFactorReceiverKind sendType, string contact)
        {
            SendType = sendType;
            Contact = contact;
        }

        public TwoFactorReceiverKind SendType { get; }

        /// <summary>
        /// The mobile number or e-mail address the password is sent to.
        /// </summary>
        public string Contact { get; }
    }
}
