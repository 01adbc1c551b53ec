/*
 * Describes one user access level for display, taken either from a key collection or from a fixed
 * level, and maps it to an icon name and a summary.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class UserAccessLevelItemViewModel : BaseItemViewModel
    {
        private readonly IKeyCollection _keys;
        private readonly UserAccessLevel _accessLevel;

        /// <summary>
        /// The level from a key collection wins, and the fixed level is used only when the item was
        /// built without keys.
        /// </summary>
        public UserAccessLevel AccessLevel => _keys?.UserAccessLevel ?? _accessLevel;

        /// <summary>
        /// Null when built from a fixed level, because there is no key collection to summarise.
        /// </summary>
        public string Summary => _keys?.GetUserAccessLevelSummary();

        public string IconName
        {
            get
            {
                // Both one-time levels share the key icon, and any value not listed falls back to
                // the error icon.
                switch (AccessLevel)
                {
                    case UserAccessLevel.Admin:
                        return "ic_security_black_36dp";
                    case UserAccessLevel.UnlimitedOneTime:
                    case UserAccessLevel.LimitedOneTime:
                        return "ic_key_black_36dp";
                    case UserAccessLevel.LimitedUser:
                        return "ic_time_black_24dp";
                    case UserAccessLevel.UnlimitedUser:
                        return "ic_person_black_24dp";
                    case UserAccessLevel.NoValidKeys:
                        return "ic_nokey_black_36dp";
                    default:
                        return "ic_error_black_48dp";
                }
            }
        }


        public UserAccessLevelItemViewModel(UserAccessLevel accessLevel)
        {
            Guard.ValueExists(accessLevel);
            _accessLevel = accessLevel;
        }

        public UserAccessLevelItemViewModel(IKeyCollection keys)
        {
            Guard.NotNull(keys, nameof(keys));
            _keys = keys;
        }
    }
}
