/*
 * A logged-in user's id, login name, token and the moment until which the authentication is valid.
 */
using System;

namespace Torvitec.BleApp.Core.Models
{
    public interface IUserAuthentication
    {
        Guid Id { get; }

        string LoginName { get; }

        string Token { get; }

        DateTimeOffset ValidUntil { get; }
    }
}
