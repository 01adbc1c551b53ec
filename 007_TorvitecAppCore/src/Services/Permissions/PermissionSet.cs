namespace Torvitec.App.Core.Services.Permissions
{
    /// <summary>
    /// Base of an app's collection of permission sets; each set is a <see cref="PermissionSetItem"/>.
    /// </summary>
    public abstract class PermissionSet
    {
    }
}
