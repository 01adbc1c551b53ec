/*
 * Login record with a fixed id, name and password; only the mobile number can be set.
 */
namespace Torvitec.BleApp.Core.Models
{
    using System;

    public interface IUserLoginData
    {
        Guid Id { get; }

        string LoginName { get; }

        string Password { get; }

        string MobileNumber { get; set; }
    }
}
