/*
 * One-way binding target that enables or disables all items in a single group of an Android menu
 * from a bool source value. The menu is the binding target, and the group id is fixed at
 * construction.
 */
using System;
using Android.Views;
using Torvitec.Core;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Torvitec.App.Android.Bindings.Targets
{
    public class MenuGroupEnabledTargetBinding : MvxConvertingTargetBinding
    {
        private readonly int _groupResourceId;

        public MenuGroupEnabledTargetBinding(IMenu menu, int groupResourceId)
            : base(menu)
        {
            menu.NotNull(nameof(menu));

            _groupResourceId = groupResourceId;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var menu = (IMenu)target;
            // The value is unboxed directly, so a null or non-bool value throws instead of being
            // treated as false.
            menu.SetGroupEnabled(_groupResourceId, (bool)value);
        }
    }
}
