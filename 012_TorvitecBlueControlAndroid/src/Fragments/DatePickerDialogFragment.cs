/*
 * Presents a date-picker dialog and exposes the user's choice as an awaitable task. Completion
 * lazily creates a task completion source under a shared lock. OnDateSet converts the picker's
 * date and completes that source, and OnDestroy cancels one that is still pending so awaiters are
 * not left waiting. Each result or cancellation clears the source, so a later read of Completion
 * starts a fresh task.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Torvitec.Core.Diagnostics;
using Java.Interop;

namespace Torvitec.BlueControl.Android.Fragments
{
    [Register("eu.obratix.customers.torvitec.bluecontrol.DatePickerDialogFragment")]
    public class DatePickerDialogFragment : DialogFragment, global::Android.App.DatePickerDialog.IOnDateSetListener
    {
        #region Constructors
        /// <summary>
        /// Registers the instance with leak detection; Dispose stops tracking it.
        /// </summary>
        public DatePickerDialogFragment( DateOnly initialDate )
        {
            _initialDate = initialDate;

            LeakDetection.Default.Track( this );
        }


        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object. The initial date keeps its
        /// default and the instance is not registered with leak detection.
        /// </summary>
        public DatePickerDialogFragment( IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer ) : base( javaReference, transfer )
        {
        }
        #endregion

        #region Public properties
        public Task<DateOnly> Completion
        {
            get
            {
                lock ( _lock )
                {
                    // Repeated reads before a result all share one task.
                    if ( _completion == null )
                        _completion = CreateTaskCompletionSource();

                    return _completion.Task;
                }
            }
        }
        #endregion

        #region Protected methods

        protected void SetResult( DateOnly result )
        {
            lock ( _lock )
            {
                if ( _completion == null )
                    _completion = CreateTaskCompletionSource();

                _completion.SetResult( result );
                _completion = null;
            }
        }
        #endregion

        #region Public methods
        public void OnDateSet( DatePicker view, int year, int month, int dayOfMonth )
        {
            // Java months are zero-based, so March arrives as 2 and becomes 3 after adding the
            // offset.
            DateOnly date = new DateOnly( year, month + JavaMonthOffset, dayOfMonth );

            SetResult( date );
        }



        public override void OnDestroy()
        {
            base.OnDestroy();

            lock ( _lock )
            {
                if ( _completion != null )
                {
                    // Awaiting a cancelled task throws a TaskCanceledException.
                    _completion.SetCanceled();
                    _completion = null;
                }
            }
        }


        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
            LeakDetection.Default.StopTracking( this );
        }
        #endregion

        #region Private methods

        private TaskCompletionSource<DateOnly> CreateTaskCompletionSource()
        {
            // Running continuations asynchronously keeps awaiter code from executing inline while
            // SetResult or OnDestroy still holds the lock.
            return new TaskCompletionSource<DateOnly>( TaskCreationOptions.RunContinuationsAsynchronously );
        }
        #endregion

        #region Private properties
        private const int JavaMonthOffset = 1;

        private TaskCompletionSource<DateOnly>? _completion = null;
        private readonly DateOnly _initialDate;
        private readonly object _lock = new object();
        #endregion
    }
}
