// Stand-in for ZXing.Net.Mobile (ZXing.Mobile): there is no camera here. The scanner view is a
// plain view; with no camera no frame is ever analysed, so no result is delivered.
// The core types (Result, BarcodeFormat) come from the served ZXing.Net.
using Android.App;
using Android.Content;
using Android.Views;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public bool UseNativeScanning { get; set; }
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }

    public static class MobileBarcodeScanner
    {
        public static void Initialize(Application app)
        {
        }
    }

    public class ZXingSurfaceView : View
    {
        public ZXingSurfaceView(Context context, MobileBarcodeScanningOptions options) : base(context)
        {
        }

        public void StartScanning(Action<Result> scanResultCallback, MobileBarcodeScanningOptions options = null)
        {
        }

        public void StopScanning()
        {
        }

        public void PauseAnalysis()
        {
        }

        public void ResumeAnalysis()
        {
        }
    }
}
