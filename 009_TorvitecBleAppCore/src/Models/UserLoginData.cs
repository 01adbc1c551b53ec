/*
 * Mutable holder for a user's id, login name, password and mobile number.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public class UserLoginData : IUserLoginData
    {
        public Guid Id { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string MobileNumber { get; set; }

        public UserLoginData()
        {
            // Id starts as Guid.Empty until a caller sets it.
            Id = default(Guid);
        }
    }
}
