/*
 * The two kinds of two-factor receiver: SMS or email.
 */
namespace Torvitec.BleApp.Core.Models.ApiRequests
{
    public enum TwoFactorReceiverKind
    {
        Sms,
        Email
    }
}
