/*
 * Four aim modes with implicit values 0 to 3, so None is the default.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSPrismAimMode
	{
		None,
		Manual,
		ATR,
		Lock
	}
}
