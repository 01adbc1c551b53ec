/*
 * Shows a door cycle counter row with two label and value pairs, cycles since initial
 * commissioning and cycles since last maintenance, each text view filled one way from the
 * DoorCyclesViewModel. UpdateViewReferences looks up the four text views by id and CreateBindings
 * binds them, so the lookups must come first or the bindings would target null views.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance
{
    public class DoorCyclesViewHolder : BaseViewHolder<DoorCyclesViewModel>
    {
        /// <summary>
        /// Title and Subtitle take label strings from the view model, while Value and LastValue
        /// take the counts.
        /// </summary>
        private TextView Title { get; set; }
        private TextView Value { get; set; }
        private TextView Subtitle { get; set; }
        private TextView LastValue { get; set; }

        public DoorCyclesViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public DoorCyclesViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Title = FindViewById<TextView>(Resource.Id.textViewTitle);
            Value = FindViewById<TextView>(Resource.Id.textViewValue);
            Subtitle = FindViewById<TextView>(Resource.Id.textViewSubtitle);
            LastValue = FindViewById<TextView>(Resource.Id.textViewLastValue);
        }

        protected override void CreateBindings()
        {
            // Keeps whatever bindings the base class adds before this row adds its own.
            base.CreateBindings();
            
            var set = this.CreateBindingSet<DoorCyclesViewHolder, DoorCyclesViewModel>();
            
            set.Bind(Title)
                .For(v => v.BindText())
                .To(vm => vm.LabelDoorCycles)
                .OneWay();

            // These text bindings are one way: the view model updates the text, and nothing in the
            // view flows back.
            set.Bind(Value)
                .For(v => v.BindText())
                .To(vm => vm.CyclesSinceInitialCommissioning)
                .OneWay();
            
            set.Bind(Subtitle)
                .For(v => v.BindText())
                .To(vm => vm.LabelLastMaintenance)
                .OneWay();
            
            set.Bind(LastValue)
                .For(v => v.BindText())
                .To(vm => vm.CyclesSinceLastMaintenance)
                .OneWay();
            
            set.Apply();
       }
    }
}
