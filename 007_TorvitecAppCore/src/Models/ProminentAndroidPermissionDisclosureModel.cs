/*
 * Carries the texts, image name, MAUI permission and skippable flag for one permission disclosure
 * entry.
 */
using System;
using Microsoft.Maui.ApplicationModel;

namespace Torvitec.App.Core.Models
{
	public class ProminentAndroidPermissionDisclosureModel
	{
		public String Title { get; set; }
		public String Description { get; set; }
		public String ImageName { get; set; }
		public Permissions.BasePermission BasePermission { get; set; }
		public Boolean Skippable { get; set; }
	}

}
