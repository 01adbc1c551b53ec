/*
 * Two confirmation modes: none required, or confirmation by the user.
 */
namespace Torvitec.BlueControl.Core.Connection
{
    public enum Confirmation
    {
        None,
        User
    }
}
