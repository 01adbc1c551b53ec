/*
 * A RecyclerAdapter subclass with no behaviour of its own. One constructor takes an MvvmCross
 * Android binding context, and the other lets the runtime wrap an existing Java instance.
 */
using System;
using Android.Runtime;
using Torvitec.App.Android.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Adapters
{
    public class ListMenuAdapter : RecyclerAdapter
    {
        public ListMenuAdapter(IMvxAndroidBindingContext bindingContext) 
            : base(bindingContext)
        {
        }

        public ListMenuAdapter(IntPtr javaReference, JniHandleOwnership transfer) 
            : base(javaReference, transfer)
        {
        }
    }
}
