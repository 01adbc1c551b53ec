/*
 * Two MvvmCross one-way target bindings push a bool from the view model into Android menus. One
 * enables or disables every item in a menu group, the other a single menu item. Each declares bool
 * as its target type, so the binding engine converts values before SetValueImpl casts and applies
 * them.
 */
using System;
using Android.Views;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Torvitec.BleApp.Android.Bindings.Targets
{
    public class MenuGroupEnabledTargetBinding : MvxConvertingTargetBinding
    {
        /// <summary>
        /// Resource id of the menu group; SetGroupEnabled applies the value to every item that
        /// shares it.
        /// </summary>
        private readonly int _groupResourceId;

        public MenuGroupEnabledTargetBinding(
            IMenu menu, int groupResourceId, ILogger logger)
            : base(menu)
        {
            _groupResourceId = groupResourceId;

            // A null menu is only logged at trace level, and construction still goes on.
            if (menu == null)
                logger.LogTrace("Error - IMenu is null in " + GetType().Name);
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var IMenu = (IMenu)target;
            IMenu.SetGroupEnabled(_groupResourceId, (bool)value);
        }
    }

    public class MenuItemEnabledTargetBinding : MvxConvertingTargetBinding
    {
        public MenuItemEnabledTargetBinding(
            IMenuItem menuItem, ILogger logger)
            : base(menuItem)
        {
            if (menuItem == null)
                logger.LogTrace("Error - IMenuItem is null in " + GetType().Name);
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var iMenuItem = (IMenuItem)target;
            iMenuItem.SetEnabled((bool)value);
        }
    }
}
