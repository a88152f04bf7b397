/*
 * Parameterless void callback signature, so handlers receive no data and return nothing.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSSearchPrismHandler();
}
