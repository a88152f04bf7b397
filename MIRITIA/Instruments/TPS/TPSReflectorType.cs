/*
 * Reflector types use the explicit codes 100, 200, 300 and 301, so default(0) matches no member.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSReflectorType
	{
		Prism = 100,
		Tape = 200,
		ReflectorLess = 300,
		ReflectorLongRange = 301
	}
}
