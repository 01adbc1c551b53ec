/*
 * Generic base activity for MvvmCross view models. OnCreate sets ContentLayout as the content
 * view. If HasToolbar is true it makes the toolbar the action bar. It then calls
 * UpdateViewReferences before CreateBindings, so subclasses find their views before binding them.
 * An optional MenuItemBindingSet gets the first chance to inflate the options menu and handle
 * selections; otherwise the base activity's behaviour applies.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Bindings;
using MvvmCross.ViewModels;

namespace Torvitec.App.Android.Activities
{
    public abstract class BindingActivity<TViewModel> : BaseActivity<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Stays null until a CreateMenuItemBindingSet overload runs. Each call replaces the
        /// previous set.
        /// </summary>
        private MenuItemBindingSet? _menuItemBindingSet;

        protected abstract int ContentLayout { get; }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // If there is no set, or Inflate returns false, the base behaviour is used.
            if (_menuItemBindingSet?.Inflate(MenuInflater, menu) ?? false)
            {
                return true;
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_menuItemBindingSet?.Handle(item) ?? false)
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Only takes effect if it is changed before OnCreate runs, for example in a subclass
        /// constructor.
        /// </summary>
        protected bool HasToolbar { get; set; } = true;

        protected BindingActivity()
        {
        }

        protected BindingActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            // The layout must be set first, because the toolbar lookup and the subclass view
            // lookups search it.
            SetContentView(ContentLayout);

            if (HasToolbar)
            {
                SetupActionBar();
            }

            UpdateViewReferences();
            CreateBindings();
        }

        protected virtual void SetupActionBar()
        {
            var toolbar = this.SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            // Shows the up arrow. Taps on it reach OnOptionsItemSelected as the platform Home
            // item.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        protected virtual void UpdateViewReferences()
        {
            // Implementors can override this method to find their views.
        }

        protected virtual void CreateBindings()
        {
            // Implementors can (should) override this method to bind their set of views to a view model.
        }

        /// <summary>
        /// The set must exist before the system calls OnCreateOptionsMenu, or it cannot inflate the
        /// menu.
        /// </summary>
        protected MenuItemBindingSet CreateMenuItemBindingSet(int menuResourceId)
        {
            _menuItemBindingSet = new MenuItemBindingSet(menuResourceId);
            return _menuItemBindingSet;
        }

        protected MenuItemBindingSet CreateMenuItemBindingSet()
        {
            _menuItemBindingSet = new MenuItemBindingSet();
            return _menuItemBindingSet;
        }
    }
}
