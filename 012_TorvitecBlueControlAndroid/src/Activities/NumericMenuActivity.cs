/*
 * Lets the user type a numeric value for a menu entry. It looks up the displays, header, input
 * box, unit and error labels and the continue button, then binds them to the view model. The input
 * text is bound two-way to the raw string. The view model's validity and error text drive the
 * error label and whether continue is enabled, and continue runs the command that opens the next
 * view. On each resume the current text is selected and focused so typing replaces it.
 */
namespace Torvitec.BlueControl.Android.Activities
{
	using System;
	using global::Android.App;
	using global::Android.Content.PM;
	using global::Android.Runtime;
	using global::Android.Widget;
	using Torvitec.App.Android.Activities;
	using Torvitec.App.Android.Bindings;
	using Torvitec.App.Android.Converters;
	using Torvitec.BlueControl.Core.Converters;
	using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Platforms.Android.Presenters.Attributes;
	
	
	[Activity(Theme="@style/AppTheme", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	[global::Android.Runtime.Register("eu.obratix.customers.torvitec.bluecontrol.NumericMenuActivity")]
	[MvxActivityPresentationAttribute()]
	public class NumericMenuActivity : BindingActivity<NumericMenuViewModel>
	{
		/// <summary>
		/// Container for the left display; the text view showing the menu number is looked up
		/// inside it.
		/// </summary>
		private global::Android.Views.View DisplayLeft { get; set; }
		
		private global::Android.Views.View DisplayRight { get; set; }
		
		private global::Android.Widget.TextView DisplayValueLeft { get; set; }
		
		private global::Android.Widget.TextView HeaderText { get; set; }
		
		private global::Android.Widget.Button ContinueButton { get; set; }
		
		private global::Android.Widget.EditText InputText { get; set; }
		
		private global::Android.Widget.TextView UnitLabel { get; set; }
		
		private global::Android.Widget.TextView InvalidInputLabel { get; set; }
		
		protected override int ContentLayout
		{
			get { return 2131493038; }
		}
		
		public NumericMenuActivity() : 
				base()
		{
			global::Torvitec.Core.Diagnostics.LeakDetection.Default.Track(this);
		}

		public NumericMenuActivity(global::System.IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : 
				base(ptr, ownership)
		{
		}
		
		protected override void UpdateViewReferences()
		{
			base.UpdateViewReferences();
			this.DisplayLeft = this.SafeFindViewById<global::Android.Views.View>(2131296623);
			this.DisplayRight = this.SafeFindViewById<global::Android.Views.View>(2131296624);
			// This searches only inside DisplayLeft, not the whole activity, so DisplayLeft must
			// already have been found.
			this.DisplayValueLeft = this.DisplayLeft.FindViewById<global::Android.Widget.TextView>(2131296427);
			this.HeaderText = this.SafeFindViewById<global::Android.Widget.TextView>(2131296581);
			this.ContinueButton = this.SafeFindViewById<global::Android.Widget.Button>(2131296398);
			this.InputText = this.SafeFindViewById<global::Android.Widget.EditText>(2131296625);
			this.UnitLabel = this.SafeFindViewById<global::Android.Widget.TextView>(2131296811);
			this.InvalidInputLabel = this.SafeFindViewById<global::Android.Widget.TextView>(2131296815);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Selecting everything before requesting focus makes the first keystroke replace the
			// shown value instead of appending to it.
			this.SelectText();
			this.InputText.RequestFocus();
		}
		
		protected override void CreateBindings()
		{
			base.CreateBindings();
			global::MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<NumericMenuActivity, NumericMenuViewModel> set;
			if ((base.ViewModel.HasInfo))
			{
				MenuItemBindingSet menuItemBindingSet;
				menuItemBindingSet = this.CreateMenuItemBindingSet(2131558400);
				menuItemBindingSet.Bind(2131296530, base.ViewModel.ShowInfoCommand);
			}

			// No view model is passed here, so the set binds against the activity's own binding
			// context.
			set = this.CreateBindingSet<NumericMenuActivity, NumericMenuViewModel>();

			set.Bind(this.SupportActionBar).For(sab => sab.Title)
				.To(v => v.Title)
				.OneWay();

			set.Bind(this.UnitLabel)
				.To(vm => vm.InputUnit)
				.OneWay();

			// Shows the header's first menu number as text through a converter; the right display
			// is hidden just below and gets no binding.
			set.Bind(this.DisplayValueLeft)
				.To(vm => vm.HeaderViewModel.FirstMenuNumber)
				.WithConversion(new MenuNumberToStringConverter(), null)
				.OneWay();
			this.DisplayRight.Visibility = global::Android.Views.ViewStates.Gone;

			set.Bind(this.HeaderText)
				.To(vm => vm.HeaderViewModel.Title)
				.OneWay();

			// Two-way, so every edit the user makes is written back to RawStringInput on the view
			// model.
			set.Bind(this.InputText)
				.To(vm => vm.RawStringInput)
				.TwoWay();
			set.Bind(this.InputText).For(v => v.Hint)
				.To(vm => vm.PlaceholderText)
				.OneWay();

			set.Bind(this.InvalidInputLabel)
				.To(vm => vm.InvalidInputText)
				.OneWay();
			// Visibility follows HasInvalidInputText through a converter, so the error label shows
			// only while the view model flags invalid input.
			set.Bind(this.InvalidInputLabel).For(v => v.Visibility)
				.To(vm => vm.HasInvalidInputText)
				.OneWay()
				.WithConversion(new VisibleInvisibleConverter(), null);

			set.Bind(this.ContinueButton)
				.To(vm => vm.OpenNextViewCommand)
				.OneWay();
			// Continue stays disabled while IsRawStringInputValid is false, so this button cannot
			// trigger the next-view command with invalid input.
			set.Bind(this.ContinueButton).For(b => b.Enabled)
				.To(vm => vm.IsRawStringInputValid)
				.OneWay();
			set.Apply();
		}
		
		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first, and then the instance is removed from the leak tracker it
			// joined in the parameterless constructor.
			base.Dispose(disposing);
			global::Torvitec.Core.Diagnostics.LeakDetection.Default.StopTracking(this);
		}
		
		private void SelectText()
		{
			this.InputText.SelectAll();
		}
	}
}
