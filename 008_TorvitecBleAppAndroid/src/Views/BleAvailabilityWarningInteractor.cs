/*
 * Shows Bluetooth availability warnings in a single snackbar that stays on screen until it is
 * cleared. Assigning Interaction subscribes the handler to that interaction's Requested event.
 * Each request either dismisses the snackbar, when the value is null, or shows the warning's
 * message. When the warning can be resolved by the user, the snackbar gets an enable action that
 * dispatches the view model's RequestEnableCommand.
 */
using System;
using Android.Views;
using Google.Android.Material.Snackbar;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Input;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Views
{
    public class BleAvailabilityWarningInteractor : IDisposable
    {
        private readonly View _view;
        private readonly BleAvailabilityViewModel _viewModel;
        private IMvxInteraction<BleAvailabilityWarning> _interaction;
        /// <summary>
        /// The one snackbar currently on screen, or null when none is shown. Later warnings reuse
        /// it instead of stacking new ones.
        /// </summary>
        private Snackbar _snackbar;

        public IMvxInteraction<BleAvailabilityWarning> Interaction
        {
            get => _interaction;
            set
            {
                // Unsubscribing the previous interaction first stops a replaced interaction from
                // still driving this view.
                if(_interaction != null)
                    _interaction.Requested -= OnUpdateAvailabilityWarning;

                _interaction = value;
                _interaction.Requested += OnUpdateAvailabilityWarning;
            }
        }

        public BleAvailabilityWarningInteractor(View view, BleAvailabilityViewModel viewModel)
        {
            Guard.NotNull(view, nameof(view));
            Guard.NotNull(viewModel, nameof(viewModel));

            _view = view;
            _viewModel = viewModel;
        }

        private void OnUpdateAvailabilityWarning(object sender, MvxValueEventArgs<BleAvailabilityWarning> e)
        {
            var warning = e.Value;

            // A null value means the condition has cleared, so the snackbar is removed and
            // forgotten, and the next warning creates a fresh one.
            if (warning == null) //dismiss!
            {
                if (_snackbar != null)
                {
                    _snackbar.Dismiss();
                    _snackbar = null;
                }

                return;
            }

            // Updating the existing snackbar in place keeps exactly one warning on the view.
            if (_snackbar != null)
            {
                try
                {
                    _snackbar.SetText(warning.Message);

                    // For a warning the user cannot resolve, the empty action text clears an
                    // enable button that an earlier resolvable warning may have set.
                    if (warning.UserResolvable)
                    {
                        _snackbar.SetAction(Strings.BleActionEnable, v => Commands.Dispatch(_viewModel.RequestEnableCommand));
                    }
                    else
                        _snackbar.SetAction(string.Empty, v => { });
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    // LengthIndefinite keeps the snackbar up until a null warning dismisses it.
                    _snackbar = Snackbar.Make(_view, warning.Message, Snackbar.LengthIndefinite);

                    if (warning.UserResolvable)
                    {
                        _snackbar.SetAction(Strings.BleActionEnable, v => Commands.Dispatch(_viewModel.RequestEnableCommand));
                    }

                    _snackbar.Show();
                }
                catch
                {
                }
            }
        }

        public void Dispose()
        {
            _snackbar?.Dispose();
            _snackbar = null;
        }
    }
}
