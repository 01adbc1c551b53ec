/*
 * Contains method bodies that reference members of Android widgets, collections, commands and
 * MvvmCross types. Bindings and layout inflation reach these members at run time, and the
 * references here keep them in the build. Each method subscribes to events, reads and writes
 * properties, or calls constructors. The values it produces are discarded, and only the references
 * count.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using AndroidX.RecyclerView.Widget;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Torvitec.BleApp.Android
{
	/// <summary>
	/// Enthaelt Code, damit der Linker die verwendeten Typen und Member nicht entfernt.
	/// </summary>
	public class LinkerPleaseInclude
	{
		public void Include(Button button)
		{
			// Appending an empty string reads and writes Text, so both accessors of the property
			// and the Click event are referenced.
			button.Click += (s, e) => { button.Text = button.Text + ""; };
		}

		public void Include(AndroidRecyclerView.ViewHolder vh, MvxRecyclerView list)
		{
			vh.ItemView.Click += (sender, args) => { };
			vh.ItemView.LongClick += (sender, args) => { };
			// Setting null only serves to reference the ItemsSource setter. The ItemView Click and
			// LongClick events are referenced alongside it.
			list.ItemsSource = null;
			list.Click += (sender, args) => { };
		}

		public void Include(CheckBox checkBox)
		{
			checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked; };
		}

		public void Include(Switch @switch)
		{
			@switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked; };
		}

		public void Include(View view)
		{
			// Each statement reads and writes one property, which references the getter and setter
			// of ContentDescription, Elevation, Alpha and Pressed.
			view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + ""; };
			view.Elevation = view.Elevation + 1;
			view.Alpha = view.Alpha + .1F;
			view.Pressed = !view.Pressed;
		}

		public void Include(TextView text)
		{
			text.AfterTextChanged += (sender, args) => { text.Text = text.Text + ""; };
			text.Hint = text.Hint + "";
		}

		public void Include(CheckedTextView text)
		{
			text.AfterTextChanged += (sender, args) => { text.Text = text.Text + ""; };
			text.Hint = text.Hint + "";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked; };
		}

		public void Include(SeekBar sb)
		{
			sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
		}

		public void Include(RadioGroup radioGroup)
		{
			// The handler reads CheckedId from the event arguments and calls Check, so both are
			// referenced.
			radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
		}

		public void Include(RadioButton radioButton)
		{
			radioButton.CheckedChange += (sender, args) => radioButton.Checked = args.IsChecked;
		}

		public void Include(RatingBar ratingBar)
		{
			ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0f + ratingBar.Rating; };
		}

		public void Include(Activity act)
		{
			act.Title = act.Title + "";
		}

		public void Include(INotifyCollectionChanged changed)
		{
			changed.CollectionChanged += (s, e) =>
				{
					// The concatenation reads every property of the collection-changed arguments
					// that a binding might use.
					var str = "" + e.Action + e.NewItems + e.NewStartingIndex + e.OldItems + e.OldStartingIndex;
				};
		}

		public void Include(ICommand command)
		{
			command.CanExecuteChanged += (s, e) =>
				{
					// The handler references CanExecute, Execute and the CanExecuteChanged event.
					if (command.CanExecute(null))
						command.Execute(null);
				};
		}

		public void Include(MvxPropertyInjector injector)
		{
			// The parameter is overwritten. This only references the parameterless constructor and
			// Inject.
			injector = new MvxPropertyInjector();
			injector.Inject(injector);
		}

		public void Include(INotifyPropertyChanged changed)
		{
			changed.PropertyChanged += (sender, e) =>
				{
					var test = e.PropertyName;
				};
		}

		public void Include(MvxTaskBasedBindingContext context)
		{
			context.Dispose();
			// The block references Dispose and the parameterless constructor.
			using (var t = new MvxTaskBasedBindingContext()) {}
		}

		public void Include(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
		{
			// This references the three-argument constructor and Navigate taking a string.
			var ns = new MvxNavigationService(viewModelLoader, viewDispatcher, iocProvider);
			ns.Navigate("");
		}

		public void Include(ITextWatcher textWatcher)
		{
			// Reading Handle references the getter for this interface.
			IntPtr dummy = textWatcher.Handle;
		}

		public void Include(AlertDialog alert)
		{
			alert.DismissEvent += (sender, e) => alert.Dispose();
		}

		public void Include(Calendar calendar)
		{
			// Each assignment references one calendar class constructor. The variable is
			// overwritten every time.
			calendar = new ChineseLunisolarCalendar();
			calendar = new HebrewCalendar();
			calendar = new HijriCalendar();
			calendar = new JapaneseCalendar();
			calendar = new JapaneseLunisolarCalendar();
			calendar = new KoreanCalendar();
			calendar = new KoreanLunisolarCalendar();
			calendar = new PersianCalendar();
			calendar = new TaiwanCalendar();
			calendar = new TaiwanLunisolarCalendar();
			calendar = new ThaiBuddhistCalendar();
			calendar = new UmAlQuraCalendar();
		}

		public void Include(Context context)
		{
			// Layout inflation creates views through their constructors by reflection. These calls
			// keep the ViewStub, Space and each View constructor overload.
			new ViewStub(context);
			new View(context);
			new View(context, null);
			new View(context, null, 0);
			new View(context, null, 0, 0);
			new Space(context);
		}
	}
}
