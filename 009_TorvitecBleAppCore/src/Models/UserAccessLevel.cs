/*
 * Access levels numbered 0 to 6, from Admin through the user and one-time kinds to NoValidKeys and
 * Unknown.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum UserAccessLevel
    {
        Admin,
        UnlimitedUser,
        LimitedUser,
        UnlimitedOneTime,
        LimitedOneTime,
        NoValidKeys,
        Unknown
    }
}
