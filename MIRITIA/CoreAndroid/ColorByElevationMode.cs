/*
 * Four named color schemes; in declaration order they take the default values 0 to 3.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;

using MIRITIA.Core;

namespace MIRITIA.CoreAndroid
{
    public enum ColorByElevationMode
    {
        Terrain,
        GreenYellowRed,
        Rainbow,
        BlueGreenYellowRed,
    }
}
