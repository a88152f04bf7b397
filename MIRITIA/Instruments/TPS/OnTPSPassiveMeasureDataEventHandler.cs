/*
 * Callback signature delivering horizontal and vertical angles as doubles and a slope distance as
 * XDouble.
 */
using MIRITIA.Core;

namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSPassiveMeasureDataEventHandler(double dHorizAngle, double dVertAngle, XDouble dSlopeDist);
}
