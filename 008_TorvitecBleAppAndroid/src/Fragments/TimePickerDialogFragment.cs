/*
 * Shows the platform time picker as a dialog fragment and exposes the chosen time as a task.
 * Callers await Completion. OnTimeSet completes it with the picked hour and minute, and OnDestroy
 * cancels it if no time was picked. A lock serializes every access to the pending task source.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text.Format;
using Android.Widget;
using Torvitec.Core.Diagnostics;

namespace Torvitec.BleApp.Android.Fragments
{
    /// <summary>
    /// Registers the class under a fixed Java name, so Android can recreate the fragment by that
    /// name.
    /// </summary>
    [Register("eu.torvitec.ast.telnotra.TimePickerDialogFragment")]
    public class TimePickerDialogFragment : AndroidX.Fragment.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        private readonly TimeOnly _initialTime;

        private readonly object _lock = new object();
        private TaskCompletionSource<TimeOnly> _completion;

        /// <summary>
        /// Without an argument, the picker starts at the current local hour and minute, with
        /// seconds dropped.
        /// </summary>
        public TimePickerDialogFragment()
            : this(new TimeOnly(DateTime.Now.Hour, DateTime.Now.Minute))
        {
        }

        public TimePickerDialogFragment(TimeOnly initialTime)
        {
            _initialTime = initialTime;
            LeakDetection.Default.Track(this);
        }

        public TimePickerDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
          : base(javaReference, transfer)
        {
            LeakDetection.Default.Track(this);
        }

        protected void SetResult(TimeOnly result)
        {
            lock (_lock)
            {
                if (_completion is null)
                {
                    _completion = new TaskCompletionSource<TimeOnly>();
                }
                _completion.SetResult(result);
                // Clearing the source after completing it means the next read of Completion starts
                // a fresh, pending task.
                _completion = null;
            }
        }

        public Task<TimeOnly> Completion
        {
            get
            {
                lock (_lock)
                {
                    if (_completion is null)
                    {
                        _completion = new TaskCompletionSource<TimeOnly>();
                    }

                    return _completion.Task;
                }
            }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The clock uses 24-hour or AM/PM format according to the device's setting.
            return new TimePickerDialog(Context, this, _initialTime.Hour, _initialTime.Minute,
              DateFormat.Is24HourFormat(Context));
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            var result = new TimeOnly(hourOfDay, minute);
            SetResult(result);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            lock (_lock)
            {
                // A source still pending here means no time was set, so awaiters see cancellation
                // instead of waiting forever. A completed source was already cleared and is left
                // alone.
                if (_completion is not null)
                {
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
