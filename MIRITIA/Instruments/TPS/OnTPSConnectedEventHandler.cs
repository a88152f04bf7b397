/*
 * Callback signature that passes a TPSInstrument instance together with a receiver name string.
 */
namespace MIRITIA.Instruments.TPS
{
	public delegate void OnTPSConnectedEventHandler(TPSInstrument Tps, string sReceiver);
}
