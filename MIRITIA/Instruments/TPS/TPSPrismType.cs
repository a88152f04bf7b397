/*
 * Eight prism types with values 0 to 7, and MiniPrism344 is 7, placed after Custom.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSPrismType
	{
		None,
		RoundPrism,
		MiniPrism,
		Prism360,
		MiniPrism360,
		Tape,
		Custom,
		MiniPrism344
	}
}
