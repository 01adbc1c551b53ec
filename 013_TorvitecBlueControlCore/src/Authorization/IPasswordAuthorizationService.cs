/*
 * Hashes input with a salt, and maps a string to a role.
 */
namespace Torvitec.BlueControl.Core.Authorization
{
    public interface IPasswordAuthorizationService
    {
        Role TryGrantServiceRole(string password);

        string HashWithSalt(string input);
    }
}
