/*
 * Lists four calculation modes: a standard one and three offset variants.
 */
namespace MIRITIA.Topo.TPS
{
	public enum TPSCalcMode
	{
        Standard,
		OffsetHA,
		OffsetVA,
		OffsetDistance,
	}
}
