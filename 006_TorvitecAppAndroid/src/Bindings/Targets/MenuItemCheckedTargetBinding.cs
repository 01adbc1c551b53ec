/*
 * One-way binding target that sets a menu item's checked state from a bool source value. The item
 * itself is the binding target and must be non-null.
 */
using System;
using Android.Views;
using Torvitec.App.Android.Exceptions;
using Torvitec.Core;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;

namespace Torvitec.App.Android.Bindings.Targets
{
    public class MenuItemCheckedTargetBinding : MvxConvertingTargetBinding
    {
        public MenuItemCheckedTargetBinding(IMenuItem menuItem)
            : base(menuItem)
        {
            menuItem.NotNull(nameof(menuItem));
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var menuItem = (IMenuItem)target;
            
            // Android shows the checked state only on items marked checkable. A null value throws
            // on unboxing.
            menuItem.SetChecked((bool)value);
        }
    }
}
