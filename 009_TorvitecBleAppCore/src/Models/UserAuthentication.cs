/*
 * Mutable holder for a user's id, login name, session token and token expiry.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public class UserAuthentication : IUserAuthentication
    {
        public Guid Id { get; set; }
        public string LoginName { get; set; }
        public string Token { get; set; }
        public DateTimeOffset ValidUntil { get; set; }
        
        public UserAuthentication()
        {
            // Id starts as Guid.Empty until a caller sets it.
            Id = default(Guid);
        }
    }
}
