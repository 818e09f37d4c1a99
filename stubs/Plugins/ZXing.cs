// Stand-in for ZXing.Net.Mobile (.Forms): the scanner page and view. There is no camera: the host or a test gives the
// scanned text through SendScanResult, which raises OnScanResult with a ZXing.Result (from the real ZXing.Net package).
using ZXing;
using Xamarin.Forms;

namespace ZXing.Mobile
{
    // Only imported by the app; nothing in this namespace is used.
    public class MobileBarcodeScanningOptions
    {
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        // the camera reads codes from the page's start until the app sets this false
        public bool IsScanning { get; set; } = true;

        public event ScanResultDelegate OnScanResult;

        // Stand-in user action: the camera reads a code holding this text (a stopped camera reads nothing).
        public void SendScanResult(string text)
        {
            // The result is always a QR_CODE with no raw bytes or points, whatever code the real
            // camera would have read.
            if (IsScanning) OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }

        public event ScanResultDelegate OnScanResult;

        // Stand-in user action: the camera reads a code holding this text.
        public void SendScanResult(string text) => OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
    }
}
