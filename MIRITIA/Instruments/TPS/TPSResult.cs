/*
 * Three result codes in which OK is 0, so an unset value reads as OK.
 */
namespace MIRITIA.Instruments.TPS
{
	public enum TPSResult
	{
		OK,
		SideCoverOpen,
		GenericError
	}
}
