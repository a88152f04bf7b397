/*
 * Three searching levels, Standard, Fine and UltraFine, with implicit values 0 through 2.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSATRSearchingMode
	{
		Standard,
		Fine,
		UltraFine
	}
}
