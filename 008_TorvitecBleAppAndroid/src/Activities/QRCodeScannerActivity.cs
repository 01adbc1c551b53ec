/*
 * Runs a portrait-locked camera screen that scans QR codes with ZXing and hands each decoded text
 * to the view model's ScanResultCommand. The scanner surface is created only when the view model
 * reports CanUseCamera. If the camera cannot be used at start, the view model is asked to check
 * permissions. A property-changed subscription then creates and starts the scanner once
 * CanUseCamera turns true. OnResume starts scanning, re-attaching the surface if needed; OnPause
 * stops it and detaches it. _scanner is the state these paths share: null means no surface has
 * been made yet. A resolution selector picks the camera size whose aspect ratio best matches the
 * display.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.AppBar;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.Core.Input;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.WeakSubscription;
using AndroidX.AppCompat.App;
using ZXing;
using ZXing.Mobile;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(
        Exported = false,
        Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.SensorPortrait)]
    [Register("eu.torvitec.ast.telnotra.QRCodeScannerActivity")]
    [MvxActivityPresentation]
    public class QRCodeScannerActivity : BindingActivity<QRCodeScannerViewModel>
    {
        #region Fields

        /// <summary>
        /// Stays null until a surface is created successfully; after that it is kept across pauses
        /// and is only detached from its container.
        /// </summary>
        private ZXingSurfaceView _scanner;
        /// <summary>
        /// Keeping the subscription in a field keeps it alive, because a weak subscription stops
        /// delivering events once its object is collected.
        /// </summary>
        private IDisposable _canUseCameraPropertyChangedSubscription;

        #endregion

        protected override int ContentLayout => Resource.Layout.ScanQRCodeActivity;

        protected MaterialToolbar Toolbar { get; set; }
        protected FrameLayout ReferenceContainer { get; set; }
        protected FrameLayout ScannerContainer { get; set; }
        protected View ScanLine { get; set; }
        protected TextView FailureMessage { get; set; }

        public QRCodeScannerActivity()
        {
        }

        public QRCodeScannerActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Lifecycle

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // When no surface can be made yet, the permission check is started without being
            // awaited, and InterceptFailures is applied to the returned task.
            if (!TryCreateZXingScanner())
            {
                ViewModel.CheckPermissionsAsync().InterceptFailures();
            }

            // The subscription is set up after the first attempt, so it only reacts to later
            // changes of CanUseCamera.
            _canUseCameraPropertyChangedSubscription = new MvxNamedNotifyPropertyChangedEventSubscription<bool>(ViewModel, nameof(ViewModel.CanUseCamera), OnCanUseCameraPropertyChanged);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Creation is retried here because the camera may have become usable while the
            // activity was in the background.
            TryCreateZXingScanner();
            TryResumeScanner();
        }

        protected override void OnPause()
        {
            // Scanning is stopped and the surface detached before the base pause runs.
            PauseScanner();

            base.OnPause();
        }

        #endregion

        #region Lifecycle Wire-up and Binding

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            Toolbar = SafeFindViewById<MaterialToolbar>(Resource.Id.ProductsDetailsScreenTitle);
            // The scanner surface is placed inside the container with id ljl.
            ScannerContainer = FindViewById<FrameLayout>(Resource.Id.ljl);
            ScanLine = FindViewById<View>(Resource.Id.ScanningLine);
            FailureMessage = FindViewById<TextView>(Resource.Id.ScannerHelpMsg);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<QRCodeScannerActivity, QRCodeScannerViewModel>(ViewModel);
            // The title is bound on SupportActionBar, not on the Toolbar field.
            set.Bind(SupportActionBar).For(t => t.Title).To(vm => vm.Title);
            // The scan-line overlay is visible only while the camera can be used.
            set.Bind(ScanLine).For(v => v.BindVisible()).To(vm => vm.CanUseCamera);
            set.Bind(FailureMessage).For(v => v.BindVisible()).To(vm => vm.HasError);
            set.Bind(FailureMessage).For(v => v.Text).To(vm => vm.ErrorMessage);
            set.Apply();
        }

        #endregion

        #region ZXing native library wiring

        private bool TryCreateZXingScanner()
        {
            // Returns true for an existing surface even when it is currently detached;
            // TryResumeScanner re-attaches it.
            if (_scanner != null)
                return true;

            // True is returned once creation has been attempted, whether or not CreateZXingScanner
            // managed to assign _scanner.
            if (ViewModel.CanUseCamera)
            {
                CreateZXingScanner();
                return true;
            }

            return false;
        }

        private void TryResumeScanner()
        {
            if (_scanner == null)
            {
                return;
            }

            // On first resume, the surface added at creation still has a parent and is not added
            // twice; after PauseScanner removed it, Parent is null and it is added back.
            if (_scanner.Parent == null)
            {
                ScannerContainer.AddView(_scanner, NewFullSizeLayoutParams());
            }

            // Each start gets a new options object from NewScanningOptions.
            _scanner.StartScanning(OnScanResultDetected, NewScanningOptions());
        }

        private void PauseScanner()
        {
            if (_scanner != null)
            {
                _scanner.StopScanning();
                ScannerContainer.RemoveView(_scanner);
            }
        }

        private void CreateZXingScanner()
        {
            try
            {
                _scanner = new ZXingSurfaceView(this, NewScanningOptions());

                ScannerContainer.AddView(_scanner, NewFullSizeLayoutParams());
            }
            catch (System.Exception e)
            {
                // A failed creation is only written to the console, and _scanner keeps its
                // previous value.
                System.Console.WriteLine("Create Surface View Failed: " + e);
            }
        }



        /// <summary>
        /// Returns the first resolution in list order whose width/height ratio is within 0.1 of the
        /// display's height/width ratio. If none qualifies, it returns the resolution with the
        /// closest ratio. An empty list gives null.
        /// </summary>
        public CameraResolution SelecHighestResolutionMatchingDisplayAspectRatio(List<CameraResolution> availableResolutions)
        {

            CameraResolution result = null;
            CameraResolution backupResolution = null;

            // set this as the maximum allowed difference between the ratios
            double ASPECT_TOLERANCE = 0.1;

            // Example: a 2400 by 1080 display gives a target of about 2.222. A 1920x1080
            // resolution has ratio 1.778 (difference 0.444) and only becomes a backup, while
            // 1280x576 has ratio 2.222 and is chosen at once.
            double targetRatio = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width;
            double minDiff = Double.MaxValue;  // difference between expected ratio and the selected resolutions ratio

            foreach (CameraResolution r in availableResolutions)
            {
                if (Math.Abs(((double)r.Width / (double)r.Height) - targetRatio) > ASPECT_TOLERANCE)
                {
                    // the resolution does not match the required ratio
                    // if this aspect ratio is the closest to target: save it as the backup resolution
                    if (Math.Abs(((double)r.Width / (double)r.Height) - targetRatio) < minDiff)
                    {
                        // The comparison is strict, so when two resolutions are equally close, the
                        // earlier one stays the backup.
                        minDiff = Math.Abs(((double)r.Width / (double)r.Height) - targetRatio);
                        backupResolution = r;
                    }
                }
                else
                {
                    // the higher the resolutions better the picture:
                    result = r;
                    // The loop stops at the first match, so any later resolution in the list is
                    // never considered.
                    break;
                }
            }
            // With no match inside the tolerance, the closest-ratio resolution found during the
            // loop is used instead.
            if (result == null)
                result = backupResolution; 

            return result;
        }
        #endregion

        #region Event Handlers


        private void OnCanUseCameraPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to false are ignored here; pausing is left to OnPause.
            if (!ViewModel.CanUseCamera)
                return;

            TryCreateZXingScanner();
            TryResumeScanner();
        }

        #endregion

        #region Camera and ZXing scanner configuration

        /// <summary>
        /// The surface fills its container in both directions.
        /// </summary>
        private LinearLayout.LayoutParams NewFullSizeLayoutParams()
        {
            return new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 1
            };
        }

        /// <summary>
        /// Only QR codes are decoded. The timings are in milliseconds: a 300 ms wait before the
        /// first frame is analyzed, 150 ms between analyzed frames, and 1000 ms between results in
        /// continuous scanning. Camera sizes are chosen by
        /// SelecHighestResolutionMatchingDisplayAspectRatio.
        /// </summary>
        private MobileBarcodeScanningOptions NewScanningOptions()
        {
            return new MobileBarcodeScanningOptions
            {
                PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE},
                TryHarder = false,
                AutoRotate = false,
                DelayBetweenContinuousScans = 1000,
                DelayBetweenAnalyzingFrames = 150,
                InitialDelayBeforeAnalyzingFrames = 300,
                UseNativeScanning = false,
                CameraResolutionSelector = SelecHighestResolutionMatchingDisplayAspectRatio
            };
        }

        private void OnScanResultDetected(ZXing.Result scanResult)
        {
            // Runs for every detection, so with continuous scanning the same code can be
            // dispatched again after the 1000 ms gap.
            this.ViewModel.ScanResultCommand.Dispatch(scanResult.Text);
        }

        #endregion
    }
}
