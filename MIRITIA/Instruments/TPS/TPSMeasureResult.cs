/*
 * Measurement outcomes in which OK is 0, so a default value reads as OK.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSMeasureResult
	{
		OK,
		Timeout,
		EDMError,
		LevelError,
		CommunicationError,
		PrismNotFound,
		SideCoverOpen
	}
}
