/*
 * Shows a camera scanner for QR and Data Matrix codes and binds the screen's labels, buttons and
 * Bluetooth warning panel to a scan view model. The scanner view is created lazily, only once the
 * view model reports the camera can be used. It is started in OnResume, and in OnPause it is
 * stopped and detached from its card container. Changes to the view model's IsBusy pause or resume
 * frame analysis. Changes to CanUseCamera create and start the scanner or stop it. Each decoded
 * code is mapped to the app's data code format and dispatched through the view model's scan result
 * command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Graphics;
using AndroidX.CardView.Widget;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Android.Services;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using Torvitec.Core.Threading.Tasks;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using MvvmCross;
using MvvmCross.Binding.Combiners;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.WeakSubscription;
using ZXing;
using ZXing.Mobile;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [global::Android.App.Activity(Theme = "@style/AppTheme")]
    [global::Android.Runtime.Register("com.example.bluecontrol.ScanDataCodeActivity")]
    public class ScanDataCodeActivity : BindingActivity<ScanDataCodeBaseViewModel>
    {
        /// <summary>
        /// Weak subscriptions created in OnCreate for the IsBusy and CanUseCamera property changes,
        /// kept so Dispose can end them.
        /// </summary>
        private IDisposable _isBusyChangedSubscription;
        private IDisposable _canUseCameraSubscription;

        protected TextView HeaderLabel { get; set; }
        protected TextView SubheaderText { get; set; }
        protected Button ContinueButton { get; set; }

        protected CardView ScanContainer { get; set; }
        /// <summary>
        /// Null until the camera can be used. Once created it is kept in this field, and
        /// StartScanner re-adds it to ScanContainer after StopScanner has removed it.
        /// </summary>
        protected ZXingSurfaceView ScannerFragment { get; set; }

        protected TextView ErrorText { get; set; }

        protected TextView QrCodePositionLabel { get; set; }
        protected TextView ListAllDevicesInRange { get; set; }

        protected ViewGroup BluetoothErrorContainer { get; set; }
        protected TextView BluetoothError { get; set; }
        protected TextView BluetoothErrorDescription { get; set; }
        protected Button BluetoothErrorButton { get; set; }

        protected override int ContentLayout => Resource.Layout.view_scan_code;

        public ScanDataCodeActivity()
        {
            // Registers with leak tracking, and Dispose stops it. The JNI handle constructor below
            // does not register.
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// Used when the Android runtime wraps an existing Java instance of this activity.
        /// </summary>
        public ScanDataCodeActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        /// <summary>
        /// The property names do not mirror the resource ids. BluetoothError holds the warning
        /// description view, and BluetoothErrorDescription holds the resolve description view.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            HeaderLabel = SafeFindViewById<TextView>(Resource.Id.scan_header_label);
            SubheaderText = SafeFindViewById<TextView>(Resource.Id.scan_subheader_label);
            ContinueButton = SafeFindViewById<Button>(Resource.Id.primaryButton);

            ScanContainer = SafeFindViewById<CardView>(Resource.Id.scan_container);

            ErrorText = SafeFindViewById<TextView>(Resource.Id.error_text);

            QrCodePositionLabel = SafeFindViewById<TextView>(Resource.Id.qr_code_position_hint_trigger);
            ListAllDevicesInRange = SafeFindViewById<TextView>(Resource.Id.list_all_devices_in_range_trigger);

            BluetoothErrorContainer = SafeFindViewById<ViewGroup>(Resource.Id.bottom_bluetooth_warning);
            BluetoothError = SafeFindViewById<TextView>(Resource.Id.bottom_bluetooth_warning_description);
            BluetoothErrorDescription = SafeFindViewById<TextView>(Resource.Id.bottom_bluetooth_warning_resolve_description);
            BluetoothErrorButton = SafeFindViewById<Button>(Resource.Id.bottom_bluetooth_warning_resolve);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<ScanDataCodeActivity, ScanDataCodeBaseViewModel>(ViewModel);

            // The scan-and-connect view model gets the brand title, while every other view model
            // binds the action bar title to its Title property.
            if (ViewModel is ScanDataCodeAndConnectViewModel)
            {
                SupportActionBar.SetUpCompanyBrandTitle();
            }
            else
            {
                set.Bind(SupportActionBar).For(sab => sab.Title).To(v => v.Title);
            }

            set.Bind(HeaderLabel).To(vm => vm.HeaderText);
            set.Bind(SubheaderText).To(vm => vm.SubheaderText);

            set.Bind(ContinueButton).To(vm => vm.BottomButtonCommand);
            set.Bind(ContinueButton).For(b => b.BindText()).To(vm => vm.ButtonText);
            set.Bind(ContinueButton).For(b => b.BindVisible()).To(vm => (object)vm.HasContinueButton);

            set.Bind(ErrorText).For(vm => vm.BindVisible()).To(vm => (object)vm.HasError);

            set.Bind(QrCodePositionLabel).For(p => p.BindClick()).To(vm => vm.ShowQrCodePositionHintCommand);

            set.Bind(ListAllDevicesInRange).For(p => p.BindClick()).To(vm => vm.TextButtonDevicesInRangeCommand);
            set.Bind(ListAllDevicesInRange).For(v => v.BindVisible()).To(vm => (object)vm.HasDeviceDiscoveryButton);

            // The Not combiner inverts IsFullyAvailable, so the warning panel is visible only
            // while Bluetooth LE is not fully available.
            set.Bind(BluetoothErrorContainer).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => (object)vm.BleAvailability.IsFullyAvailable);
            set.Bind(BluetoothError).To(vm => vm.BleUnavailableMessage);
            // The description and the resolve button's visibility, text and command all follow
            // BleAvailability.CurrentWarning, so they update together when the warning changes.
            set.Bind(BluetoothErrorDescription).To(vm => vm.BleAvailability.CurrentWarning.Message);
            set.Bind(BluetoothErrorButton).For(v => v.BindVisible()).To(vm => (object)vm.BleAvailability.CurrentWarning.UserResolvable);
            set.Bind(BluetoothErrorButton).For(v => v.Text).To(vm => vm.BleAvailability.CurrentWarning.ResolveMessage);
            set.Bind(BluetoothErrorButton).To(vm => vm.BleAvailability.CurrentWarning.ResolveCommand);

            // None of the bindings declared on the set take effect until Apply is called.
            set.Apply();
        }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Both handlers read the current value back from ViewModel instead of using the event
            // arguments.
            _isBusyChangedSubscription = ViewModel.WeakSubscribe<bool>(nameof(ScanDataCodeBaseViewModel.IsBusy), OnIsBusyHasChanged);
            _canUseCameraSubscription = ViewModel.WeakSubscribe<bool>(nameof(ScanDataCodeBaseViewModel.CanUseCamera), OnCanUseCameraChanged);

            // If the camera cannot be used yet, permissions are requested. The returned task is
            // not awaited, so OnCreate goes on. Once CanUseCamera turns true,
            // OnCanUseCameraChanged creates and starts the scanner.
            if (!TryCreateScanner())
            {
                ViewModel.AskForPermissions().InterceptFailures();
            }

            InitializeBackButton();

            // Both availability services are given this activity so they can register their state
            // change receivers against it.
            Mvx.IoCProvider.Resolve<AndroidBluetoothLowEnergyAvailabilityService>().RegisterStateChangedReceiver(this);
            Mvx.IoCProvider.Resolve<AndroidLocationAvailabilityService>().RegisterStateChangedReceiver(this);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // TryCreateScanner is true when the view already exists or was just built.
            // StartScanner then re-adds a view that OnPause removed before it starts scanning.
            if (TryCreateScanner())
            {
                StartScanner();
            }
        }

        protected override void OnPause()
        {
            // The scanner is stopped and detached before the base pause runs.
            StopScanner();
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            // The press is routed only to the view model's command. The base method is not called,
            // so the activity is not finished here.
            Commands.Dispatch(ViewModel.OnBackPressedCommand, null);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The legal menu is inflated only when the view model asks for legal actions.
            // Otherwise the base behaviour decides.
            if (!ViewModel.ShowLegalActions)
            {
                return base.OnCreateOptionsMenu(menu);
            }

            MenuInflater.Inflate(Resource.Menu.menu_legal_infos, menu);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ICommand command = null;

            switch (item.ItemId)
            {
                case Resource.Id.action_imprint:
                    command = ViewModel.NavigateToImprintCommand;
                    break;

                case Resource.Id.action_license_infos:
                    command = ViewModel.NavigateToLicenseInfoCommand;
                    break;

                case Resource.Id.action_supported_controls:
                    command = ViewModel.NavigateToSupportedControlsCommand;
                    break;
            }

            // An item id that matches none of the cases leaves command null. That case and a
            // command that cannot execute both report the item as not handled.
            if (command == null || !command.CanExecute(null))
            {
                return false;
            }

            command.Execute(null);
            return true;
        }

        /// <summary>
        /// The result is true whenever a scanner exists, even if CanUseCamera has since become
        /// false. Otherwise it is true only if the camera is usable and a scanner was just created.
        /// </summary>
        private bool TryCreateScanner()
        {
            if (ScannerFragment != null)
            {
                return true;
            }

            if (ViewModel.CanUseCamera)
            {
                CreateScanner();
                return true;
            }

            return false;
        }

        private void CreateScanner()
        {
            Console.WriteLine("Setting up qr scanner…");
            // The scanner view is added to fill the card container, but it does not scan until
            // StartScanner is called.
            ScannerFragment = new ZXingSurfaceView(this, ScanningOptions);
            ScanContainer.AddView(ScannerFragment, NewFullSizeLayoutParams());
        }

        private void StopScanner()
        {
            if (ScannerFragment == null)
            {
                return;
            }

            Console.WriteLine("Stopping qr scanner…");
            ScannerFragment.StopScanning();

            // Only the view is detached and the field keeps its reference. Parent becomes null,
            // which is the case StartScanner checks for.
            ScanContainer.RemoveView(ScannerFragment);
        }

        private void StartScanner()
        {
            if (ScannerFragment == null)
            {
                return;
            }

            // After a pause or a loss of camera permission, the view has been removed from its
            // container and must be added back before scanning.
            if (ScannerFragment.Parent == null)
            {
                Console.WriteLine("Reattaching scanner fragment to parent.");
                ScanContainer.AddView(ScannerFragment, NewFullSizeLayoutParams());
            }

            // Every detected code is passed to OnScanResultDetected, with fresh options built by
            // ScanningOptions.
            ScannerFragment.StartScanning(OnScanResultDetected, ScanningOptions);
        }

        private void PauseScanner(bool pause)
        {
            if (ScannerFragment == null)
            {
                return;
            }

            // Only frame analysis is paused or resumed. The view stays attached.
            if (pause)
            {
                Console.WriteLine("Pausing qr scanner…");
                ScannerFragment.PauseAnalysis();
            }
            else
            {
                Console.WriteLine("Resuming qr scanner…");
                ScannerFragment.ResumeAnalysis();
            }
        }

        private void OnScanResultDetected(Result scanResult)
        {
            Console.WriteLine("QR code has been scanned.");

            // A format other than Data Matrix or QR is dropped without dispatching anything. For
            // example, a QR result with text "ABC" becomes DataCodeScanResult(QrCode, "ABC").
            if (TryConvertZXingBarcodeFormatToDataCodeFormat(scanResult.BarcodeFormat, out var dataCodeFormat))
            {
                var scanData = new DataCodeScanResult(dataCodeFormat, scanResult.Text);
                Commands.Dispatch(ViewModel.ScanResultCommand, scanData);
            }
        }

        /// <summary>
        /// Data Matrix and QR map to their app formats and return true. Any other format yields
        /// Unknown and false.
        /// </summary>
        private bool TryConvertZXingBarcodeFormatToDataCodeFormat(BarcodeFormat barcodeFormat, out DataCodeFormat result)
        {
            if (barcodeFormat == BarcodeFormat.DATA_MATRIX)
            {
                result = DataCodeFormat.DataMatrix;
                return true;
            }

            if (barcodeFormat == BarcodeFormat.QR_CODE)
            {
                result = DataCodeFormat.QrCode;
                return true;
            }

            result = DataCodeFormat.Unknown;
            return false;
        }

        private void OnIsBusyHasChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // While the view model is busy, analysis is paused so no new results are dispatched,
            // and it resumes when IsBusy turns false.
            PauseScanner(ViewModel.IsBusy);
        }

        private void OnCanUseCameraChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Console.WriteLine($"Camera permissions changed to: {ViewModel.CanUseCamera}");

            // Gaining the camera creates the view if needed and starts it. Losing the camera stops
            // the scanner and detaches it, but the view object is kept.
            if (ViewModel.CanUseCamera)
            {
                if (TryCreateScanner())
                {
                    StartScanner();
                }
            }
            else
            {
                StopScanner();
            }
        }

        /// <summary>
        /// Each read builds a new options object. The two possible formats are exactly the ones
        /// TryConvertZXingBarcodeFormatToDataCodeFormat accepts. The delays are in milliseconds:
        /// analysis starts 300 ms in, frames are analysed 150 ms apart, and continuous scans are
        /// separated by 1000 ms.
        /// </summary>
        private MobileBarcodeScanningOptions ScanningOptions
        {
            get
            {
                var options = new MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE, BarcodeFormat.DATA_MATRIX },
                    TryHarder = false,
                    AutoRotate = false,
                    DelayBetweenContinuousScans = 1000,
                    DelayBetweenAnalyzingFrames = 150,
                    InitialDelayBeforeAnalyzingFrames = 300,
                    UseNativeScanning = false,
                };

                return options;
            }
        }

        /// <summary>
        /// Makes the scanner fill ScanContainer in both directions, and is used both when creating
        /// and when reattaching it.
        /// </summary>
        private FrameLayout.LayoutParams NewFullSizeLayoutParams()
        {
            return new FrameLayout.LayoutParams(
                FrameLayout.LayoutParams.MatchParent,
                FrameLayout.LayoutParams.MatchParent);
        }

        private void InitializeBackButton()
        {
            // The cast yields null for other view models, so the close indicator is shown only for
            // a scan-and-connect view model whose IsService is true.
            var viewModel = ViewModel as ScanDataCodeAndConnectViewModel;
            if (viewModel?.IsService == true)
            {
                SupportActionBar.SetUpAsCloseIndicator();
            }
        }

        /// <summary>
        /// Ends both property subscriptions after the base dispose and then stops leak tracking.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _isBusyChangedSubscription.Dispose();
            _canUseCameraSubscription.Dispose();

            LeakDetection.Default.StopTracking(this);
        }
    }
}
