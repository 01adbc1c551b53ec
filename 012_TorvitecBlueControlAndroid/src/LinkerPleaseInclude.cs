/*
 * Holds methods that only touch events, properties and constructors of Android widgets and
 * MvvmCross types. Nothing in them is meant to run. Each method references members that data
 * bindings reach only through reflection, so a linker that removes unreferenced code still finds
 * them used and keeps them. The handler bodies, such as toggling Checked or adding to Progress,
 * exist only to name a setter or method.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

using Android.Text;
using Android.Widget;
using Android.App;
using Android.Views;

using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Android
{
    /// <summary>
    /// The class is public and non-static so its methods are kept as referenced code.
    /// </summary>
    public class LinkerPleaseInclude
    {
		public void Include(Button button) {
			button.Click += (s, e) => {
				button.Text = button.Text ?? "";
			};
		}

		public void Include(CheckBox checkBox) {
			checkBox.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
				// Setting Checked keeps the property setter, and subscribing keeps the
				// CheckedChange event.
				checkBox.Checked = !checkBox.Checked;
			};
		}

		public void Include(Switch @switch) {
			@switch.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
				@switch.Checked = !@switch.Checked;
			};
		}

		public void Include(View view) {
			view.Click += (s, e) => {
				view.ContentDescription = view.ContentDescription ?? "";
			};
			view.LongClick += (s, e) => {
				view.ContentDescription = view.ContentDescription ?? "";
			};
			// Both assignments read and write each property, which keeps its getter and setter.
			view.Elevation = view.Elevation + 1;
			view.Alpha = view.Alpha + 0.1f;
		}

		public void Include(TextView text) {
			text.AfterTextChanged += (object sender, AfterTextChangedEventArgs args) => {
				text.Text = text.Text ?? "";
			};
			text.Hint = text.Hint ?? "";
		}

		public void Include(CheckedTextView text) {
			text.AfterTextChanged += (object sender, AfterTextChangedEventArgs args) => {
				text.Text = text.Text ?? "";
			};
			text.Hint = text.Hint ?? "";
		}

		public void Include(CompoundButton cb) {
			cb.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
				cb.Checked = !cb.Checked;
			};
		}

		public void Include(SeekBar sb) {
			sb.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs args) => {
				sb.Progress = sb.Progress + 1;
			};
		}

		public void Include(RadioGroup radioGroup) {
			radioGroup.CheckedChange += (object sender, RadioGroup.CheckedChangeEventArgs args) => {
				radioGroup.Check(args.CheckedId);
			};
		}

		public void Include(RadioButton radioButton) {
			radioButton.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
				radioButton.Checked = args.IsChecked;
			};
		}

		public void Include(RatingBar ratingBar) {
			ratingBar.RatingBarChange += (object sender, RatingBar.RatingBarChangeEventArgs args) => {
				ratingBar.Rating = 0 + ratingBar.Rating;
			};
		}

		public void Include(Activity act) {
			act.Title = act.Title ?? "";
		}

		public void Include(INotifyCollectionChanged changed) {
			changed.CollectionChanged += (s, e) => {
				// The interpolation reads every property of the event arguments, so none of those
				// getters is removed.
				var test = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
			};
		}

		public void Include(ICommand command) {
			command.CanExecuteChanged += (s, e) => {
				// This references CanExecuteChanged, CanExecute and Execute together, which
				// command bindings use.
				if (command.CanExecute(null)) command.Execute(null);
			};
		}

		public void Include(MvxPropertyInjector injector) {
			// Creating and using an injector keeps the constructor and the Inject method that
			// property injection needs.
			injector = new MvxPropertyInjector();
			injector.Inject(injector);
		}

		public void Include(INotifyPropertyChanged changed) {
			changed.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {
				var test = e.PropertyName;
			};
		}

        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            var mvxContext = new MvxTaskBasedBindingContext();
            mvxContext.Dispose();
        }

        public void Include(MvxNavigationService service, MvvmCross.ViewModels.IMvxViewModelLoader loader)
        {
            // Creating the service and calling Navigate with a string keeps that constructor and
            // the Navigate overload.
            service = new MvxNavigationService(loader, null, null);
            service.Navigate("");
        }

        public void Include(ITextWatcher textWatcher)
        {
            // Reading Handle keeps the ITextWatcher interface and its Handle property.
            var intPtr = textWatcher.Handle;
        }
	}
}
