/*
 * The handler returns a bool and must assign all nine out values: angles, an XYZPoint, a
 * GPSFixQuality and flags.
 */
using MIRITIA.Core;
using MIRITIA.Instruments.GPS;
using Zenith_Manager_Android.GPS;

namespace MIRITIA.Instruments.TPS
{
	public delegate bool OnTPSSmartPoleEventHandler(out double dHAgps, out double dVAgps, out XYZPoint posENZ, out GPSFixQuality quality, out bool bGoodAccuracy, out bool bGpsHardware, out bool bGoodDistance, out double dSearchWinAngleHA, out double dSearchWinAngleVA);
}
