/*
 * Describes permission requests to disclose to the user, each with a title, description, image
 * name, Xamarin.Essentials permission and a skippable flag. It also bundles a list of them as a
 * view model parameter.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Torvitec.BleApp.Core.Models
{
    public class ProminentAndroidPermissionDisclosureModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageName { get; set; }
        public Permissions.BasePermission BasePermission { get; set; }
        public bool Skippable { get; set; }
    }
}

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public class ProminentPermissionDisclosureParameter
    {
        public IList<ProminentAndroidPermissionDisclosureModel> PermissionRequests { get; }

        public ProminentPermissionDisclosureParameter(IList<ProminentAndroidPermissionDisclosureModel> permissionRequests)
        {
            Torvitec.Core.Guard.NotNull(permissionRequests, nameof(permissionRequests));
            PermissionRequests = permissionRequests;
        }
    }
}
