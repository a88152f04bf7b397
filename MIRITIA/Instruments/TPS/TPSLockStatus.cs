/*
 * Four lock states in which Unknown is 0, so an unset value reads as Unknown.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSLockStatus
	{
		Unknown,
		LockedOut,
		LockedIn,
		Prediction
	}
}
