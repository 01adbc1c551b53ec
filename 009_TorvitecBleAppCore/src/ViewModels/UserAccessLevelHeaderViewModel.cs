/*
 * Header row for an appliance's key list. It reuses the access-level icon and summary from its
 * base class and adds a heading: the admin keys text for the Admin level and the general keys text
 * for every other level.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.ViewModels.TabOverview;
using Torvitec.Core;
using MvvmCross.Localization;


namespace Torvitec.BleApp.Core.ViewModels
{
    public class UserAccessLevelHeaderViewModel : UserAccessLevelItemViewModel
    {
        private readonly IMvxLanguageBinder _languageBinder;

        public ApplianceDetailViewModel ParentViewModel { get; set; }

        /// <summary>
        /// Only the three-argument constructor supplies the text provider this property reads, and
        /// that constructor also sets ParentViewModel.
        /// </summary>
        public string KeysHeader => AccessLevel == UserAccessLevel.Admin
                                        ? _languageBinder.GetText("view_appliancedetail_keys_admin")
                                        : _languageBinder.GetText("view_appliancedetail_keys");

        public UserAccessLevelHeaderViewModel(UserAccessLevel accessLevel)
            : base(accessLevel)
        {
        }

        public UserAccessLevelHeaderViewModel(IKeyCollection keys) : base(keys)
        {
        }

        public UserAccessLevelHeaderViewModel(IKeyCollection keys, ApplianceDetailViewModel parent, IMvxLanguageBinder textProvider) : base(keys)
        {
            Guard.NotNull(parent, nameof(parent));
            Guard.NotNull(textProvider, nameof(textProvider));
            this.ParentViewModel = parent;
            this._languageBinder = textProvider;
        }
    }
}
