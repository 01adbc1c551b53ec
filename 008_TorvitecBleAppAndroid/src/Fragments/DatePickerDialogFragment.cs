/*
 * Shows an Android date picker as a dialog fragment and hands the chosen date to callers as a Task
 * from Completion. Completion and SetResult share one lazily created TaskCompletionSource under a
 * lock. OnDateSet completes it with the picked date, and OnDestroy cancels it if it is still
 * pending. The constructors and Dispose report the instance to leak detection.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Torvitec.App.Core.Extensions.System;
using Torvitec.BleApp.Core.Extensions.System;
using Torvitec.Core.Diagnostics;
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Android.Fragments
{
	[Register("eu.torvitec.ast.telnotra.DatePickerDialogFragment")]
	public class DatePickerDialogFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
	{
		/// <summary>
		/// Android's picker numbers months 0–11 while DateOnly uses 1–12; for example, March is 2
		/// in the picker and 3 here.
		/// </summary>
		private const int JavaMonthOffset = 1;

		readonly System.Object _lock = new System.Object();

		private TaskCompletionSource<DateOnly>? _completion;

		private readonly DateOnly _initialDate;
		private DateOnly? _minDate;
		private DateOnly? _maxDate;

		public DatePickerDialogFragment() : this(DateOnly.FromDateTime(DateTime.Today)) { }

		public DatePickerDialogFragment(DateOnly initialDate)
		{
			_initialDate = initialDate;
			LeakDetection.Default.Track(this);
		}

		public DatePickerDialogFragment(DateOnly initialDate, DateOnly? minDate, DateOnly? maxDate)
		{
			_initialDate = initialDate;
			_minDate = minDate;
			_maxDate = maxDate;
			LeakDetection.Default.Track(this);
		}

		public DatePickerDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Task<DateOnly> Completion
		{
			get
			{
				lock (_lock)
				{
					if (_completion == null)
					{
						_completion = new TaskCompletionSource<DateOnly>();
					}
					return _completion.Task;
				}
			}
		}

		protected void SetResult(DateOnly result)
		{
			lock (_lock)
			{
				if (_completion == null)
				{
					_completion = new TaskCompletionSource<DateOnly>();
				}
				_completion.SetResult(result);
				// Clearing the source makes a later Completion call start a new task instead of
				// returning the finished one.
				_completion = null;
			}
		}

		public override Dialog OnCreateDialog(Bundle? savedInstanceState)
		{
			var dialog = new DatePickerDialog(Context, this, _initialDate.Year, _initialDate.Month - JavaMonthOffset, _initialDate.Day);

			if (_minDate != null)
			{
				// The picker takes its limits as Unix milliseconds, so each DateOnly is converted
				// first.
				dialog.DatePicker.MinDate = ((DateOnly)_minDate!).ToUnixTimeStampMilliseconds();
			}

			if (_maxDate != null)
			{
				dialog.DatePicker.MaxDate = ((DateOnly)_maxDate!).ToUnixTimeStampMilliseconds();
			}

			return dialog;
		}

		public void OnDateSet(global::Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
		{
			var value = new DateOnly(year, month + JavaMonthOffset, dayOfMonth);
			SetResult(value);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			lock (_lock)
			{
				if (_completion != null)
				{
					// If the dialog is destroyed without a date being set, the pending task is
					// cancelled, so awaiting callers get a cancellation instead of waiting
					// forever.
					_completion.SetCanceled();
					_completion = null;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			LeakDetection.Default.MarkDisposed(this);
		}
	}
}
