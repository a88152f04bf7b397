/*
 * Callback signature with three bool input flags, two angles and an XDouble slope distance.
 */
using MIRITIA.Core;
using MIRITIA.Instruments;

namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSReadMeasureEventHandler(bool bInputHA, bool bInputVA, bool bInputSD, double dHorizAngle, double dVertAngle, XDouble dSlopeDist);
}
