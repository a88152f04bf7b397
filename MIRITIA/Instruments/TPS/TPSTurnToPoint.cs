/*
 * Three turn options, None 0, HorizVert 1 and HorizOnly 2, so None is the default.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSTurnToPoint
	{
		None,
		HorizVert,
		HorizOnly
	}
}
