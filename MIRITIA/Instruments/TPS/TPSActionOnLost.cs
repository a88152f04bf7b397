/*
 * Five actions with implicit values 0 to 4, so None, at 0, is the default.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSActionOnLost
	{
		None,
		Aim360Scout,
		ScoutOnly,
		ReturnToLastLock,
		UseGPSPosition
	}
}
