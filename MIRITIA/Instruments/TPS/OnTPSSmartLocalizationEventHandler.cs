/*
 * Callback signature passing three double values, named dHA, dVA and dSD, to its handler.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSSmartLocalizationEventHandler(double dHA, double dVA, double dSD);
}
