// Stand-in for ZXing.Mobile's camera scanner (the Xamarin binding, which needs a camera and an
// activity of its own): Scan takes the picture that the camera stand-in holds and decodes it with
// the ZXing.Net library. No picture, or one with no code in it, gives null as the real scanner
// does when the user leaves it.
using System.Threading.Tasks;
using StbImageSharp;

namespace ZXing.Mobile
{
    public partial class MobileBarcodeScanner
    {
        public Task<Result> Scan()
        {
            return Task.FromResult(Decode(Stubs.Devices.Camera.ImageFile));
        }

        private static Result Decode(string imageFile)
        {
            if (string.IsNullOrEmpty(imageFile) || !System.IO.File.Exists(imageFile))
                return null;
            ImageResult image;
            using (System.IO.FileStream stream = System.IO.File.OpenRead(imageFile))
                image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            LuminanceSource source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = true;
            return reader.Decode(source);
        }
    }
}
