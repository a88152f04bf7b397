/*
 * Callback signature that passes a single TPSInstrument instance to its handler.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSEventHandler(TPSInstrument Tps);
}
