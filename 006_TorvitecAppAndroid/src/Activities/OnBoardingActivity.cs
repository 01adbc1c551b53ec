/*
 * Dialog-themed onboarding activity that pages through onboarding content in a ViewPager2, with
 * tab indicators and previous, next and close buttons. The page position is synced with the view
 * model in both directions. A page-change callback writes the selected page into Position, and the
 * Page binding moves the pager when Position changes. OnCreate resizes the window after the base
 * setup. UpdateViewReferences wires the adapter, callback and tab mediator, and CreateBindings
 * binds captions, visibility and commands.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels;
using Microsoft.Maui.Devices;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

namespace Torvitec.App.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.Dialog"
    )]
    [Register("eu.obratix.customers.torvitec.app.OnBoardingActivity")]
    [MvxActivityPresentation]
    public class OnBoardingActivity : BaseDialogActivity<OnboardingViewModel>
    {
        private OnBoardingPageAdapter? _adapter;

        private Button? PreviousButton { get; set; }
        private Button? NextButton { get; set; }
        private ImageView? CloseButton { get; set; }
        public ViewPager2 ViewPager { get; set; }
        private TabLayout? TabLayout { get; set; }
        private TextView? TitleText { get; set; }

        protected override int ContentLayout => Resource.Layout.view_onboarding;

        /// <summary>
        /// The getter reads the view model rather than the pager. The setter animates the pager,
        /// whose callback then writes the new position back to the view model.
        /// </summary>
        public int Page
        {
            get => ViewModel.Position;
            set => MoveToIndex(value);
        }

        public OnBoardingActivity() : base()
        {
        }

        public OnBoardingActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The window is sized as a fraction of the main display and truncated by the int cast.
            // For example, a 1080 by 2340 display gives 972 by 1989. If there is no window, the
            // sizing is skipped.
            var width = (int)(DeviceDisplay.MainDisplayInfo.Width * 0.9);
            var height = (int)(DeviceDisplay.MainDisplayInfo.Height * 0.85);

            Window?.SetLayout(width, height);
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            TitleText = this.SafeFindViewById<TextView>(Resource.Id.title);

            PreviousButton = this.SafeFindViewById<Button>(Resource.Id.previous_button);
            NextButton = this.SafeFindViewById<Button>(Resource.Id.next_button);
            CloseButton = this.SafeFindViewById<ImageView>(Resource.Id.ibtn_onboarding_close_view_onboarding);

            ViewPager = this.SafeFindViewById<ViewPager2>(Resource.Id.pager);
            TabLayout = this.SafeFindViewById<TabLayout>(Resource.Id.tabDots);

            // The null-forgiving operator assumes the lookup found the tab layout. Fixed mode with
            // centre gravity spreads the tabs evenly.
            TabLayout!.TabMode = TabLayout.ModeFixed;
            TabLayout.TabGravity = TabLayout.GravityCenter;

            _adapter = new OnBoardingPageAdapter(this, ViewModel);
            ViewPager.Adapter = _adapter;
            // Each page swipe pushes the new index into the view model.
            ViewPager.RegisterOnPageChangeCallback(new ViewPagerPageChange(ViewModel));

            var mediator =
                new TabLayoutMediator(
                    TabLayout,
                    ViewPager,
                    new TabConfigurationStrategy(this));
            // Attach creates one tab per adapter item and keeps tab selection and pager page in
            // step. It needs the adapter set above, because attaching without one fails.
            mediator.Attach();
        }

        private void MoveToIndex(int index)
        {
            // The true argument makes the page change animate.
            ViewPager.SetCurrentItem(index, true);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<OnBoardingActivity, OnboardingViewModel>(ViewModel);

            // OneTime reads the title only once, so later title changes are not shown.
            bindingSet.Bind(TitleText)
                .To(vm => vm.Title)
                .OneTime();

            bindingSet.Bind(PreviousButton)
                .To(vm => vm.PreviousCarouselView);

            bindingSet.Bind(NextButton)
                .To(vm => vm.NextCarouselView);

            bindingSet.Bind(NextButton)
                .For(b => b.BindVisible())
                .To(vm => vm.NextButtonVisible);

            bindingSet.Bind(PreviousButton)
                .For(b => b.BindVisible())
                .To(vm => vm.BackButtonVisible);

            bindingSet.Bind(PreviousButton)
                .For(b => b.Text)
                .To(vm => vm.PreviuosButtonCaption);

            bindingSet.Bind(NextButton)
                .For(b => b.Text)
                .To(vm => vm.NextButtonCaption);

            bindingSet.Bind(CloseButton)
                .For(b => b.BindClick())
                .To(vm => vm.CancelCommand);

            // Binds the activity's own Page property, so changes to Position reach the pager
            // through MoveToIndex.
            bindingSet.Bind(this)
                .For(me => me.Page)
                .To(vm => vm.Position);

            bindingSet.Apply();
        }

        /// <summary>
        /// Forwards every selected page index to the view model. A null view model is rejected when
        /// the callback is constructed.
        /// </summary>
        private class ViewPagerPageChange : ViewPager2.OnPageChangeCallback
        {
            private readonly OnboardingViewModel _viewModel;

            public ViewPagerPageChange(OnboardingViewModel viewModel)
            {
                _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            }

            public override void OnPageSelected(int position)
            {
                base.OnPageSelected(position);

                _viewModel.Position = position;
            }
        }
    }
}
