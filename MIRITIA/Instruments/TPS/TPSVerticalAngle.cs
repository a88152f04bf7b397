/*
 * Two modes with explicit values, HoldAfterDist 0 and Running 1, so the default is HoldAfterDist.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSVerticalAngle
	{
		HoldAfterDist = 0,
		Running = 1
	}
}
