/*
 * Five visibility settings with implicit values 0 to 4, so Normal is the default.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSATRVisibility
	{
		Normal,
		Low,
		LowAlways,
		High,
		HighAlways
	}
}
