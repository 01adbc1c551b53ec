using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Torvitec.App.Core.Services.Permissions
{
    /// <summary>
    /// The camera permission of the platform, under the interface the app asks for it by.
    /// </summary>
    public class CameraPermission : Camera, ICameraPermission
    {
    }
}
