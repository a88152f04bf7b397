// Stand-in for the device's camera: the host (the phone, or a test) sets the picture file that the
// camera sees; the scanner stand-in reads it.
namespace Stubs.Devices
{
    public static partial class Camera
    {
        public static string ImageFile;
    }
}
