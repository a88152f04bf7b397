using System;
using Android.App;
using ZXing.Mobile;

namespace MIRITIA.BarCode
{
    public delegate void BarCodeReadingResult(string result);

    /// <summary>
    /// Reads a bar or QR code with the camera and hands its text to the caller; a scan left
    /// without a code hands on null.
    /// </summary>
    public static class BarCodeReader
    {
        public static void Scan(Application application, BarCodeReadingResult readingResult)
        {
            MobileBarcodeScanner scanner = new MobileBarcodeScanner();
            ZXing.Result result = scanner.Scan().Result;
            readingResult(result != null ? result.Text : null);
        }
    }
}
