/*
 * Four rotation speeds ordered from Low to VeryHigh, with values 0 to 3.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSRotationSpeed
	{
		Low,
		Medium,
		High,
		VeryHigh
	}
}
