/*
 * Normal, Single and StandardMeasure are aliases that all equal Standard's value 0, so they
 * compare equal to it.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSEDMMode
	{
		Standard,
		Continuous,
		Fast,
		Long,
		Normal = Standard,
		Single = Standard,
		StandardMeasure = Standard
	}
}
